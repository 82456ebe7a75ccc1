/*
 * Validation attribute that accepts a string only if it passes the base name check against the
 * platform's invalid file-name characters and, when an extension list is set, the extension check.
 * IsValid stores the message for its outcome in a field, and FormatErrorMessage later fills that
 * message in, so the text reported is the one from the last IsValid call on this instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Telranix.SolneVo.Controls.Properties;

namespace Telranix.SolneVo.Controls.Validators
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class FileNameAttribute : NameValidatorBase
    {
        #region Private Fields

        string _errorMessage;

        #endregion Private Fields

        #region Public Methods

        public override string FormatErrorMessage(string name)
        {
            // Placeholder {0} takes the member name and {1} the formatted extension list.
            return string.Format(CultureInfo.CurrentCulture, _errorMessage, name, ExtensionsFormatted);
        }

        public override bool IsValid(object value)
        {
            // This default stays when the value is not a string, null included.
            _errorMessage = StringTable.FileNameValidator_FileNameIsInvalid;
            var stringVal = value as string;

            if (stringVal != null)
            {
                // A null or empty result means the name passed; any other text is kept as the
                // error for FormatErrorMessage.
                _errorMessage = Validate(stringVal, GetInvalidFileNameChars());

                if (!string.IsNullOrEmpty(_errorMessage))
                {
                    return false;
                }

                // Validate extension.
                if (!string.IsNullOrEmpty(Extensions) && !ValidateExtension(stringVal))
                {
                    _errorMessage = StringTable.NameValidator_FileExtensions_Invalid;
                    return false;
                }

                // Here _errorMessage holds Validate's empty result.
                return true;
            }

            return false;
        }

        public static char[] GetInvalidFileNameChars()
        {
            // Builds a new array on each call, so callers may change it freely.
            var result = new List<char>(Path.GetInvalidFileNameChars());

            return result.ToArray();
        }

        #endregion Public Methods
    }
}
