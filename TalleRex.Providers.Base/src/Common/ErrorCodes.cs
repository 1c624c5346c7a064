using System;

namespace TalleRex.Providers.Common
{
    /// <summary>
    /// Turns the error texts a remote service (a registrar, a payment gateway) answered into one
    /// exception.
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>
        /// One exception whose message holds the texts, one per line. It is thrown here, or, with
        /// throwException false, handed back for the caller to throw.
        /// </summary>
        public static Exception Throw(string[] messages, bool throwException = true)
        {
            var exception = new Exception(string.Join(Environment.NewLine, messages ?? new string[0]));

            if (throwException)
                throw exception;

            return exception;
        }
    }
}
