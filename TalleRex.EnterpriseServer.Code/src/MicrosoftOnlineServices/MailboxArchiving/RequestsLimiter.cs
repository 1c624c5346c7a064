/*
 * Serializes requests through one lock and throttles them: once _maxRequestPerTimeInterval request
 * times are recorded, a caller sleeps until the window of _timeIntervalInMilliSeconds since the
 * oldest has passed. When built with an ExchangeService and an MSAL confidential client
 * application, each request first renews the client-credentials token if there is none or it is
 * within five minutes of expiry, and sets it on the service as OAuthCredentials. The two-argument
 * constructor only throttles.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    public class RequestsLimiter
    {
        private readonly int _timeIntervalInMilliSeconds;
        private readonly int _maxRequestPerTimeInterval;
        private readonly IConfidentialClientApplication _confidentialClientApplication;
        private readonly string[] _ewsScopes;
        private readonly ExchangeService _service;
        private AuthenticationResult _authResult;
        private readonly object _lockObject = new object();
        /// <summary>
        /// A HashSet, so two requests stamped with the same DateTime.Now count as one.
        /// </summary>
        private readonly HashSet<DateTime> _requestsTimes = new HashSet<DateTime>();

        public RequestsLimiter(
            ExchangeService service,
            string[] ewsScopes,
            IConfidentialClientApplication confidentialClientApplication,
            int timeIntervalInMilliSeconds,
            int maxRequestPerTimeInterval)
        {
            _service = service;
            _ewsScopes = ewsScopes;
            _confidentialClientApplication = confidentialClientApplication;
            _timeIntervalInMilliSeconds = timeIntervalInMilliSeconds;
            _maxRequestPerTimeInterval = maxRequestPerTimeInterval;
            _authResult = null;
        }

        public RequestsLimiter(
            int timeIntervalInMilliSeconds,
            int maxRequestPerTimeInterval)
        {
            _timeIntervalInMilliSeconds = timeIntervalInMilliSeconds;
            _maxRequestPerTimeInterval = maxRequestPerTimeInterval;
        }

        internal ExchangeService ExchangeService { get; set; }

        public T RunRequest<T>(Func<Task<T>> requestAction)
        {
            lock (_lockObject)
            {
                UpdateEwsCredentialsIfExpired();
                PreRequestProcessing();
                // The lock is held for the whole request, so requests through one limiter never
                // overlap; .Result blocks the calling thread and surfaces failures as
                // AggregateException.
                return Task.Run(async () => await requestAction()).Result;
            }
        }

        public void RunRequest(Action requestAction)
        {
            lock (_lockObject)
            {
                UpdateEwsCredentialsIfExpired();
                // A null action still refreshes the credentials but takes no slot in the window.
                if (requestAction == null)
                {
                    return;
                }

                PreRequestProcessing();
                requestAction();
            }
        }

        /// <summary>
        /// E.g. 10 per 1000 ms: with 10 stamps recorded and the oldest 400 ms ago, the call sleeps
        /// 600 ms; if the oldest was 1200 ms ago it goes on at once. Either way the window restarts
        /// holding only this request's stamp, taken before any sleep.
        /// </summary>
        private void PreRequestProcessing()
        {
            DateTime requestTime = DateTime.Now;
            if (_requestsTimes.Count >= _maxRequestPerTimeInterval)
            {
                DateTime firstRequestInInterval = _requestsTimes.Min();
                var latency = (int)(requestTime.Subtract(firstRequestInInterval).TotalMilliseconds);
                if (latency > _timeIntervalInMilliSeconds)
                {
                    _requestsTimes.Clear();
                    _requestsTimes.Add(requestTime);
                    return;
                }

                Thread.Sleep(_timeIntervalInMilliSeconds - latency);
                _requestsTimes.Clear();
                _requestsTimes.Add(requestTime);
                return;
            }

            _requestsTimes.Add(requestTime);
        }

        private void UpdateEwsCredentialsIfExpired()
        {
            if (_service == null || _confidentialClientApplication == null)
            {
                return;
            }

            // ExpiresOn is turned into local time to compare with DateTime.Now; renewal starts 5
            // minutes before expiry.
            if (_authResult == null || DateTime.Now > _authResult.ExpiresOn.LocalDateTime.AddMinutes(-5))
            {
                // Blocks on the token call while RunRequest holds the lock, so other requests wait
                // for the renewal.
                _authResult = Task.Run(async () => await _confidentialClientApplication.AcquireTokenForClient(_ewsScopes).ExecuteAsync()).Result;
                var oAuthCredentials = new OAuthCredentials(_authResult.AccessToken);
                _service.Credentials = oAuthCredentials;
            }
        }
    }
}
