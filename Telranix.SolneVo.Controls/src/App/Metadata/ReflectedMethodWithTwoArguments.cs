/*
 * Runs a reflected method that takes two arguments. Every Invoke overload unpacks elements 0 and 1
 * of an object array, casts them to the two argument types and calls InvokeWithTwoArguments. That
 * method creates a TwoArgumentMethodDelegate on its first use, caches it, and calls it with the
 * target and both arguments.
 */
namespace App.Metadata
{
	internal partial class ReflectedMethodWithTwoArguments<TTarget, TFirstArgument, TSecondArgument, TResult> : IMethodInvoker<TTarget, TResult>, ITargetInvoker<TTarget>, IInvocableMember
	{
		/// <summary>
		/// Stays null until the first InvokeWithTwoArguments call, which fills it for reuse.
		/// </summary>
		private TwoArgumentMethodDelegate cachedDelegate;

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

		public ReflectedMethodWithTwoArguments(System.Reflection.MethodInfo method)
		{
			methodInfo = method;
		}

		public TResult InvokeWithTwoArguments(TTarget target, TFirstArgument firstArgument, TSecondArgument secondArgument)
		{
			if (cachedDelegate == null)
			{
				cachedDelegate = (TwoArgumentMethodDelegate)System.Delegate.CreateDelegate(typeof(TwoArgumentMethodDelegate), methodInfo);
			}
			return cachedDelegate(target, firstArgument, secondArgument);
		}

		public TResult Invoke(TTarget target, object[] parameters)
		{
			// The array needs at least two elements; with one, parameters[1] throws
			// IndexOutOfRangeException. Extra elements are ignored.
			return InvokeWithTwoArguments(target, (TFirstArgument)parameters[0], (TSecondArgument)parameters[1]);
		}

		object ITargetInvoker<TTarget>.Invoke(TTarget target, object[] parameters)
		{
			return InvokeWithTwoArguments(target, (TFirstArgument)parameters[0], (TSecondArgument)parameters[1]);
		}

		object IInvocableMember.Invoke(object target, object[] parameters)
		{
			// Each of the three casts throws InvalidCastException on a type mismatch.
			return InvokeWithTwoArguments((TTarget)target, (TFirstArgument)parameters[0], (TSecondArgument)parameters[1]);
		}

		public TAttribute[] GetCustomAttributes<TAttribute>() where TAttribute : System.Attribute
		{
			return (TAttribute[])methodInfo.GetCustomAttributes(typeof(TAttribute), inherit: false);
		}

		public TAttribute GetCustomAttribute<TAttribute>() where TAttribute : System.Attribute
		{
			// Null when no such attribute is declared directly on the method.
			return System.Linq.Enumerable.FirstOrDefault(GetCustomAttributes<TAttribute>());
		}
	}
}
