/*
 * Runs a reflected instance method through three interfaces, all of which funnel into the public
 * Invoke. On its first call Invoke turns the MethodInfo into an InstanceMethodDelegate and keeps
 * it, so later calls skip reflection; the parameter array is passed on whole. Name, return type,
 * declaring type and attributes come straight from the MethodInfo.
 */
namespace App.Metadata
{
	internal partial class ReflectedInstanceMethod<TTarget, TResult> : IMethodInvoker<TTarget, TResult>, ITargetInvoker<TTarget>, IInvocableMember
	{
		/// <summary>
		/// Null until the first Invoke, then reused by every later call on this instance.
		/// </summary>
		private InstanceMethodDelegate cachedDelegate;

		private System.Reflection.MethodInfo methodInfo;

		public System.Type GetMemberType()
		{
			return methodInfo.ReturnType;
		}

		public System.Type GetDeclaringType()
		{
			return methodInfo.DeclaringType;
		}

		public string Name => methodInfo.Name;

		public bool IsReadOnly => true;

		public ReflectedInstanceMethod(System.Reflection.MethodInfo method)
		{
			methodInfo = method;
		}

		public TResult Invoke(TTarget target, params object[] parameters)
		{
			if (cachedDelegate == null)
			{
				cachedDelegate = (InstanceMethodDelegate)System.Delegate.CreateDelegate(typeof(InstanceMethodDelegate), methodInfo);
			}
			return cachedDelegate(target, parameters);
		}

		object ITargetInvoker<TTarget>.Invoke(TTarget target, object[] parameters)
		{
			return Invoke(target, parameters);
		}

		object IInvocableMember.Invoke(object target, object[] parameters)
		{
			// The cast throws InvalidCastException when target is not a TTarget.
			return Invoke((TTarget)target, parameters);
		}

		public TAttribute[] GetCustomAttributes<TAttribute>() where TAttribute : System.Attribute
		{
			// inherit: false restricts the lookup to attributes declared on this method itself.
			return (TAttribute[])methodInfo.GetCustomAttributes(typeof(TAttribute), inherit: false);
		}

		public TAttribute GetCustomAttribute<TAttribute>() where TAttribute : System.Attribute
		{
			// Null when the attribute is absent.
			return System.Linq.Enumerable.FirstOrDefault(GetCustomAttributes<TAttribute>());
		}
	}
}
