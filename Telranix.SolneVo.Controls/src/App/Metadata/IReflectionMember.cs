/*
 * Untyped description of a reflected member: its name, types, attributes, read-only state and
 * object get and set. IValueAccessor and IAccessorWithResult build on it and add access typed by
 * target.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.Metadata;

internal interface IReflectionMember
{
	[SpecialName]
	Type GetMemberType();

	[SpecialName]
	Type GetDeclaringType();

	string Name { get; }

	bool IsReadOnly { get; }

	TAttribute[] GetCustomAttributes<TAttribute>() where TAttribute : Attribute;

	TAttribute GetCustomAttribute<TAttribute>() where TAttribute : Attribute;

	object GetValue(object obj);

	void SetValue(object obj, object value);
}
