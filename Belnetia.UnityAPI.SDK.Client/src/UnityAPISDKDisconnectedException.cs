using System;

namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// An SDK instance has been disconnected and is no longer usable.
    /// </summary>
    public class UnityAPISDKDisconnectedException : UnityAPIException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPISDKDisconnectedException" /> class.
        /// </summary>
        public UnityAPISDKDisconnectedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPISDKDisconnectedException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public UnityAPISDKDisconnectedException (string message)
            : base (message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPISDKDisconnectedException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The inner exception.</param>
        public UnityAPISDKDisconnectedException(string message, Exception inner)
            : base (message, inner)
        {
        }
    }
}
