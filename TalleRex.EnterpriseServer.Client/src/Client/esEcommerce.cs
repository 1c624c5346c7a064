/*
 * Turns the server's ecommerce operations into client calls. Each method posts its arguments to an
 * "esEcommerce/<method name>" URI built by EnviromentHelper.GetUri, always with needAuthentication
 * set to true. It then either returns the response's Data or throws the exception from
 * GetException. Most operations come in pairs: a blocking method that runs the request through
 * AsyncHelpers.RunSync, and an Async method that awaits the same request with the same URI and
 * payload. Arguments are sent either as one bare value or wrapped in an anonymous object whose
 * member names are the parameter names. The methods keep no state between calls.
 */
using System;
using System.Xml.Serialization;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Client;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esEcommerce : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Sends userId, apiLoginId and environment in one anonymous object and returns the
        /// server's bool. Unlike VerifySettings it carries no transaction key; userId takes its
        /// place. A failed response throws rather than yielding false, so callers see false and an
        /// error as two different outcomes.
        /// </summary>
        public bool VerifyStoredSettings(Int32 userId, String apiLoginId, String environment)
        {
            // C# takes the anonymous object's property names from the variables, so renaming
            // userId, apiLoginId or environment here also renames the members that are sent.
            // RunSync waits for the posted request and hands back its ApiResponse before the check
            // below runs.
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/VerifyStoredSettings"), new { userId, apiLoginId, environment }, needAuthentication: true));
            // Data is read only after IsSuccess has been confirmed; when it is false, the
            // exception built by GetException is thrown in place of a value.
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        /// <summary>
        /// Awaits the same request that VerifyStoredSettings blocks on, so the calling thread is
        /// not held while the request runs. A failure reaches the caller as an exception from the
        /// awaited task.
        /// </summary>
        public async Task<bool> VerifyStoredSettingsAsync(Int32 userId, String apiLoginId, String environment)
        {
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/VerifyStoredSettings"), new { userId, apiLoginId, environment }, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Posts userId together with the credentials and environment objects, as members userId,
        /// credentials and environment. It returns the result object exactly as the response
        /// carries it, with no checks on its contents here.
        /// </summary>
        public WellsFargoResultObject HelloWellsFargoWithStoredSecret(Int32 userId, WellsFargoCredentials credentials, WellsFargoEnvironment environment)
        {
            ApiResponse<WellsFargoResultObject> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<WellsFargoResultObject, object>(EnviromentHelper.GetUri("esEcommerce/HelloWellsFargoWithStoredSecret"), new { userId, credentials, environment }, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        /// <summary>
        /// Keep this payload identical to the blocking version's so that both calls send the same
        /// three members to the same URI.
        /// </summary>
        public async Task<WellsFargoResultObject> HelloWellsFargoWithStoredSecretAsync(Int32 userId, WellsFargoCredentials credentials, WellsFargoEnvironment environment)
        {
            ApiResponse<WellsFargoResultObject> response = await SendPostRequestAsync<WellsFargoResultObject, object>(EnviromentHelper.GetUri("esEcommerce/HelloWellsFargoWithStoredSecret"), new { userId, credentials, environment }, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Posts userId and an address object, wrapped as members userId and address, and returns
        /// the server's bool verdict. Errors are thrown, not reported as false.
        /// </summary>
        public bool VerifyStoredTaxJarSettings(Int32 userId, TaxJarAddress address)
        {
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/VerifyStoredTaxJarSettings"), new { userId, address }, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        /// <summary>
        /// Awaits the same request as VerifyStoredTaxJarSettings, with the same anonymous payload
        /// and the same failure handling.
        /// </summary>
        public async Task<bool> VerifyStoredTaxJarSettingsAsync(Int32 userId, TaxJarAddress address)
        {
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/VerifyStoredTaxJarSettings"), new { userId, address }, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Of the calls here, this is the only one that sends apiTransactionKey, alongside
        /// apiLoginId and environment, and it sends no userId. For example, VerifySettings("a",
        /// "k", "e") posts an object with members apiLoginId "a", apiTransactionKey "k" and
        /// environment "e".
        /// </summary>
        public bool VerifySettings(String apiLoginId, String apiTransactionKey, String environment)
        {
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/VerifySettings"), new { apiLoginId, apiTransactionKey, environment }, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        public async Task<bool> VerifySettingsAsync(String apiLoginId, String apiTransactionKey, String environment)
        {
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/VerifySettings"), new { apiLoginId, apiTransactionKey, environment }, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Posts userId as a bare Int32 rather than wrapping it, so the body is the number alone
        /// with no member name. For example, userId 42 sends just 42. The wrapped calls above would
        /// send it as a member named userId instead.
        /// </summary>
        public bool IsEcommerceOwner(Int32 userId)
        {
            // The second type argument is object, so the int is boxed before it is handed to the
            // generic request.
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/IsEcommerceOwner"), userId, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        public async Task<bool> IsEcommerceOwnerAsync(Int32 userId)
        {
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/IsEcommerceOwner"), userId, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Posts quotaName as a bare string and returns the int array from Data as received,
        /// without copying, sorting or filtering it here.
        /// </summary>
        public int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName)
        {
            ApiResponse<int[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esEcommerce/GetHostingPlanIdsWithEnabledBooleanQuota"), quotaName, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        public async Task<int[]> GetHostingPlanIdsWithEnabledBooleanQuotaAsync(string quotaName)
        {
            ApiResponse<int[]> response = await SendPostRequestAsync<int[], object>(EnviromentHelper.GetUri("esEcommerce/GetHostingPlanIdsWithEnabledBooleanQuota"), quotaName, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }





        /// <summary>
        /// Same shape as HelloWellsFargoWithStoredSecret but without userId: the payload holds only
        /// the members credentials and environment.
        /// </summary>
        public WellsFargoResultObject HelloWellsFargo(WellsFargoCredentials credentials, WellsFargoEnvironment environment)
        {
            ApiResponse<WellsFargoResultObject> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<WellsFargoResultObject, object>(EnviromentHelper.GetUri("esEcommerce/HelloWellsFargo"), new { credentials, environment }, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        public async Task<WellsFargoResultObject> HelloWellsFargoAsync(WellsFargoCredentials credentials, WellsFargoEnvironment environment)
        {
            ApiResponse<WellsFargoResultObject> response = await SendPostRequestAsync<WellsFargoResultObject, object>(EnviromentHelper.GetUri("esEcommerce/HelloWellsFargo"), new { credentials, environment }, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Uses the non-generic SendPostRequestAsync, whose ApiResponse is read only for IsSuccess,
        /// so nothing is returned. Success is signalled solely by the absence of an exception. The
        /// profile and existingId are wrapped as members customerProfile and existingId.
        /// </summary>
        public void CreateCustomerProfile(CustomerProfile customerProfile, String existingId)
        {
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/CreateCustomerProfile"), new { customerProfile, existingId }, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
        }
        public async Task CreateCustomerProfileAsync(CustomerProfile customerProfile, String existingId)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/CreateCustomerProfile"), new { customerProfile, existingId }, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Sends the CustomerProfile itself as the body, not wrapped, so the profile's own members
        /// form the payload. CreateCustomerProfile, by contrast, nests the profile under a member
        /// named customerProfile.
        /// </summary>
        public void UpdateCustomerProfile(CustomerProfile customerProfile)
        {
            // No value is read from the response; the only outcome a caller can observe is whether
            // the next check throws.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/UpdateCustomerProfile"), customerProfile, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
        }
        public async Task UpdateCustomerProfileAsync(CustomerProfile customerProfile)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/UpdateCustomerProfile"), customerProfile, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Posts userid as a bare int, so the parameter's lowercase name never reaches the payload.
        /// As with the other void calls, completion without an exception is the only success
        /// signal.
        /// </summary>
        public void DeleteCustomerProfile(int userid)
        {
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/DeleteCustomerProfile"), userid, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
        }
        public async Task DeleteCustomerProfileAsync(int userid)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/DeleteCustomerProfile"), userid, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Posts userId as a bare value and returns the profile from Data unchanged once IsSuccess
        /// is true.
        /// </summary>
        public CustomerProfile GetCustomerProfile(Int32 userId)
        {
            ApiResponse<CustomerProfile> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CustomerProfile, object>(EnviromentHelper.GetUri("esEcommerce/GetCustomerProfile"), userId, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        public async Task<CustomerProfile> GetCustomerProfileAsync(Int32 userId)
        {
            ApiResponse<CustomerProfile> response = await SendPostRequestAsync<CustomerProfile, object>(EnviromentHelper.GetUri("esEcommerce/GetCustomerProfile"), userId, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Same bare-userId request as GetCustomerProfile, but it reads back an array of profiles
        /// from its own endpoint and returns it as received.
        /// </summary>
        public CustomerProfile[] GetFreeCustomerProfiles(Int32 userId)
        {
            ApiResponse<CustomerProfile[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CustomerProfile[], object>(EnviromentHelper.GetUri("esEcommerce/GetFreeCustomerProfiles"), userId, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        public async Task<CustomerProfile[]> GetFreeCustomerProfilesAsync(Int32 userId)
        {
            ApiResponse<CustomerProfile[]> response = await SendPostRequestAsync<CustomerProfile[], object>(EnviromentHelper.GetUri("esEcommerce/GetFreeCustomerProfiles"), userId, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Same request and return shape as GetFreeCustomerProfiles; only the URI path differs.
        /// </summary>
        public CustomerProfile[] GetCustomerProfilesForImport(Int32 userId)
        {
            ApiResponse<CustomerProfile[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CustomerProfile[], object>(EnviromentHelper.GetUri("esEcommerce/GetCustomerProfilesForImport"), userId, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        public async Task<CustomerProfile[]> GetCustomerProfilesForImportAsync(Int32 userId)
        {
            ApiResponse<CustomerProfile[]> response = await SendPostRequestAsync<CustomerProfile[], object>(EnviromentHelper.GetUri("esEcommerce/GetCustomerProfilesForImport"), userId, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Returns the server's bool for userId. false is an ordinary answer here, while a failed
        /// request throws.
        /// </summary>
        public bool AllowUpdateCustomerProfile(Int32 userId)
        {
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/AllowUpdateCustomerProfile"), userId, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        public async Task<bool> AllowUpdateCustomerProfileAsync(Int32 userId)
        {
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/AllowUpdateCustomerProfile"), userId, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Same bare-userId, bool-returning pattern; only the endpoint path separates it from
        /// AllowUpdateCustomerProfile and IsEcommerceCustomer.
        /// </summary>
        public bool ECommerceEnabled(Int32 userId)
        {
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/ECommerceEnabled"), userId, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        public async Task<bool> ECommerceEnabledAsync(Int32 userId)
        {
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/ECommerceEnabled"), userId, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Returns the server's bool for userId through the same request-check-return sequence as
        /// the calls above.
        /// </summary>
        public bool IsEcommerceCustomer(Int32 userId)
        {
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/IsEcommerceCustomer"), userId, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }
        public async Task<bool> IsEcommerceCustomerAsync(Int32 userId)
        {
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/IsEcommerceCustomer"), userId, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
            else
                return response.Data;
        }

        /// <summary>
        /// Sends the ProductCategory itself as the body, unwrapped, and returns nothing. Completion
        /// without an exception means the post succeeded.
        /// </summary>
        public void CreateEcProductCategory(ProductCategory category)
        {
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/CreateEcProductCategory"), category, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
        }
        public async Task CreateEcProductCategoryAsync(ProductCategory category)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/CreateEcProductCategory"), category, needAuthentication: true);
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Posts the same unwrapped category body as CreateEcProductCategory; only the URI path
        /// differs, so the server's route alone chooses between create and update.
        /// </summary>
        public void UpdateEcProductCategory(ProductCategory category)
        {
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/UpdateEcProductCategory"), category, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
        }
    }
}
