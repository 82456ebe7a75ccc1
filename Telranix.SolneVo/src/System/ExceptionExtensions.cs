using System;
using System.Collections.Generic;
using System.Text;

namespace System
{
    /// <summary>
    /// Provides additional methods to manipulate Exceptions.
    /// </summary>
    public static class ExceptionExtensions
    {

        /// <summary>
        /// Gets a detailed string of the exception and all of its inner exceptions.
        /// <remarks>This function just returns exception type, message and stacktrace.</remarks>
        /// </summary>
        public static String ToDebugString(this Exception exception)
        {
            var builder = new StringBuilder();
            string prefix = "Exception";

            // Walks only the InnerException chain, outermost first, labelling the first entry
            // "Exception" and the rest "Inner Exception". A null exception yields an empty string.
            for (Exception inner = exception; inner != null; inner = inner.InnerException)
            {
                builder.AppendLine(String.Format("{0} Type: {1}", prefix, inner.GetType().FullName));
                builder.AppendLine(String.Format("{0} Message: {1}", prefix, inner.Message));
                // StackTrace is null for an exception that was never thrown, which leaves this
                // line's value blank.
                builder.AppendLine(String.Format("{0} Stack Trace: {1}", prefix, inner.StackTrace));
                prefix = "Inner Exception";
            }

            return builder.ToString();
        }
    }
}
