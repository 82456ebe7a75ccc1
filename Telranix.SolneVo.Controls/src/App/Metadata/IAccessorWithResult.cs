/*
 * Typed accessor that adds TValue-typed get and set on top of the object-typed members it
 * inherits.
 */
namespace App.Metadata;

internal interface IAccessorWithResult<TTarget, TValue> : IValueAccessor<TTarget>, IReflectionMember
{
	TValue GetValue(TTarget obj);

	void SetValue(TTarget target, TValue value);
}
