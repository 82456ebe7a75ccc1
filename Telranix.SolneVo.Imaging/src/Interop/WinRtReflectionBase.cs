using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Telranix.SolneVo.Imaging.Interop
{
    /// <summary>
    /// Reflection helpers for reaching Windows Runtime types without a compile-time reference:
    /// types that cannot be loaded give null, and so do methods and delegates built from them.
    /// </summary>
    internal abstract class WinRtReflectionBase
    {
        private static readonly Lazy<Type> s_asTaskExtensionsType = new Lazy<Type>(() =>
            LoadType("System.WindowsRuntimeSystemExtensions, System.Runtime.WindowsRuntime, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"));

        private static readonly Lazy<MethodInfo> s_asTaskMethod = new Lazy<MethodInfo>(() =>
            AsTaskExtensionsType == null ? null :
            (from m in AsTaskExtensionsType.GetMethods()
             where m.IsGenericMethod
                && m.Name == "AsTask"
                && m.GetParameters().Length == 1
                && m.GetParameters()[0].ParameterType.Name == "IAsyncOperation`1"
             select m).FirstOrDefault());

        /// <summary>
        /// System.WindowsRuntimeSystemExtensions, or null where it is absent.
        /// </summary>
        internal static Type AsTaskExtensionsType => s_asTaskExtensionsType.Value;

        /// <summary>
        /// The generic AsTask(IAsyncOperation&lt;T&gt;) method, or null.
        /// </summary>
        internal static MethodInfo AsTaskMethod => s_asTaskMethod.Value;

        internal static Type LoadType(string assemblyQualifiedName)
        {
            try
            {
                return Type.GetType(assemblyQualifiedName, false);
            }
            catch (TypeLoadException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (BadImageFormatException)
            {
                return null;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, Type[] parameterTypes)
        {
            if (type == null || parameterTypes.Any(t => t == null))
                return null;

            return type.GetMethod(name, parameterTypes);
        }

        /// <summary>
        /// Builds a Func or Action from the method's signature; an instance method gets its
        /// declaring type as first parameter.
        /// </summary>
        internal static Delegate CreateDelegate(Type type, MethodInfo method)
        {
            if (type == null || method == null)
                return null;

            List<Type> types = new List<Type>();
            if (!method.IsStatic)
                types.Add(type);
            types.AddRange(method.GetParameters().Select(p => p.ParameterType));
            types.Add(method.ReturnType);

            return Delegate.CreateDelegate(Expression.GetDelegateType(types.ToArray()), method);
        }
    }
}
