/*
 * Member description with the same name, type and attribute queries as IReflectionMember, but
 * Invoke, taking a target and argument array, replaces value get and set.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.Metadata;

internal interface IInvocableMember
{
	[SpecialName]
	Type GetMemberType();

	[SpecialName]
	Type GetDeclaringType();

	string Name { get; }

	TAttribute[] GetCustomAttributes<TAttribute>() where TAttribute : Attribute;

	TAttribute GetCustomAttribute<TAttribute>() where TAttribute : Attribute;

	object Invoke(object target, object[] parameters);
}
