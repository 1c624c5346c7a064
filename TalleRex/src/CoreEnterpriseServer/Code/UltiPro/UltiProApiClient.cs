/*
 * Reads three personnel endpoints of a remote HR web service and returns each JSON body as a
 * JObject. The constructor builds an API-key header and an Authorization header once, and every
 * request sends both. Each getter waits on RestApiCalls.GetAsync inside CallMultiProAction, which
 * turns a RestApiCallsException, thrown directly or as an inner exception, into a
 * MultiProApiException whose ErrorResponse holds typed fields read from the error body.
 */
using TalleRex.EnterpriseServer.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using static System.String;

namespace TalleRex.CoreEnterpriseServer.Code.UltiPro
{
    public class UltiProApiClient
    {
        /// <summary>
        /// Built once in the constructor, so the credentials cannot change for the life of the
        /// client.
        /// </summary>
        private readonly KeyValuePair<string, string> _authHeader;
        private readonly KeyValuePair<string, string> _apiKeyHeader;
        private const string BaseUrl = "https://service2.ultipro.com";

        public UltiProApiClient(string apiKey, string userName, string password)
        {
            _apiKeyHeader = new KeyValuePair<string, string>("US-Customer-Api-Key", apiKey);
            // The value is only the Base64 of "userName:password"; for example "a" and "b" give
            // "a:b", which encodes to "YTpi".
            _authHeader =  new KeyValuePair<string, string>("Authorization", Base64Encode(userName + ":" + password));
        }
        
        private string Base64Encode(string plainText) {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

       /// <summary>
       /// Blocks on .Result, so the call returns only once the response has arrived or failed;
       /// result stays null only if the action does not run.
       /// </summary>
       public JObject GetEmployeesContacts()
        {
            var url = BaseUrl + "/personnel/v1/contacts";
            JObject result = null;
            CallMultiProAction(() => result = RestApiCalls.GetAsync(new List<KeyValuePair<string, string>>() { _authHeader, _apiKeyHeader }, url).Result);
            return result;
        }

        public JObject GetEmploymentsDetails()
        {
            var url = BaseUrl + "/personnel/v1/employment-details";
            JObject result = null;
            CallMultiProAction(() => result = RestApiCalls.GetAsync(new List<KeyValuePair<string, string>>() { _authHeader, _apiKeyHeader }, url).Result);
            return result;
        }

        public JObject GetPersonDetails(string employeeId)
        {
            // The employeeId is appended to the path as given, with no escaping.
            var url = BaseUrl + "/personnel/v1/person-details/" + employeeId;
            JObject result = null;
            CallMultiProAction(() => result = RestApiCalls.GetAsync(new List<KeyValuePair<string, string>>() { _authHeader, _apiKeyHeader }, url).Result);
            return result;
        }

        /// <summary>
        /// Waiting on .Result can wrap a failure in another exception, so the second catch checks
        /// InnerException and still yields the same MultiProApiException; any other exception is
        /// rethrown unchanged.
        /// </summary>
        private void CallMultiProAction(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (RestApiCallsException ex)
            {
                throw new MultiProApiException(ex);
            }
            catch (Exception ex) when (ex.InnerException is RestApiCallsException)
            {
                throw new MultiProApiException(ex.InnerException as RestApiCallsException);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    public class MultiProApiException : RestApiCallsException
    {
        public ErrorResponse ErrorResponse { get; }

        public MultiProApiException(RestApiCallsException restApiCallsException) : base(restApiCallsException.ErrorResponse, restApiCallsException.Message, restApiCallsException.InnerException, restApiCallsException.Status, restApiCallsException.Response)
        {
            // The new ErrorResponse shadows the inherited one, which stays reachable through base;
            // if that is null, every text field stays null and Status falls back to 0.
            ErrorResponse = new ErrorResponse()
            {
                Type = base.ErrorResponse?.Value<string>("type"),
                Title = base.ErrorResponse?.Value<string>("title"),
                Status = base.ErrorResponse?.Value<int>("status") ?? 0,
                Detail = base.ErrorResponse?.Value<string>("detail"),
                Instance = base.ErrorResponse?.Value<string>("instance")
            };
        }
    }

    public class ErrorResponse 
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public int Status { get; set; }
        public string Detail { get; set; }
        public string Instance { get; set; }
    }
}
