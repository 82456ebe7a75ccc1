/*
 * Common base type for the program's own exceptions, with the three usual constructors: no
 * arguments, a message, or a message plus an inner exception.
 */
using System;

namespace Telranix.SolneVo.Core
{
    /// <summary>
    /// Base of the program's own exceptions.
    /// </summary>
    public class SolneVoException : Exception
    {
        public SolneVoException()
        {
        }

        public SolneVoException(string message)
            : base(message)
        {
        }

        public SolneVoException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
