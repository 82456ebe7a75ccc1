/*
 * Declares invoker interfaces and the private delegate types nested in partial reflection
 * wrappers. Each delegate takes the target as an explicit first parameter, so one delegate serves
 * any instance passed to it.
 */
namespace App.Metadata
{
	internal interface ITargetInvoker<TTarget> : IInvocableMember
	{
		object Invoke(TTarget target, object[] parameters);
	}

	internal interface IMethodInvoker<TTarget, TResult> : ITargetInvoker<TTarget>
	{
		/// <summary>
		/// This typed Invoke hides the object-returning one from ITargetInvoker, so an implementer
		/// has to provide both.
		/// </summary>
		new TResult Invoke(TTarget target, object[] parameters);
	}

	internal partial class PropertyAccessor<TObject, TPropertyType>
	{
		/// <summary>
		/// Getter and setter take the object explicitly instead of binding to one instance.
		/// </summary>
		private delegate TPropertyType ValueGetter(TObject obj);

		private delegate void ValueSetter(TObject obj, TPropertyType value);
	}

	internal partial class ReflectedInstanceMethod<TTarget, TResult>
	{
		private delegate TResult InstanceMethodDelegate(TTarget target, object[] parameters);
	}

	internal partial class ReflectedMethodWithArgument<TTarget, TArgument, TResult>
	{
		private delegate TResult ArgumentMethodDelegate(TTarget target, TArgument argument);
	}

	internal partial class ReflectedMethodWithTwoArguments<TTarget, TFirstArgument, TSecondArgument, TResult>
	{
		private delegate TResult TwoArgumentMethodDelegate(TTarget target, TFirstArgument firstArgument, TSecondArgument secondArgument);
	}
}
