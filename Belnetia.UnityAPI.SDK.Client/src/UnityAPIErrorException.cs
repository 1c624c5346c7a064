using System;

using ThirdParty.Json.LitJson;
namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// A response with an http error status code and code/message in the response body.
    /// </summary>
    public class UnityAPIErrorException : UnityAPIException
    {
        /// <summary>
        /// A message containing error code and message.
        /// </summary>
        public UnityAPIErrorResponse ErrorResponseUnityAPI { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPIErrorException" /> class.
        /// </summary>
        public UnityAPIErrorException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPIErrorException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public UnityAPIErrorException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPIErrorException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="statusCode">The response status code.</param>
        /// <param name="responseString">The response string.</param>
        public UnityAPIErrorException(string message, int statusCode, string responseString)
            : base(message)
        {
            
            // A body that is not the expected JSON must not replace the original error, so any
            // parse failure is swallowed and ErrorResponseUnityAPI stays null.
            try
            {
                
                // The statusCode argument is not stored; callers read the status from the parsed
                // body instead.
                ErrorResponseUnityAPI = JsonMapper.ToObject<UnityAPIErrorResponse>(responseString);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Belnetia.UnityAPI.SDK.Client.UnityAPIErrorException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The inner exception.</param>
        public UnityAPIErrorException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
