/*
 * Defines an exception type whose three constructors mirror those of Exception, passing any
 * message and inner exception straight to the base.
 */
using System;

namespace Telranix.SolneVo.Core.ServiceLocation
{
    public class ActivationException : Exception
    {
        public ActivationException()
        {
        }
        public ActivationException(string message)
            : base(message)
        {
        }
        public ActivationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
