using System.Globalization;

namespace System
{
    /// <summary>
    /// Splits a string into tokens, as WPF's internal TokenizerHelper does for Point, Size and the
    /// like: tokens end at the separator or at whitespace, a token may be quoted with the quote
    /// character, and two separators in a row or a trailing separator are errors.
    /// </summary>
    public class TokenizerHelper2
    {
        private char _quoteChar;
        private char _argSeparator;
        private string _str;
        private int _strLen;
        private int _charIndex;
        private int _currentTokenIndex;
        private int _currentTokenLength;
        private bool _foundSeparator;
        private bool _whitespaceIsSeparator = true;

        /// <summary>
        /// Uses the current culture's numeric list separator.
        /// </summary>
        public TokenizerHelper2(string str)
            : this(str, (IFormatProvider)null)
        {
        }

        public TokenizerHelper2(string str, IFormatProvider formatProvider)
        {
            Initialize(str, '\'', GetNumericListSeparator(formatProvider));
        }

        public TokenizerHelper2(string str, char quoteChar, char separator)
        {
            Initialize(str, quoteChar, separator);
        }

        /// <summary>
        /// With whitespaceIsSeparator false only the separator ends a token, so "New York, Paris"
        /// gives "New York" and "Paris"; whitespace around a token is still skipped.
        /// </summary>
        protected TokenizerHelper2(string str, char quoteChar, char separator, bool whitespaceIsSeparator)
        {
            _whitespaceIsSeparator = whitespaceIsSeparator;
            Initialize(str, quoteChar, separator);
        }

        private void Initialize(string str, char quoteChar, char separator)
        {
            _str = str;
            _strLen = str == null ? 0 : str.Length;
            _currentTokenIndex = -1;
            _quoteChar = quoteChar;
            _argSeparator = separator;

            // Skip leading whitespace so NextToken always starts on the first character of a token.
            while (_charIndex < _strLen && char.IsWhiteSpace(_str, _charIndex))
            {
                ++_charIndex;
            }
        }

        public bool FoundSeparator => _foundSeparator;

        /// <summary>
        /// The token found by the last NextToken call, or null when there is none.
        /// </summary>
        public string GetCurrentToken()
        {
            if (_currentTokenIndex < 0)
            {
                return null;
            }
            return _str.Substring(_currentTokenIndex, _currentTokenLength);
        }

        /// <summary>
        /// Throws when anything is left after the last token.
        /// </summary>
        public void LastTokenRequired()
        {
            if (_charIndex != _strLen)
            {
                throw new InvalidOperationException($"Extra data encountered at position {_charIndex} while parsing '{_str}'.");
            }
        }

        public bool NextToken()
        {
            return NextToken(false);
        }

        public string NextTokenRequired()
        {
            return NextTokenRequired(false);
        }

        public string NextTokenRequired(bool allowQuotedToken)
        {
            if (!NextToken(allowQuotedToken))
            {
                throw new InvalidOperationException($"Premature string termination encountered while parsing '{_str}'.");
            }
            return GetCurrentToken();
        }

        public bool NextToken(bool allowQuotedToken)
        {
            return NextToken(allowQuotedToken, _argSeparator);
        }

        public bool NextToken(bool allowQuotedToken, char separator)
        {
            _currentTokenIndex = -1;
            _foundSeparator = false;

            if (_charIndex >= _strLen)
            {
                return false;
            }

            char currentChar = _str[_charIndex];
            int quoteCount = 0;

            // A quoted token starts after the opening quote and ends at the closing one.
            if (allowQuotedToken && currentChar == _quoteChar)
            {
                quoteCount++;
                ++_charIndex;
            }

            int newTokenIndex = _charIndex;
            int newTokenLength = 0;
            int trailingWhitespace = 0;

            while (_charIndex < _strLen)
            {
                currentChar = _str[_charIndex];

                if (quoteCount > 0)
                {
                    if (currentChar == _quoteChar)
                    {
                        --quoteCount;
                        if (quoteCount == 0)
                        {
                            ++_charIndex;
                            break;
                        }
                    }
                }
                else if ((_whitespaceIsSeparator && char.IsWhiteSpace(currentChar)) || currentChar == separator)
                {
                    if (currentChar == separator)
                    {
                        _foundSeparator = true;
                    }
                    break;
                }

                trailingWhitespace = char.IsWhiteSpace(currentChar) && quoteCount == 0 ? trailingWhitespace + 1 : 0;
                ++_charIndex;
                ++newTokenLength;
            }

            if (quoteCount > 0)
            {
                throw new InvalidOperationException($"Missing end quote encountered while parsing '{_str}'.");
            }

            ScanToNextToken(separator);

            _currentTokenIndex = newTokenIndex;
            _currentTokenLength = newTokenLength - trailingWhitespace;

            if (_currentTokenLength < 1)
            {
                throw new InvalidOperationException($"Empty token encountered at position {_charIndex} while parsing '{_str}'.");
            }

            return true;
        }

        /// <summary>
        /// Moves past whitespace and at most one separator to the start of the next token.
        /// </summary>
        private void ScanToNextToken(char separator)
        {
            if (_charIndex < _strLen)
            {
                char currentChar = _str[_charIndex];

                // After a quoted token only a separator or whitespace may follow.
                if (currentChar != separator && !char.IsWhiteSpace(currentChar))
                {
                    throw new InvalidOperationException($"Extra data encountered at position {_charIndex} while parsing '{_str}'.");
                }

                int argSepCount = 0;
                while (_charIndex < _strLen)
                {
                    currentChar = _str[_charIndex];
                    if (currentChar == separator)
                    {
                        _foundSeparator = true;
                        ++argSepCount;
                        _charIndex++;
                        if (argSepCount > 1)
                        {
                            throw new InvalidOperationException($"Empty token encountered at position {_charIndex} while parsing '{_str}'.");
                        }
                    }
                    else if (char.IsWhiteSpace(currentChar))
                    {
                        ++_charIndex;
                    }
                    else
                    {
                        break;
                    }
                }

                // A separator must be followed by a token.
                if (argSepCount > 0 && _charIndex >= _strLen)
                {
                    throw new InvalidOperationException($"Empty token encountered at position {_charIndex} while parsing '{_str}'.");
                }
            }
        }

        /// <summary>
        /// ',' unless the culture's decimal separator is ',', in which case ';'.
        /// </summary>
        public static char GetNumericListSeparator(IFormatProvider provider)
        {
            char numericSeparator = ',';
            NumberFormatInfo numberFormat = NumberFormatInfo.GetInstance(provider);
            if (numberFormat.NumberDecimalSeparator.Length > 0 && numericSeparator == numberFormat.NumberDecimalSeparator[0])
            {
                numericSeparator = ';';
            }
            return numericSeparator;
        }
    }

    /// <summary>
    /// The same tokenizer, with the choice of whether whitespace also ends a token.
    /// </summary>
    public class TokenizerHelper : TokenizerHelper2
    {
        public TokenizerHelper(string str, IFormatProvider formatProvider)
            : base(str, formatProvider)
        {
        }

        public TokenizerHelper(string str, char quoteChar, char separator)
            : base(str, quoteChar, separator)
        {
        }

        public TokenizerHelper(string str, char quoteChar, char separator, bool whitespaceIsSeparator)
            : base(str, quoteChar, separator, whitespaceIsSeparator)
        {
        }
    }
}
