/*
 * Client-side calls for Microsoft Online Services agreement, provisioning, offer-reference and
 * software-subscription operations. Each one is forwarded as an HTTP POST to a route under
 * "esMicrosoftOnlineServices/" that carries the method's name. Every operation comes as a pair:
 * the async form awaits SendPostRequestAsync, inherited from ServiceProxy, and the blocking form
 * wraps the same call in Helpers.AsyncHelpers.RunSync. Both forms then check IsSuccess, throw the
 * exception the result builds on failure, and otherwise return result.Data or nothing. The methods
 * keep no state of their own, so the client imposes no order of calls; any ordering between
 * operations is left to the server.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Helpers = TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Blocking request that returns a provisioning package as raw bytes. The item id alone is
        /// the request body, typed as object through the second type argument. Callers on a thread
        /// that must not block should use the async twin below.
        /// </summary>
        public byte[] GenerateJoinAadProvisioningPackage(int itemId)
        {
            // RunSync turns the awaited POST into a plain return value, so the calling thread
            // waits for the whole round trip before the status check runs.
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<byte[], object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GenerateJoinAadProvisioningPackage"),
                    itemId));
            // A failed call never reaches the return below. The exception comes from the result
            // object itself, so its type and message are whatever GetException builds from the
            // reply.
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                // Reached only on success. The byte array is handed back as the response produced
                // it, with no copy or length check here.
                return result.Data;
            }
        }

        /// <summary>
        /// Same route and body as the blocking version, but awaited, so the thread is released
        /// during the request. The failure check and throw behave the same way.
        /// </summary>
        public async Task<byte[]> GenerateJoinAadProvisioningPackageAsync(int itemId)
        {
            var result = await SendPostRequestAsync<byte[], object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GenerateJoinAadProvisioningPackage"),
                    itemId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Void operation, so it uses the non-generic SendPostRequestAsync overload and reads no
        /// payload back; success is signalled only by returning without an exception. The four
        /// arguments are packed into an anonymous object whose member names come from the parameter
        /// names, so renaming a parameter renames the member sent. Example: GenerateBprt(12, code,
        /// uri) sends expirationDays as 180, because C# fills in the optional default at the call
        /// site.
        /// </summary>
        public void GenerateBprt(int orgItemId, string authCode, string redirectUri, int expirationDays = 180)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GenerateBprt"),
                    new { orgItemId, authCode, redirectUri, expirationDays }));
            // There is no else branch because nothing is returned; the check exists only to turn a
            // failed reply into an exception.
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of GenerateBprt with the same anonymous-object body and the same 180-day
        /// default. Each method declares its default separately, so changing it in one does not
        /// change the other; keep the two in step.
        /// </summary>
        public async Task GenerateBprtAsync(int orgItemId, string authCode, string redirectUri, int expirationDays = 180)
        {
            var result = await SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GenerateBprt"),
                    new { orgItemId, authCode, redirectUri, expirationDays });
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Reads the agreement acceptance record for one item. The first type argument of
        /// SendPostRequestAsync makes the response come back as CloudAgreementAcceptance.
        /// </summary>
        public CloudAgreementAcceptance GetCloudAgreementAcceptanceForOrganization(int itemId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<CloudAgreementAcceptance, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GetCloudAgreementAcceptanceForOrganization"),
                    itemId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Async counterpart that posts the same bare item id to the same route and applies the
        /// same IsSuccess check before returning Data.
        /// </summary>
        public async Task<CloudAgreementAcceptance> GetCloudAgreementAcceptanceForOrganizationAsync(int itemId)
        {
            var result = await SendPostRequestAsync<CloudAgreementAcceptance, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GetCloudAgreementAcceptanceForOrganization"),
                    itemId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Void reset request whose body is only the item id. Success is known only from the
        /// absence of an exception.
        /// </summary>
        public void ResetCloudAgreementAcceptance(int itemId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/ResetCloudAgreementAcceptance"),
                    itemId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Awaitable reset. When it returns without throwing, the request reported success; no
        /// other value is produced.
        /// </summary>
        public async Task ResetCloudAgreementAcceptanceAsync(int itemId)
        {
            var result = await SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/ResetCloudAgreementAcceptance"),
                    itemId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Returns the server's boolean answer. A false Data is a successful reply, not a failure,
        /// because failures are caught by IsSuccess and throw before Data is read.
        /// </summary>
        public bool CheckCustomerAgreementsExistanse(int itemId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/CheckCustomerAgreementsExistanse"),
                    itemId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Async form of the same check. Callers must still handle an exception, which is separate
        /// from a false answer.
        /// </summary>
        public async Task<bool> CheckCustomerAgreementsExistanseAsync(int itemId)
        {
            var result = await SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/CheckCustomerAgreementsExistanse"),
                    itemId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Sends three values as one anonymous object. The portal URL and email are passed through
        /// unchanged with no check here, so null strings go to the server as they are.
        /// </summary>
        public void SendMSCloudAgreementMessages(int itemId, string webPortalUrl, string email)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/SendMSCloudAgreementMessages"),
                    new { itemId, webPortalUrl, email }));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin with the same three-member body. Member names follow the parameter names,
        /// so both methods must be renamed together.
        /// </summary>
        public async Task SendMSCloudAgreementMessagesAsync(int itemId, string webPortalUrl, string email)
        {
            var result = await SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/SendMSCloudAgreementMessages"),
                    new { itemId, webPortalUrl, email });
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Same bool pattern as CheckCustomerAgreementsExistanse: a false Data means the call
        /// worked and the answer was no.
        /// </summary>
        public bool IsExchangeOnlineServiceAvailable(int itemId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/IsExchangeOnlineServiceAvailable"),
                    itemId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Async form that returns the same bool after the same failure check.
        /// </summary>
        public async Task<bool> IsExchangeOnlineServiceAvailableAsync(int itemId)
        {
            var result = await SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/IsExchangeOnlineServiceAvailable"),
                    itemId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// The body here is a service id, not an item id. Only the outer IsSuccess is checked; the
        /// IntResult is returned without being inspected, so any value it carries is for the caller
        /// to read.
        /// </summary>
        public IntResult VerifyServiceSettings(int serviceId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IntResult, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/VerifyServiceSettings"),
                    serviceId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Awaitable version that posts the service id and returns the IntResult unexamined.
        /// </summary>
        public async Task<IntResult> VerifyServiceSettingsAsync(int serviceId)
        {
            var result = await SendPostRequestAsync<IntResult, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/VerifyServiceSettings"),
                    serviceId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Returns an O365ContractsResult for the item. As with the other result types in this
        /// class, only the outer IsSuccess is checked and the inner object is handed back as
        /// received.
        /// </summary>
        public O365ContractsResult GetResellerFreeContracts(int itemId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<O365ContractsResult, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GetResellerFreeContracts"),
                    itemId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Async twin that posts the bare item id to the same route.
        /// </summary>
        public async Task<O365ContractsResult> GetResellerFreeContractsAsync(int itemId)
        {
            var result = await SendPostRequestAsync<O365ContractsResult, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GetResellerFreeContracts"),
                    itemId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Note the body is a package id. This starts a server-side task and returns nothing; a
        /// normal return shows only that the request was accepted as successful.
        /// </summary>
        public void StartSetFullQuotaTask(int packageId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/StartSetFullQuotaTask"),
                    packageId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Awaitable form that posts the same package id.
        /// </summary>
        public async Task StartSetFullQuotaTaskAsync(int packageId)
        {
            var result = await SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/StartSetFullQuotaTask"),
                    packageId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// The body is the bare offer id string, not wrapped in an object. Data comes back as an
        /// array of Office365OfferReference.
        /// </summary>
        public Office365OfferReference[] GetOfferReferences(string offerId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Office365OfferReference[], object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GetOfferReferences"),
                    offerId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Async twin that posts the same bare offer id.
        /// </summary>
        public async Task<Office365OfferReference[]> GetOfferReferencesAsync(string offerId)
        {
            var result = await SendPostRequestAsync<Office365OfferReference[], object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GetOfferReferences"),
                    offerId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// The offer id and the reference array travel together in one anonymous object. The array
        /// is passed as given, so a null array is sent with no check. The ResultObject is returned
        /// unexamined.
        /// </summary>
        public ResultObject AddOfferReferences(string offerId, string[] references)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/AddOfferReferences"),
                    new { offerId, references }));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Awaitable form with the same two-member body, whose members are named offerId and
        /// references.
        /// </summary>
        public async Task<ResultObject> AddOfferReferencesAsync(string offerId, string[] references)
        {
            var result = await SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/AddOfferReferences"),
                    new { offerId, references });
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Differs from GetOfferReferences only in the route it posts to. The body and result type
        /// are the same.
        /// </summary>
        public Office365OfferReference[] GetServiceLevelOfferUpgrades(string offerId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Office365OfferReference[], object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GetServiceLevelOfferUpgrades"),
                    offerId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Async twin that posts the bare offer id to the upgrades route.
        /// </summary>
        public async Task<Office365OfferReference[]> GetServiceLevelOfferUpgradesAsync(string offerId)
        {
            var result = await SendPostRequestAsync<Office365OfferReference[], object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/GetServiceLevelOfferUpgrades"),
                    offerId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Differs from AddOfferReferences only in its route; the array member is still named
        /// references.
        /// </summary>
        public ResultObject AddServiceLevelOfferUpgrades(string offerId, string[] references)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/AddServiceLevelOfferUpgrades"),
                    new { offerId, references }));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Awaitable form with the same offerId/references body.
        /// </summary>
        public async Task<ResultObject> AddServiceLevelOfferUpgradesAsync(string offerId, string[] references)
        {
            var result = await SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/AddServiceLevelOfferUpgrades"),
                    new { offerId, references });
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Unset and Set below differ only in route. Both send the item id alone and return
        /// nothing, so a normal return is the only sign of success.
        /// </summary>
        public void UnsetFullQuotaSubscriptions(int itemId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/UnsetFullQuotaSubscriptions"),
                    itemId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Async unset that behaves the same as the blocking one apart from releasing the thread.
        /// </summary>
        public async Task UnsetFullQuotaSubscriptionsAsync(int itemId)
        {
            var result = await SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/UnsetFullQuotaSubscriptions"),
                    itemId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Counterpart of UnsetFullQuotaSubscriptions on its own route, with the same bare item-id
        /// body.
        /// </summary>
        public void SetFullQuotaSubscriptions(int itemId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/SetFullQuotaSubscriptions"),
                    itemId));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Awaitable set operation that posts the same bare item id.
        /// </summary>
        public async Task SetFullQuotaSubscriptionsAsync(int itemId)
        {
            var result = await SendPostRequestAsync(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/SetFullQuotaSubscriptions"),
                    itemId);
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// The item id and offer id go in one anonymous object. The returned ResultObject is passed
        /// back without checking its contents.
        /// </summary>
        public ResultObject ActivateSoftwareSubscription(int itemId, string offerId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/ActivateSoftwareSubscription"),
                    new { itemId, offerId }));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Async activation with the same two-member body and route.
        /// </summary>
        public async Task<ResultObject> ActivateSoftwareSubscriptionAsync(int itemId, string offerId)
        {
            var result = await SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/ActivateSoftwareSubscription"),
                    new { itemId, offerId });
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Adds the subscription Guid to the item and offer ids in one anonymous object. The other
        /// calls in this class take only one or two of these, so all three names must match what
        /// the route reads.
        /// </summary>
        public ResultObject CancelSoftwareSubscription(int itemId, string offerId, Guid subscriptionId)
        {
            var result = Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/CancelSoftwareSubscription"),
                    new { itemId, offerId, subscriptionId }));
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }

        /// <summary>
        /// Awaitable cancellation with the same three-member body. As elsewhere, a failed reply
        /// throws before Data is returned.
        /// </summary>
        public async Task<ResultObject> CancelSoftwareSubscriptionAsync(int itemId, string offerId, Guid subscriptionId)
        {
            var result = await SendPostRequestAsync<ResultObject, object>(
                    EnviromentHelper.GetUri($"esMicrosoftOnlineServices/CancelSoftwareSubscription"),
                    new { itemId, offerId, subscriptionId });
            if (result.IsSuccess == false)
            {
                throw result.GetException();
            }
            else
            {
                return result.Data;
            }
        }
    }
}
