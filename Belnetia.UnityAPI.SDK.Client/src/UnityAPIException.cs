using System;

namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// An exception that occurred when connecting to the UnityAPI service.
    /// </summary>
    public class UnityAPIException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPIException" /> class.
        /// </summary>
        public UnityAPIException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPIException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public UnityAPIException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPIException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The inner exception.</param>
        public UnityAPIException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
