/*
 * Reads, writes and invokes non-public methods, fields and properties by name through reflection.
 * The target can be a given type, an object's runtime type, or that runtime type's immediate base
 * type. Most lookups go through GetCachedMember, which stores each found member in one of three
 * dictionaries keyed first by type and then by name, so each pair is resolved once. The helpers
 * that take only an instance search again on every call. Helpers built on CallNonPublicMethod,
 * GetFieldValueAs or GetPropertyValueAs pass results through ConvertResult, which casts when it
 * can and otherwise copies the value's pinned memory into the requested type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace App.Metadata
{
    internal static class ReflectionHelper
    {
        /// <summary>
        /// Fields found so far, keyed by the type that was searched and then by field name; static
        /// and instance lookups share this one dictionary.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, FieldInfo>> FieldCache = new Dictionary<Type, Dictionary<string, FieldInfo>>();

        private static readonly Dictionary<Type, Dictionary<string, PropertyInfo>> PropertyCache = new Dictionary<Type, Dictionary<string, PropertyInfo>>();

        /// <summary>
        /// Methods found so far; InvokeStaticMethod and InvokeCachedMethod both read and fill this
        /// dictionary.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> MethodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>
        /// Returns the member cached for type and name, running lookup only on the first request.
        /// Whatever lookup returns is stored, null included, so a missing member is not searched
        /// for again. The key holds no binding flags, so whichever lookup runs first for a type and
        /// name fixes what every later call for that pair gets.
        /// </summary>
        private static TMember GetCachedMember<TMember>(Dictionary<Type, Dictionary<string, TMember>> cache, Type type, string name, Func<TMember> lookup)
        {
            if (!cache.TryGetValue(type, out var members))
            {
                // The first request for a type creates its inner dictionary; later requests for
                // other names on that type add to it.
                members = new Dictionary<string, TMember>();
                cache.Add(type, members);
            }

            if (!members.TryGetValue(name, out var member))
            {
                member = lookup();
                members.Add(name, member);
            }

            return member;
        }

        public static T InvokeStaticMethod<T>(Type type, string name, params object[] parameters)
        {
            // Looks only for static non-public methods and invokes them with a null target.
            // GetMethod with a name alone throws AmbiguousMatchException when several overloads
            // share that name.
            var method = GetCachedMember(MethodCache, type, name, () => type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic));
            return (T)method.Invoke(null, parameters);
        }

        public static T MarshalFromPinned<T>(ref object value)
        {
            // Pinning stops the object from moving while its address is read; GCHandle.Alloc with
            // Pinned throws for objects whose layout is not blittable. PtrToStructure copies the
            // bytes at that address into a new T, and the handle is freed straight after. The ref
            // argument is never reassigned.
            var handle = GCHandle.Alloc(value, GCHandleType.Pinned);
            var result = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();
            return result;
        }

        public static T ToStructure<T>(this object value)
        {
            // Same pin, copy and free sequence as MarshalFromPinned, offered as an extension on
            // any object.
            var handle = GCHandle.Alloc(value, GCHandleType.Pinned);
            var result = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();
            return result;
        }

        private static T ConvertResult<T>(object value)
        {
            // A null value, or one whose type is T or derives from it, is simply cast; any other
            // value is reinterpreted by copying its memory into T. Example: a boxed DpiScale
            // requested as DpiScale takes the cast branch.
            if (value == null || typeof(T).IsAssignableFrom(value.GetType()))
                return (T)value;

            return MarshalFromPinned<T>(ref value);
        }

        public static T CallNonPublicMethod<T>(Type type, object instance, string name, object[] parameters = null)
        {
            // Resolves the method through the method cache, invokes it, and then converts the
            // returned object to T.
            return ConvertResult<T>(InvokeCachedMethod(type, instance, name, parameters));
        }

        public static T InvokeInstanceMethod<T>(object instance, string name, params object[] parameters)
        {
            // Looks up on the runtime type on every call, with no caching. instance.GetType() runs
            // before GetBindingFlags, so instance is never null there and the flags are always
            // Instance | NonPublic.
            return (T)instance.GetType().GetMethod(name, GetBindingFlags(instance)).Invoke(instance, parameters);
        }

        public static object InvokeMethod(object instance, string name, params object[] parameters)
        {
            return instance.GetType().GetMethod(name, GetBindingFlags(instance)).Invoke(instance, parameters);
        }

        public static object InvokeCachedMethod(Type type, object instance, string name, object[] parameters = null)
        {
            // Searches the given type, not instance's runtime type. A null instance selects static
            // members and anything else selects instance members, but only the flags of the first
            // call for a type and name matter because the result is cached.
            var method = GetCachedMember(MethodCache, type, name, () => type.GetMethod(name, GetBindingFlags(instance)));
            return method.Invoke(instance, parameters);
        }

        public static object InvokeBaseMethod(this object instance, string name, object[] parameters = null)
        {
            // Searches the immediate base type of the runtime type. This is how private methods
            // declared there are reached, because searching the derived type does not return a
            // base class's private members.
            return InvokeCachedMethod(instance.GetType().BaseType, instance, name, parameters);
        }

        public static T InvokeBaseMethodAs<T>(this object instance, string name, object[] parameters = null)
        {
            return CallNonPublicMethod<T>(instance.GetType().BaseType, instance, name, parameters);
        }

        public static T GetFieldValueAs<T>(Type type, object instance, string name)
        {
            return ConvertResult<T>(GetFieldValue(type, instance, name));
        }

        public static object GetFieldValue(Type type, object instance, string name)
        {
            // Only non-public instance fields are searched, so public fields are not found here.
            var field = GetCachedMember(FieldCache, type, name, () => type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic));
            return field.GetValue(instance);
        }

        public static object GetStaticFieldValue(Type type, string name)
        {
            // Static non-public fields only, read with a null target.
            var field = GetCachedMember(FieldCache, type, name, () => type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic));
            return field.GetValue(null);
        }

        public static void SetFieldValue(Type type, object instance, string name, object value)
        {
            var field = GetCachedMember(FieldCache, type, name, () => type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic));
            field.SetValue(instance, value);
        }

        public static object GetBaseFieldValue(this object instance, string name)
        {
            // Reaches a private field declared on the immediate parent of the runtime type.
            return GetFieldValue(instance.GetType().BaseType, instance, name);
        }

        public static T GetBaseFieldValueAs<T>(this object instance, string name)
        {
            return GetFieldValueAs<T>(instance.GetType().BaseType, instance, name);
        }

        public static void SetBaseFieldValue(this object instance, string name, object value)
        {
            SetFieldValue(instance.GetType().BaseType, instance, name, value);
        }

        public static object GetOwnFieldValue(this object instance, string name)
        {
            // Searches the runtime type itself, so a private field declared on a base class is not
            // found here; the Base variants reach the immediate parent.
            return GetFieldValue(instance.GetType(), instance, name);
        }

        public static T GetOwnFieldValueAs<T>(this object instance, string name)
        {
            return GetFieldValueAs<T>(instance.GetType(), instance, name);
        }

        public static void SetOwnFieldValue(this object instance, string name, object value)
        {
            SetFieldValue(instance.GetType(), instance, name, value);
        }

        public static T GetPropertyValueAs<T>(Type type, object instance, string name)
        {
            return ConvertResult<T>(GetPropertyValue(type, instance, name));
        }

        public static object GetPropertyValue(Type type, object instance, string name)
        {
            // Follows the same rules as the field helpers: only non-public instance properties are
            // searched, and the result is cached per type and name.
            var property = GetCachedMember(PropertyCache, type, name, () => type.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic));
            return property.GetValue(instance);
        }

        public static object GetStaticPropertyValue(Type type, string name)
        {
            var property = GetCachedMember(PropertyCache, type, name, () => type.GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic));
            return property.GetValue(null);
        }

        public static void SetPropertyValue(Type type, object instance, string name, object value)
        {
            var property = GetCachedMember(PropertyCache, type, name, () => type.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic));
            property.SetValue(instance, value);
        }

        public static object GetBasePropertyValue(this object instance, string name)
        {
            return GetPropertyValue(instance.GetType().BaseType, instance, name);
        }

        public static T GetBasePropertyValueAs<T>(this object instance, string name)
        {
            return GetPropertyValueAs<T>(instance.GetType().BaseType, instance, name);
        }

        public static void SetBasePropertyValue(this object instance, string name, object value)
        {
            SetPropertyValue(instance.GetType().BaseType, instance, name, value);
        }

        public static object GetOwnPropertyValue(this object instance, string name)
        {
            return GetPropertyValue(instance.GetType(), instance, name);
        }

        public static T GetOwnPropertyValueAs<T>(this object instance, string name)
        {
            return GetPropertyValueAs<T>(instance.GetType(), instance, name);
        }

        public static void SetOwnPropertyValue(this object instance, string name, object value)
        {
            SetPropertyValue(instance.GetType(), instance, name, value);
        }

        public static TResult InvokeTypedMethod<TType, TResult>(object instance, string name, params object[] parameters)
        {
            // Searches TType instead of the instance's runtime type, so a private method can be
            // taken from any chosen class in the hierarchy. A null instance selects a static
            // method through GetBindingFlags.
            return (TResult)typeof(TType).GetMethod(name, GetBindingFlags(instance)).Invoke(instance, parameters);
        }

        public static object GetInstancePropertyValue(object instance, string name)
        {
            // Searched again on every call on the runtime type; instance must be non-null because
            // GetType is called on it.
            return instance.GetType().GetProperty(name, GetBindingFlags(instance)).GetValue(instance);
        }

        public static void SetInstancePropertyValue(object instance, string name, object value)
        {
            instance.GetType().GetProperty(name, GetBindingFlags(instance)).SetValue(instance, value);
        }

        public static T GetInstancePropertyValueAs<T>(object instance, string name)
        {
            return (T)instance.GetType().GetProperty(name, GetBindingFlags(instance)).GetValue(instance);
        }

        /// <summary>
        /// Builds lookup flags starting from NonPublic: a null instance adds Static and anything
        /// else adds Instance. Example: null gives NonPublic | Static, and a Button gives NonPublic
        /// | Instance. No caller passes flags, so Public is never included and public members are
        /// not found.
        /// </summary>
        private static BindingFlags GetBindingFlags(object instance, BindingFlags flags = BindingFlags.NonPublic)
        {
            if (instance == null)
                flags |= BindingFlags.Static;
            else
                flags |= BindingFlags.Instance;

            return flags;
        }
    }
}
