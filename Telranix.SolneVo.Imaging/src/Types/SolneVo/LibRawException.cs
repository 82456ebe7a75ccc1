using System;

namespace SolneVo.Imaging
{
    /// <summary>
    /// A LibRaw call returned an error code.
    /// </summary>
    public class LibRawException : Exception
    {
        public LibRawException(LibRawErrors errorCode)
            : base(RawProcessor.GetErrorMessage(errorCode))
        {
            ErrorCode = errorCode;
        }

        public LibRawErrors ErrorCode { get; }
    }
}
