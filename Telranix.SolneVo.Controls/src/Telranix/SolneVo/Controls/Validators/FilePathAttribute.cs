/*
 * Validation attribute for path strings that refuses blank input, input that starts with the
 * device prefix \\. once trimmed, and input with characters the base check rejects, each with its
 * own message. As in the file-name attribute, IsValid stores the chosen message in a field that
 * FormatErrorMessage formats afterwards. No extension check is made here, though the formatted
 * extensions are still passed as argument {1}.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Telranix.SolneVo.Controls.Properties;

namespace Telranix.SolneVo.Controls.Validators
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class FilePathAttribute : NameValidatorBase
    {
        #region Private Fields

        string _errorMessage;

        #endregion Private Fields

        #region Public Methods

        public override string FormatErrorMessage(string name)
        {
            return string.Format(CultureInfo.CurrentCulture, _errorMessage, name, ExtensionsFormatted);
        }

        public override bool IsValid(object value)
        {
            // Kept only when the value is not a string, null included.
            _errorMessage = StringTable.FileNameValidator_FileNameIsInvalid;
            var stringVal = value as string;

            if (stringVal != null)
            {
                // A zero-length string also fails the trimmed check; both give the empty-path
                // message, so "   " is refused like "".
                if (stringVal.Length == 0 || 
                    stringVal.Trim().Length == 0)
                {
                    _errorMessage = StringTable.FilePathValidator_EmptyPathError;
                }
                else if (stringVal.Trim().StartsWith(@"\\.", StringComparison.OrdinalIgnoreCase))
                {
                    // A value such as \\.\COM1 uses the Win32 device namespace and is refused as a
                    // reserved name before any character check runs.
                    _errorMessage = StringTable.NameValidator_NameIsReservedNameError;
                }
                else
                {
                    // The invalid set includes wildcards, so "C:\a*.txt" fails here.
                    _errorMessage = Validate(stringVal, GetInvalidPathChars());
                }

                // Every branch above sets the message, so an empty one means only that Validate
                // passed.
                if (!string.IsNullOrEmpty(_errorMessage))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        public static char[] GetInvalidPathChars()
        {
            // Copies the platform list before extending it, so each call returns a new array.
            var result = new List<char>(Path.GetInvalidPathChars());
            // Disallow wildcard chars.
            result.AddRange(new[] { '*', '?' });

            return result.ToArray();
        }

        #endregion Public Methods
    }
}
