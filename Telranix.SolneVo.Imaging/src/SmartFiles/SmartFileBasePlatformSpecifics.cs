/*
 * Looks up types, methods and properties by reflection so that a runtime extension type is used
 * only when it can be loaded. The constructor loads a type by assembly display name into a static
 * field and, if that type is found, selects its generic single-argument AsTask overload into a
 * second static field. Both fields are shared across all instances, and each constructor call
 * writes them again. The lookup helpers return null on missing input or on load failures instead
 * of throwing. BuildDelegate builds a typed delegate from a MethodInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Runtime.Versioning;

namespace Telranix.SolneVo.Imaging.SmartFiles
{
    abstract class SmartFileBasePlatformSpecifics
    {
        /// <summary>
        /// Assigned only when the extension type is found, so it stays null unless some constructor
        /// call found that type.
        /// </summary>
        protected static MethodInfo AsTaskGeneric;

        protected static Type WindowsRuntimeSystemExtension;

        protected SmartFileBasePlatformSpecifics()
        {
            // A null result here skips the AsTask lookup, which would throw on a null type.
            WindowsRuntimeSystemExtension = GetTypeFromAssembly("System.Runtime.WindowsRuntime, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.WindowsRuntimeSystemExtensions");
            if (WindowsRuntimeSystemExtension != null)
            {
                AsTaskGeneric = GetAsTaskMethod();
            }
        }

        protected static MethodInfo GetAsTaskMethod()
        {
            // Requires WindowsRuntimeSystemExtension to be non-null. The parameter check compares
            // the open generic name, which tells this overload apart from other one-argument
            // AsTask overloads. First() throws InvalidOperationException if none match.
            return (from m in WindowsRuntimeSystemExtension.GetMethods()
                    where m.IsGenericMethod
                       && m.Name == "AsTask"
                       && (m.GetParameters()).Length == 1
                       && (m.GetParameters()[0].ParameterType).Name == "IAsyncOperation`1"
                    select m).First();
        }

        protected static Type GetType(string typeName)
        {
            // Turns type-load and file errors into null, so callers need only a null check; any
            // other exception still propagates.
            try
            {
                return Type.GetType(typeName);
            }
            catch (TypeLoadException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        protected static Type GetTypeFromAssembly(string assemblyName, string typeName)
        {
            try
            {
                // A missing or unloadable assembly file raises an IOException subtype, which the
                // catch below turns into null. A type that is absent from a loaded assembly also
                // yields null.
                Assembly assembly = Assembly.Load(assemblyName);
                return assembly.GetType(typeName);
            }
            catch (IOException)
            {
                return null;
            }
            catch (TypeLoadException)
            {
                return null;
            }
        }

        protected static Delegate BuildDelegate(Type targetType, MethodInfo targetMethod)
        {
            if (targetType == null || targetMethod == null)
                return null;

            // The list is ordered for Expression.GetDelegateType: an instance method's declaring
            // type comes first, then the parameters, and the return type comes last. For example,
            // instance int M(string) on T becomes Func<T,string,int>, and a void return becomes an
            // Action.
            List<Type> paramTypes = new List<Type>();

            // Parameter Types
            if (!targetMethod.IsStatic)
                paramTypes.Add(targetType);

            paramTypes.AddRange((from p in targetMethod.GetParameters()
                                 select p.ParameterType));

            // Final return type
            paramTypes.Add(targetMethod.ReturnType);

            return Delegate.CreateDelegate(Expression.GetDelegateType(paramTypes.ToArray()),
                targetMethod);
        }

        protected static MethodInfo GetMethod(Type targetType, string name, Type[] paramTypes)
        {
            // The null guard lets a missing type flow through chained lookups as null instead of
            // throwing.
            if (targetType == null)
                return null;

            return targetType.GetMethod(name, paramTypes);
        }

        protected static PropertyInfo GetProperty(Type targetType, string name)
        {
            if (targetType == null)
                return null;

            return targetType.GetProperty(name);
        }
    }
}
