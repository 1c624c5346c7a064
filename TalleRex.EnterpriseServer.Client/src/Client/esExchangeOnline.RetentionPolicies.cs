/*
 * Client-side proxy calls for Exchange Online contacts, retention policy tags, retention policies
 * and journaling, each of which posts its arguments to a server endpoint and then returns or
 * discards the reply. Every method builds its address with EnviromentHelper.GetUri from a relative
 * path of the form "esExchangeOnline/<Operation>" and sends a payload through the inherited
 * SendPostRequestAsync. A response whose IsSuccess is false is turned into a thrown exception from
 * GetException. Most operations come in pairs: the Async form awaits the request, while the plain
 * form hands the same lambda to AsyncHelpers.RunSync and gives its response to a caller that does
 * not await. The methods hold no state of their own, so the calls have no required order.
 */
using System;
using System.Threading.Tasks;
namespace TalleRex.EnterpriseServer.Client
{
    using Base = TalleRex.Base;
    using Providers = TalleRex.Providers;

    public partial class esExchangeOnline : Base.BaseProxy.Base.ServiceProxy
    {
        #region Contacts
        /// <summary>
        /// Sends the contact for the given itemId and identity. The anonymous object's property
        /// names are taken from the parameter names, so renaming itemId, identity or contact
        /// changes the field names the server receives.
        /// </summary>
        public async Task SetContactAsync(int itemId, string identity, Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContact contact)
        {
            // The non-generic overload is used because no data is read back. Only IsSuccess and
            // GetException of the returned ApiResponse are consulted.
            Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esExchangeOnline/SetContact"), new { itemId, identity, contact });
            if (!response.IsSuccess)
            {
                // A failed response surfaces as an exception instead of a return value, so no
                // method here hands an unsuccessful ApiResponse to its caller.
                throw response.GetException();
            }
        }
        /// <summary>
        /// Blocking twin of GetContactMailFlowAsync. Both post the same itemId and identity fields
        /// to the same endpoint, so a change to one payload has to be repeated in the other to keep
        /// them interchangeable.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow GetContactMailFlow(int itemId, string identity)
        {
            // The second type argument is object so the anonymous payload can be passed as the
            // request body. The first names the type that Data is read as.
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow> response =
                Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetContactMailFlow"), new
                    {
                        itemId,
                        identity
                    }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // Data is returned only after the success check, so an exception from GetException
            // takes precedence over anything a failed reply carries.
            return response.Data;
        }
        /// <summary>
        /// Awaitable form: it uses the same endpoint, payload and success check as
        /// GetContactMailFlow, without going through RunSync.
        /// </summary>
        public async Task<Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow> GetContactMailFlowAsync(int itemId, string identity)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow> response =
                await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetContactMailFlow"), new
                    {
                        itemId,
                        identity
                    });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Writes the mail flow settings. The payload field is named flow after the parameter, not
        /// contact as in SetContactAsync, because anonymous members follow the variable names.
        /// </summary>
        public void SetContactMailFlow(int itemId, string identity, Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow flow)
        {
            // RunSync wraps the same SendPostRequestAsync call that the async variant awaits,
            // which lets this void method report failure only by throwing.
            Base.BaseProxy.Base.Models.ApiResponse response = Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esExchangeOnline/SetContactMailFlow"), new { itemId, identity, flow }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Same endpoint and { itemId, identity, flow } body as SetContactMailFlow, awaited
        /// directly.
        /// </summary>
        public async Task SetContactMailFlowAsync(int itemId, string identity, Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow flow)
        {
            Base.BaseProxy.Base.Models.ApiResponse response =
                await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esExchangeOnline/SetContactMailFlow"), new { itemId, identity, flow });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        #endregion

        #region Retentions
        /// <summary>
        /// Requests one page of retention policy tags. The filter, sort and paging arguments are
        /// forwarded unchanged with no null or range check here, so values such as startRow = -1 or
        /// maximumRows = 0 reach the server exactly as given.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags(
            int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged> response =
                Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetRetentionPolicyTags"), new
                    { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Same six-field payload and endpoint as GetRetentionPolicyTags, awaited instead of run
        /// through RunSync.
        /// </summary>
        public async Task<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged> GetRetentionPolicyTagsAsync(
            int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged> response =
                await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetRetentionPolicyTags"), new
                    { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Fetches a single tag by identity and returns whatever Data holds once the response
        /// reports success.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(int itemId, string identity)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag> response =
                Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetRetentionPolicyTag"), new { itemId, identity }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetRetentionPolicyTag, posting the same { itemId, identity } body.
        /// </summary>
        public async Task<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag> GetRetentionPolicyTagAsync(int itemId, string identity)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag> response =
                await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetRetentionPolicyTag"), new { itemId, identity });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Unlike the void retention policy methods, tag creation returns the ResultObject sent
        /// back, which the caller has to inspect itself. Only a response whose IsSuccess is false
        /// raises here.
        /// </summary>
        public Providers.Base.ResultObjects.ResultObject CreateRetentionPolicyTag(
            int itemId, Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag)
        {
            // The tag object is sent whole under the field name tag, alongside itemId.
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ResultObjects.ResultObject> response =
                Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.ResultObjects.ResultObject, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/CreateRetentionPolicyTag"), new { itemId, tag }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of CreateRetentionPolicyTag. It returns the same ResultObject after the
        /// same success check.
        /// </summary>
        public async Task<Providers.Base.ResultObjects.ResultObject> CreateRetentionPolicyTagAsync(
            int itemId, Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ResultObjects.ResultObject> response =
                await SendPostRequestAsync<Providers.Base.ResultObjects.ResultObject, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/CreateRetentionPolicyTag"), new { itemId, tag });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Posts the same { itemId, tag } shape that creation uses, so only the endpoint name tells
        /// the two operations apart on the wire.
        /// </summary>
        public Providers.Base.ResultObjects.ResultObject UpdateRetentionPolicyTag(
            int itemId, Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ResultObjects.ResultObject> response =
                Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.ResultObjects.ResultObject, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/UpdateRetentionPolicyTag"), new { itemId, tag }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of UpdateRetentionPolicyTag. The ResultObject is returned unchanged for
        /// the caller to examine.
        /// </summary>
        public async Task<Providers.Base.ResultObjects.ResultObject> UpdateRetentionPolicyTagAsync(
            int itemId, Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ResultObjects.ResultObject> response =
                await SendPostRequestAsync<Providers.Base.ResultObjects.ResultObject, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/UpdateRetentionPolicyTag"), new { itemId, tag });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Removal by identity returns nothing. Success is known only from the absence of an
        /// exception.
        /// </summary>
        public void RemoveRetentionPolicyTag(int itemId, string identity)
        {
            Base.BaseProxy.Base.Models.ApiResponse response = Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esExchangeOnline/RemoveRetentionPolicyTag"), new { itemId, identity }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Awaited removal with the same { itemId, identity } body as RemoveRetentionPolicyTag.
        /// </summary>
        public async Task RemoveRetentionPolicyTagAsync(int itemId, string identity)
        {
            Base.BaseProxy.Base.Models.ApiResponse response =
                await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esExchangeOnline/RemoveRetentionPolicyTag"), new { itemId, identity });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        #endregion

        #region Retention Policies
        /// <summary>
        /// Paged listing of retention policies, built the same way as GetRetentionPolicyTags but
        /// reading Data as ExchangeOnlineRetentionPoliciesPaged from the GetRetentionPolicies
        /// endpoint.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies(
            int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged> response =
                Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetRetentionPolicies"), new
                    { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetRetentionPolicies. The paging and filter values pass through here
        /// unchecked as well.
        /// </summary>
        public async Task<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged> GetRetentionPoliciesAsync(
            int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged> response =
                await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetRetentionPolicies"), new
                    { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Single-policy lookup by identity. It mirrors GetRetentionPolicyTag with a different
        /// endpoint and result type.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy GetRetentionPolicy(int itemId, string identity)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy> response =
                Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetRetentionPolicy"), new { itemId, identity }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetRetentionPolicy with an identical payload.
        /// </summary>
        public async Task<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy> GetRetentionPolicyAsync(int itemId, string identity)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy> response =
                await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetRetentionPolicy"), new { itemId, identity });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Creating a policy returns nothing, in contrast to CreateRetentionPolicyTag. Any failure
        /// reaches the caller only through GetException.
        /// </summary>
        public void CreateRetentionPolicy(int itemId, Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy)
        {
            Base.BaseProxy.Base.Models.ApiResponse response = Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esExchangeOnline/CreateRetentionPolicy"), new { itemId, policy }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Awaited creation that posts the whole policy under the field name policy.
        /// </summary>
        public async Task CreateRetentionPolicyAsync(int itemId, Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy)
        {
            Base.BaseProxy.Base.Models.ApiResponse response =
                await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esExchangeOnline/CreateRetentionPolicy"), new { itemId, policy });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Sends the whole policy under the field name policy, the same shape CreateRetentionPolicy
        /// uses, so only the endpoint differs.
        /// </summary>
        public void UpdateRetentionPolicy(int itemId, Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy)
        {
            Base.BaseProxy.Base.Models.ApiResponse response = Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esExchangeOnline/UpdateRetentionPolicy"), new { itemId, policy }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Awaitable form of UpdateRetentionPolicy. Like the blocking form, it returns nothing on
        /// success.
        /// </summary>
        public async Task UpdateRetentionPolicyAsync(int itemId, Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy)
        {
            Base.BaseProxy.Base.Models.ApiResponse response =
                await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esExchangeOnline/UpdateRetentionPolicy"), new { itemId, policy });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Deletes a policy by identity, using the same payload shape as RemoveRetentionPolicyTag
        /// but the RemoveRetentionPolicy endpoint.
        /// </summary>
        public void RemoveRetentionPolicy(int itemId, string identity)
        {
            Base.BaseProxy.Base.Models.ApiResponse response = Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esExchangeOnline/RemoveRetentionPolicy"), new { itemId, identity }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Awaited policy removal. A failed response is thrown, never returned.
        /// </summary>
        public async Task RemoveRetentionPolicyAsync(int itemId, string identity)
        {
            Base.BaseProxy.Base.Models.ApiResponse response =
                await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esExchangeOnline/RemoveRetentionPolicy"), new { itemId, identity });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        #endregion

        #region Journaling
        /// <summary>
        /// Reads the transport configuration for itemId. Unlike every other method in this file, it
        /// posts the bare integer as the body instead of an object with an itemId field.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig GetTransportConfig(int itemId)
        {
            // itemId is boxed to object to fit the generic request type. Wrapping it as new {
            // itemId } would change the body from a number to an object and no longer match what
            // this endpoint is sent today.
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig> response =
                Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetTransportConfig"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetTransportConfig. It posts the same bare itemId body and returns
        /// Data after the success check.
        /// </summary>
        public async Task<Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig> GetTransportConfigAsync(int itemId)
        {
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig> response =
                await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetTransportConfig"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Posts the account object under the field name account to the
        /// SetAlternateJournalingAddress endpoint. Nothing is read back, so failure shows up only
        /// as an exception.
        /// </summary>
        public void SetAlternateJournalingAddress(int itemId, Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount account)
        {
            Base.BaseProxy.Base.Models.ApiResponse response = Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esExchangeOnline/SetAlternateJournalingAddress"), new { itemId, account }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Awaitable form of SetAlternateJournalingAddress with the same { itemId, account } body.
        /// </summary>
        public async Task SetAlternateJournalingAddressAsync(int itemId, Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount account)
        {
            Base.BaseProxy.Base.Models.ApiResponse response =
                await SendPostRequestAsync(
                    EnviromentHelper.GetUri("esExchangeOnline/SetAlternateJournalingAddress"), new { itemId, account });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Paged journaling-rule listing with the same six payload fields as the retention
        /// listings. The filter and paging values are forwarded unchecked, and Data is returned as
        /// ExchangeOnlineJournalingRulesPaged.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged(
            int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // The call runs through RunSync, so the caller receives the page directly, or an
            // exception if IsSuccess is false.
            Base.BaseProxy.Base.Models.ApiResponse<Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged> response =
                Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetJournalingRulesPaged"), new
                    { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        #endregion
    }
}
