/*
 * Wraps one reflected property behind typed and untyped get/set calls and attribute lookup. Typed
 * calls bind a delegate to the property's accessor on first use and cache it, and the untyped
 * interface members cast their arguments and forward to them.
 */
using System;
using System.Linq;
using System.Reflection;

namespace App.Metadata
{
	internal partial class PropertyAccessor<TObject, TPropertyType> : IAccessorWithResult<TObject, TPropertyType>, IValueAccessor<TObject>, IReflectionMember
	{
		private readonly PropertyInfo _property;

		private readonly string _text;

		private readonly bool _flag;

		private ValueGetter _getter;

		private ValueSetter _setter;

		private readonly string _displayName;

		private readonly bool _isReadOnly;

		public Type GetMemberType()
		{
			return _property.PropertyType;
		}

		public Type GetDeclaringType()
		{
			return _property.DeclaringType;
		}

		public string Name
		{
			get
			{
				return _property.Name;
			}
		}

		public virtual string DisplayName
		{
			get
			{
				return _displayName;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return _isReadOnly;
			}
		}

		public PropertyAccessor(PropertyInfo property, string displayName = null)
		{
			_property = property;
			_displayName = displayName ?? property.Name;
			// GetSetMethod() without arguments finds only a public setter, so a property with a
			// private setter counts as read-only even though SetValue can still call it.
			_isReadOnly = !_property.CanWrite || _property.GetSetMethod() == null;
		}

		public TPropertyType GetValue(TObject obj)
		{
			if (_getter == null)
			{
				// Built once and reused; nonPublic: true allows binding a non-public getter.
				_getter = (ValueGetter)Delegate.CreateDelegate(typeof(ValueGetter), _property.GetGetMethod(nonPublic: true));
			}
			return _getter(obj);
		}

		public void SetValue(TObject obj, TPropertyType value)
		{
			if (_setter == null)
			{
				_setter = (ValueSetter)Delegate.CreateDelegate(typeof(ValueSetter), _property.GetSetMethod(nonPublic: true));
			}
			_setter(obj, value);
		}

		object IValueAccessor<TObject>.GetValue(TObject obj)
		{
			return GetValue(obj);
		}

		void IValueAccessor<TObject>.SetValue(TObject obj, object value)
		{
			// The cast throws on a value of another type, or on null when TPropertyType is a value
			// type.
			SetValue(obj, (TPropertyType)value);
		}

		object IReflectionMember.GetValue(object obj)
		{
			return GetValue((TObject)obj);
		}

		void IReflectionMember.SetValue(object obj, object value)
		{
			SetValue((TObject)obj, (TPropertyType)value);
		}

		public TAttribute[] GetCustomAttributes<TAttribute>() where TAttribute : Attribute
		{
			// Attributes declared only on an overridden base property are ignored.
			return (TAttribute[])_property.GetCustomAttributes(typeof(TAttribute), inherit: false);
		}

		public TAttribute GetCustomAttribute<TAttribute>() where TAttribute : Attribute
		{
			// Null when the attribute is absent.
			return this.GetCustomAttributes<TAttribute>().FirstOrDefault();
		}
	}
}
