using System;

namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// An SDK access token has expired and could not be auto-refeshed.
    /// </summary>
    public class UnityAPISDKTokenExpiredException : UnityAPIException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPISDKTokenExpiredException" /> class.
        /// </summary>
        public UnityAPISDKTokenExpiredException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPISDKTokenExpiredException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public UnityAPISDKTokenExpiredException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPISDKTokenExpiredException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The inner exception.</param>
        public UnityAPISDKTokenExpiredException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
