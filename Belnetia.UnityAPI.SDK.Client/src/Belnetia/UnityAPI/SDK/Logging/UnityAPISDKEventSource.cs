/*
 * Writes trace events for the SDK's authentication clients and HTTP client under the provider name
 * Belnetia-UnityAPI-SDK. Callers reach one shared instance through the Log property, which creates
 * it on first access. Each logging method checks IsEnabled before writing, so no payload is built
 * when nothing listens. Every token argument passes through MaskSecret first. Listeners filter by
 * the Keywords flags and by each event's level, and each numeric id ties a method to its Event
 * attribute.
 */
using System;
using System.Diagnostics.Tracing;

namespace Belnetia.UnityAPI.SDK.Logging
{
    [EventSource(Name = "Belnetia-UnityAPI-SDK")]
    public class UnityAPISDKEventSource : EventSource
    {
        /// <summary>
        /// EventSource looks for a nested class with this name when it builds its manifest.
        /// </summary>
        public class Keywords
        {
            /// <summary>
            /// Each keyword is a distinct power of two, so listeners can combine them with bitwise
            /// OR. For example, Core | Authentication is 0x3.
            /// </summary>
            public const EventKeywords Core = (EventKeywords) 0x0001L;
            public const EventKeywords Authentication = (EventKeywords)0x0002L;
            public const EventKeywords Request = (EventKeywords)0x0004L;
        }

        /// <summary>
        /// This is the cap on characters kept by TruncateString.
        /// </summary>
        const int _maxStringLength = 2500;

        /// <summary>
        /// A value of 2500 characters or fewer comes back unchanged. A 3000-character value keeps
        /// its first 2500 characters and gains the 12-character suffix, giving 2512. The value must
        /// not be null, because Length is read.
        /// </summary>
        internal static string TruncateString(string value)
        {
            if (value.Length > _maxStringLength)
            {
                value = value.Substring(0, _maxStringLength) + " (truncated)";
            }
            return value;
        }

        /// <summary>
        /// Null or empty values pass through as they are, so the log still shows whether a token
        /// was present without revealing any real token text.
        /// </summary>
        static string MaskSecret(string value)
        {
            return string.IsNullOrEmpty(value) ? value : "***";
        }

        /// <summary>
        /// Lazy in its default thread-safe mode runs the factory only once, even when several
        /// threads first read Log together.
        /// </summary>
        static readonly Lazy<UnityAPISDKEventSource> Instance = new Lazy<UnityAPISDKEventSource>(() => new UnityAPISDKEventSource());
        public static UnityAPISDKEventSource Log
        {
            get { return Instance.Value; }
        }

        /// <summary>
        /// Because the constructor is internal, code outside the assembly must go through Log
        /// instead of creating its own source.
        /// </summary>
        internal UnityAPISDKEventSource()
        {
            
        }

        #region UnityAuthClient

        /// <summary>
        /// The id given here must equal the one passed to WriteEvent. Ids run from 20000 for
        /// UnityAuthClient, from 20100 for UnityManagedAuthClient and from 20200 for
        /// UnityHttpClient.
        /// </summary>
        [Event(20000, Keywords = Keywords.Core | Keywords.Authentication,
            Level = EventLevel.Informational,
            Message = "UnityAuthClient: Authenticate request started. UserName = '{0}' ClientId = '{1}'")]
        internal void UnityAuthClient_AuthenticateRequestStarted(string userName, string clientId)
        {
            // IsEnabled is false when no listener has enabled this source, which skips the work of
            // building the event.
            if (IsEnabled())
                WriteEvent(20000, userName, clientId);
        }

        [Event(20001, Keywords = Keywords.Core | Keywords.Authentication,
            Level = EventLevel.Informational,
            Message = "UnityAuthClient: Authenticate request completed. UserName = '{0}' ClientId = '{1}' NewAccessToken = '{2}' NewRefreshToken = '{3}'")]
        internal void UnityAuthClient_AuthenticateRequestCompleted(string userName, string clientId, string newAccessToken, string newRefreshToken)
        {
            // Both new tokens are masked, while the user name and client id are written as given.
            if (IsEnabled())
                WriteEvent(20001, userName, clientId, MaskSecret(newAccessToken), MaskSecret(newRefreshToken));
        }

        [Event(20002, Keywords = Keywords.Core | Keywords.Authentication,
            Level = EventLevel.Informational,
            Message = "UnityAuthClient: Refresh token request started. RefreshToken = '{0}' ClientId = '{1}'")]
        internal void UnityAuthClient_RefreshTokenRequestStarted(string refreshToken, string clientId)
        {
            // Only the refresh token is masked here, and the client id stays readable.
            if (IsEnabled())
                WriteEvent(20002, MaskSecret(refreshToken), clientId);
        }

        [Event(20003, Keywords = Keywords.Core | Keywords.Authentication,
            Level = EventLevel.Informational,
            Message = "UnityAuthClient: Refresh token request completed. RefreshToken = '{0}' ClientId = '{1}' NewAccessToken = '{2}' NewRefreshToken = '{3}'")]
        internal void UnityAuthClient_RefreshTokenRequestCompleted(string refreshToken, string clientId, string newAccessToken, string newRefreshToken)
        {
            if (IsEnabled())
                WriteEvent(20003, MaskSecret(refreshToken), clientId, MaskSecret(newAccessToken), MaskSecret(newRefreshToken));
        }

        [Event(20004, Keywords = Keywords.Core | Keywords.Authentication,
            Level = EventLevel.Error,
            Message = "UnityAuthClient: Authenticate request error. UserName = '{0}' ClientId = '{1}' Error = '{2}'")]
        internal void UnityAuthClient_AuthenticateRequestError(string userName, string clientId, string error)
        {
            if (IsEnabled())
                WriteEvent(20004, userName, clientId, error);
        }

        [Event(20005, Keywords = Keywords.Core | Keywords.Authentication,
            Level = EventLevel.Error,
            Message = "UnityAuthClient: Refresh token request error. RefreshToken = '{0}' ClientId = '{1}' Error = '{2}'")]
        internal void UnityAuthClient_RefreshTokenRequestError(string refreshToken, string clientId, string error)
        {
            if (IsEnabled())
                WriteEvent(20005, MaskSecret(refreshToken), clientId, error);
        }

        #endregion

        #region UnityManagedAuthClient

        [Event(20100, Keywords = Keywords.Core | Keywords.Authentication,
            Level = EventLevel.Error,
            Message = "UnityManagedAuthClient: Error getting access token. Error = '{0}'")]
        internal void UnityManagedAuthClient_GetAccessTokenError(string error)
        {
            if (IsEnabled())
                WriteEvent(20100, error);
        }

        #endregion

        #region UnityHttpClient

        /// <summary>
        /// The message has no placeholder, so the uri appears only in the event payload.
        /// </summary>
        [Event(20200, Keywords = Keywords.Core,
            Level = EventLevel.Informational,
            Message = "UnityHttpClient: Successful response.")]
        internal void UnityHttpClient_SuccessResponse(string uri)
        {
            if (IsEnabled())
                WriteEvent(20200, uri);
        }

        [Event(20201, Keywords = Keywords.Core,
            Level = EventLevel.Verbose,
            Message = "UnityHttpClient: Successful response. ResponseString = '{0}'.")]
        internal void HttpResponseSuccessVerbose(string uri, string responseString)
        {
            if (IsEnabled())
                WriteEvent(20201, uri, responseString);
        }

        [Event(20202, Keywords = Keywords.Core,
            Level = EventLevel.Error,
            Message = "UnityHttpClient: Client error response. Uri = '{0}'. ResponseStatus = '{1}'. ResponseString = '{2}'.")]
        internal void UnityHttpClient_ClientErrorResponse(string uri, int responseStatus, string responseString)
        {
            if (IsEnabled())
                WriteEvent(20202, uri, responseStatus, responseString);
        }

        [Event(20203, Keywords = Keywords.Core,
            Level = EventLevel.Error,
            Message = "UnityHttpClient: Service error response. Uri = '{0}'. ResponseStatus = '{1}'. ResponseString = '{2}'.")]
        internal void UnityHttpClient_ServiceErrorResponse(string uri, int responseStatus, string responseString)
        {
            if (IsEnabled())
                WriteEvent(20203, uri, responseStatus, responseString);
        }

        /// <summary>
        /// Events without keywords are not held back by keyword filters. A listener still has to
        /// enable Verbose to receive them.
        /// </summary>
        [Event(20204, Level = EventLevel.Verbose, Message = "UnityHttpClient request. Uri = '{0}'.")]
        internal void UnityHttpClient_Request(string uri)
        {
            if (IsEnabled())
                WriteEvent(20204, uri);
        }

        /// <summary>
        /// The model string is written as passed, with no masking or truncation applied here.
        /// </summary>
        [Event(20205, Level = EventLevel.Verbose, Message = "UnityHttpClient request with model. Uri = '{0}'. Model = '{1}'.")]
        internal void UnityHttpClient_RequestWithModel(string uri, string model)
        {
            if (IsEnabled())
                WriteEvent(20205, uri, model);
        }

        #endregion

    }
}
