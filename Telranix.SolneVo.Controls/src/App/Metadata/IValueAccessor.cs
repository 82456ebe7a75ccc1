/*
 * Narrows IReflectionMember's get and set to a TTarget instance; values stay typed as object.
 */
namespace App.Metadata;

internal interface IValueAccessor<TTarget> : IReflectionMember
{
	object GetValue(TTarget obj);

	void SetValue(TTarget target, object value);
}
