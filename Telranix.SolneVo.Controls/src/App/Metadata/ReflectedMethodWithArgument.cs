/*
 * Runs a reflected method that takes one argument. The public and interface Invoke overloads take
 * an object array, cast its first element to TArgument and pass it to InvokeWithArgument. On its
 * first call, InvokeWithArgument builds a typed ArgumentMethodDelegate from the MethodInfo and
 * caches it for later calls.
 */
namespace App.Metadata
{
	internal partial class ReflectedMethodWithArgument<TTarget, TArgument, TResult> : IMethodInvoker<TTarget, TResult>, ITargetInvoker<TTarget>, IInvocableMember
	{
		/// <summary>
		/// Null until the first invocation, then reused.
		/// </summary>
		private ArgumentMethodDelegate cachedDelegate;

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

		public ReflectedMethodWithArgument(System.Reflection.MethodInfo method)
		{
			methodInfo = method;
		}

		public TResult InvokeWithArgument(TTarget target, TArgument argument)
		{
			if (cachedDelegate == null)
			{
				cachedDelegate = (ArgumentMethodDelegate)System.Delegate.CreateDelegate(typeof(ArgumentMethodDelegate), methodInfo);
			}
			return cachedDelegate(target, argument);
		}

		public TResult Invoke(TTarget target, object[] parameters)
		{
			// Only element 0 is read and any further elements are ignored; an empty array throws
			// IndexOutOfRangeException, and an element of the wrong type throws
			// InvalidCastException.
			return InvokeWithArgument(target, (TArgument)parameters[0]);
		}

		object ITargetInvoker<TTarget>.Invoke(TTarget target, object[] parameters)
		{
			return InvokeWithArgument(target, (TArgument)parameters[0]);
		}

		object IInvocableMember.Invoke(object target, object[] parameters)
		{
			// Both the target and the argument are cast here, so either one can throw
			// InvalidCastException.
			return InvokeWithArgument((TTarget)target, (TArgument)parameters[0]);
		}

		public TAttribute[] GetCustomAttributes<TAttribute>() where TAttribute : System.Attribute
		{
			// inherit: false returns only attributes declared directly on this method.
			return (TAttribute[])methodInfo.GetCustomAttributes(typeof(TAttribute), inherit: false);
		}

		public TAttribute GetCustomAttribute<TAttribute>() where TAttribute : System.Attribute
		{
			return System.Linq.Enumerable.FirstOrDefault(GetCustomAttributes<TAttribute>());
		}
	}
}
