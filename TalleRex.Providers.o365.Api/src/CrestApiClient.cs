/*
 * Sends authenticated REST calls to the CREST API on top of CrestAuthenticator, which supplies the
 * account id, tokens, headers and request manager. Every verb picks its token the same way:
 * without an impersonation id it uses the SA token from GetSaToken, and with any id it uses a
 * customer token from GetCustomerToken. The asynchronous methods return the request manager's task
 * directly. Their synchronous twins block on that task, so their errors come as
 * AggregateException. ExecuteLink dispatches a link object to the matching verb.
 */
using TalleRex.Base.Extensions;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using Newtonsoft.Json;
using System.DirectoryServices.AccountManagement;
using System.Net.Http.Formatting;
using TalleRex.Providers.o365.Api.Authenticators;
using TalleRex.Providers.o365.Api.Entities;
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;
using TalleRex.Providers.o365.Api.Http;

namespace TalleRex.Providers.o365.Api
{
    public class CrestApiClient : CrestAuthenticator
    {
        #region Constructors
        public CrestApiClient(
               Uri baseUri,
               string authString,
               string clientId,
               string clientSecret,
               string resourceUrl,
               string accountId) : base(baseUri, authString, clientId, clientSecret, resourceUrl, accountId)
        {
        }
        #endregion

        #region Protected members

        /// <summary>
        /// Maps the reseller's own account id to null, so calls about that account use the SA
        /// token; any other id is returned for customer impersonation.
        /// </summary>
        protected Guid? GetImpersonateGuid(Guid id)
        {
            return id == _accountId ? new Guid?() : id;
        }
        #endregion

        #region Public members

        /// <summary>
        /// synchronous request
        /// </summary>
        public T Get<T>(string urlRequest, Guid? impersonateGuid = null) where T : CrestBaseObject
        {
            return Task.Run(async () => await GetAsync<T>(urlRequest, impersonateGuid)).Result;
        }

        /// <summary>
        /// asynchronous request
        /// </summary>
        public Task<T> GetAsync<T>(string urlRequest, Guid? impersonateGuid = null) where T : CrestBaseObject
        {
            var token = impersonateGuid == null ? GetSaToken() : GetCustomerToken((Guid)impersonateGuid);

            var headers = GetRequiredHeaders(token.Token);

            return
                _requestManager.Get<T>(
                    uriRequest: urlRequest,
                    contentType: "application/x-www-form-urlencoded",
                    headerParameters: headers);
        }

        /// <summary>
        /// synchronous request
        /// </summary>
        public T Post<T>(string urlRequest, T entity, Guid? impersonateGuid = null)
        {
            return Task.Run(async () => await PostAsync(urlRequest, entity, impersonateGuid)).Result;
        }

        /// <summary>
        /// asynchronous request
        /// </summary>
        public Task<T> PostAsync<T>(string urlRequest, T entity, Guid? impersonateGuid = null)
        {
            var token = impersonateGuid == null ? GetSaToken() : GetCustomerToken((Guid)impersonateGuid);

            var headers = GetRequiredHeaders(token.Token);

            return _requestManager.Post<T>(
                uriRequest: urlRequest,
                contentType: "application/x-www-form-urlencoded",
                headerParameters: headers,
                bodyObject: entity);
        }

        /// <summary>
        /// synchronous request
        /// </summary>
        public T Put<T>(string urlRequest, T entity, Guid? impersonateGuid = null) where T : CrestBaseObject
        {
            return Task.Run(async () => await PutAsync(urlRequest, entity, impersonateGuid)).Result;
        }

        /// <summary>
        /// asynchronous request
        /// </summary>
        public Task<T> PutAsync<T>(string urlRequest, T entity, Guid? impersonateGuid = null) where T : CrestBaseObject
        {
            var token = impersonateGuid == null ? GetSaToken() : GetCustomerToken((Guid)impersonateGuid);

            var headers = GetRequiredHeaders(token.Token);

            // A non-empty Etag is sent quoted in an If-Match header, so the server applies the
            // update only if the entity still carries that tag. For example, Etag abc becomes
            // If-Match: "abc". Without an Etag the update is unconditional.
            if (!string.IsNullOrEmpty(entity.Etag))
                headers.Add("If-Match", $"\"{entity.Etag}\"");

            return _requestManager.Put<T>(
                uriRequest: urlRequest,
                contentType: "application/x-www-form-urlencoded",
                headerParameters: headers,
                bodyObject: entity);
        }

        /// <summary>
        /// synchronous request
        /// </summary>
        public T Patch<T>(string urlRequest, T entity, Guid? impersonateGuid = null) where T : CrestBaseObject
        {
            return Task.Run(async () => await PatchAsync(urlRequest, entity, impersonateGuid)).Result;
        }

        /// <summary>
        /// asynchronous request
        /// </summary>
        public Task<T> PatchAsync<T>(string urlRequest, T entity, Guid? impersonateGuid = null) where T : CrestBaseObject
        {
            var token = impersonateGuid == null ? GetSaToken() : GetCustomerToken((Guid)impersonateGuid);

            var headers = GetRequiredHeaders(token.Token);

            // Same conditional-update rule as PutAsync.
            if (!string.IsNullOrEmpty(entity.Etag))
                headers.Add("If-Match", $"\"{entity.Etag}\"");

            return _requestManager.Patch<T>(
                uriRequest: urlRequest,
                contentType: "application/x-www-form-urlencoded",
                headerParameters: headers,
                bodyObject: entity);
        }

        /// <summary>
        /// run link
        /// </summary>
        /// <typeparam name="T">returned type</typeparam>
        /// <param name="link">link</param>
        /// <param name="entity">request data</param>
        /// <param name="impersonateGuid">identifier for token</param>
        public Task<T> ExecuteLink<T>(CrestLinks link, T entity = null, Guid? impersonateGuid = null) where T : CrestBaseObject
        {
            // Method names are matched case-sensitively and only in upper case. Any other value,
            // including lower-case "get", falls through to the exception.
            switch (link.Method)
            {

                case "GET":
                    // GET ignores entity. POST, PUT and PATCH send entity as the body, and PUT and
                    // PATCH also read its Etag.
                    return GetAsync<T>(link.Href, impersonateGuid);
                case "POST":
                    return PostAsync(link.Href, entity, impersonateGuid);
                case "PUT":
                    return PutAsync(link.Href, entity, impersonateGuid);
                case "PATCH":
                    return PatchAsync(link.Href, entity, impersonateGuid);
            }
            // This plain Exception is thrown before any token is fetched or request is sent.
            throw new Exception("Unknown link method");
        }
        #endregion
    }
}
