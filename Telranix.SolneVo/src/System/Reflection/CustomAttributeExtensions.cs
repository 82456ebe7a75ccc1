/*
 * Reflection helpers that test for, or fetch, attributes of a given type on a property or a type.
 * Every call passes false for inherit, so only directly declared attributes are considered.
 */
using System;

namespace System.Reflection
{
	/// <summary>
	/// Provides additional methods to use custom attributes.
	/// </summary>
	public static class CustomAttributeExtensions
	{

		public static bool HasCustomAttribute(this PropertyInfo propInfo, Type attributeType)
		{
			// An attribute of attributeType or of any type derived from it counts as a match.
			return (propInfo.GetCustomAttributes(attributeType, false).Length > 0);
		}

		public static bool HasCustomAttribute<AttributeType>(this PropertyInfo propInfo) where AttributeType : Attribute
		{
			return (propInfo.GetCustomAttributes(typeof(AttributeType), false).Length > 0);
		}

		public static AttributeType GetCustomAttribute<AttributeType>(this PropertyInfo propInfo)
		where AttributeType : Attribute
		{
			AttributeType result = default(AttributeType);
			object[] attrs = propInfo.GetCustomAttributes(typeof(AttributeType), false);
			// When several attributes match, the first array element is returned; when none match,
			// the result is null.
			if (attrs.Length > 0)
				return (AttributeType)attrs[0];

			return result;
		}

		public static AttributeType GetCustomAttribute<AttributeType>(this Type type)
		where AttributeType : Attribute
		{
			AttributeType result = default(AttributeType);
			object[] attrs = type.GetCustomAttributes(typeof(AttributeType), false);
			if (attrs.Length > 0)
				return (AttributeType)attrs[0];

			return result;
		}

	}
}
