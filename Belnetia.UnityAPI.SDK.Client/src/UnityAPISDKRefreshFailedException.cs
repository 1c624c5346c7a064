using System;

namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// A request to refresh an access token has failed.
    /// </summary>
    public class UnityAPISDKRefreshFailedException : UnityAPIException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPISDKRefreshFailedException" /> class.
        /// </summary>
        public UnityAPISDKRefreshFailedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPISDKRefreshFailedException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public UnityAPISDKRefreshFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPISDKRefreshFailedException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The inner exception.</param>
        public UnityAPISDKRefreshFailedException(string message, Exception inner)
            : base (message, inner)
        {
        }
    }
}
