using System;
using System.Runtime.CompilerServices;

namespace App.Metadata;

/// <summary>
/// Gives a common view of an invocable member; Invoke takes the target and an array of arguments.
/// </summary>
internal interface IInvocableMember
{
	[SpecialName]
	Type GetDeclaringType();

	[SpecialName]
	Type GetReflectedType();

	string Name { get; }

	TAttribute[] GetCustomAttributes<TAttribute>() where TAttribute : Attribute;

	TAttribute GetCustomAttribute<TAttribute>() where TAttribute : Attribute;

	object Invoke(object p0, object[] p1);
}
