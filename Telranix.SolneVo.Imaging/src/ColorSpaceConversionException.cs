using System;
using Telranix.SolneVo.Core;


namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Thrown for an ICC profile that cannot be used for conversion.
    /// </summary>
    public class NotSupportedICCProfileException : SolneVoException
    { }

    /// <summary>
    /// Reports a failed colour conversion. It can carry the raw ICC profile so the caller can
    /// inspect or log it.
    /// </summary>
    public class ColorSpaceConvertedBitmapException : SolneVoException
    {
        #region Fields

        /// <summary>
        /// This holds the caller's array by reference, not a copy. It stays null unless
        /// ProfileBytes is set.
        /// </summary>
        byte[] _profileBytes;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ColorSpaceConvertedBitmapException class with a specified error message. 
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public ColorSpaceConvertedBitmapException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Gets or sets the bytes of the ICC profile involved in the failed conversion.
        /// </summary>
        public byte[] ProfileBytes
        {
            get => _profileBytes;
            set => _profileBytes = value;
        }

        #endregion
    }
}
