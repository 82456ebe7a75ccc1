/*
 * Makes a value required only when the property named by Name on the validated object is empty, so
 * validation fails just when both are empty.
 */
using System.ComponentModel.DataAnnotations;

namespace Telranix.SolneVo.PhotoStudio.Core.ValidationAttributes
{
	public sealed class RequiredIfAttribute : ValidationAttribute
	{
		public string Name { get; set; }

		protected override ValidationResult IsValid(object value, ValidationContext context)
		{
			object objectInstance = context.ObjectInstance;
			// A Name that matches no public property yields null, which counts as empty.
			object otherValue = objectInstance.GetType().GetProperty(Name)?.GetValue(objectInstance, null);
			if (IsEmptyValue(otherValue) && IsEmptyValue(value))
			{
				return new ValidationResult(string.Empty);
			}
			return ValidationResult.Success;
		}

		private bool IsEmptyValue(object value)
		{
			// Empty means false, null or a blank string; a numeric zero is not empty.
			if (value is bool)
			{
				if (value is bool && !(bool)value)
				{
					return true;
				}
			}
			else if (value == null || (value is string && string.IsNullOrWhiteSpace((string)value)))
			{
				return true;
			}
			return false;
		}
	}
}
