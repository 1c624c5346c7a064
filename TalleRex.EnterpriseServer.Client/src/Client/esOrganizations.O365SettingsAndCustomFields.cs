/*
 * Client-side proxy methods that forward organization-settings and custom-field operations to the
 * server over HTTP POST and return the typed reply. Every method follows one shape: resolve a
 * relative endpoint path with EnviromentHelper.GetUri, post either a single argument or an
 * anonymous object bundling several, check IsSuccess, and then either throw the exception the
 * response carries or return its Data. Most operations come in pairs: the synchronous form runs
 * the same post through AsyncHelpers.RunSync and the Async form awaits it, so both send an
 * identical body to the identical path. The methods share no fields of their own, and each call
 * stands alone.
 */
namespace TalleRex.EnterpriseServer.Client
{
    using TalleRex.EnterpriseServer.Base.CustomFields;
    using TalleRex.EnterpriseServer.Base.HostedSolution;
    using TalleRex.Providers.Base.HostedSolution;
    using System.Threading.Tasks;

    public partial class esOrganizations : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Only an awaitable form of this lookup is declared in this file, so synchronous callers
        /// must wait on the returned task themselves. The userId is posted as the whole request
        /// body, and the reply is deserialized into an array of organizations.
        /// </summary>
        public async Task<Organization[]> GetOrganizationsWithO365SettingsAsync(int userId)
        {
            // The single int is sent as the bare body value, not inside a named property, unlike
            // the multi-argument calls further down that bundle their values into anonymous
            // objects.
            var response = await SendPostRequestAsync<Organization[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationsWithO365Settings"), userId);
            // A failed response is turned into a thrown exception instead of a default Data, so a
            // failure never reaches the caller as a return value.
            if (!response.IsSuccess)
            {
                // The exception supplied by the response is thrown as is, so callers handle errors
                // with try/catch rather than by inspecting a response object.
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Uses the non-generic post overload, so no payload is read back. Success is signalled
        /// only by the absence of an exception.
        /// </summary>
        public void UpdateIntuneScheduleForAllOrgs(int userId)
        {
            // RunSync blocks the calling thread until the post completes, giving synchronous
            // callers the same outcome as the Async twin below.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateIntuneScheduleForAllOrgs"), userId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }
        /// <summary>
        /// Awaitable twin of the method above. Both post userId to the same path, so any change to
        /// the path or body must be made in both to keep them consistent.
        /// </summary>
        public async Task UpdateIntuneScheduleForAllOrgsAsync(int userId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateIntuneScheduleForAllOrgs"), userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Returns the server's yes/no answer for one organization item. A false on success is a
        /// real answer, while any failure throws rather than defaulting to false.
        /// </summary>
        public bool OrgHasOfferWithIntuneResourceGroup(int itemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/OrgHasOfferWithIntuneResourceGroup"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<bool> OrgHasOfferWithIntuneResourceGroupAsync(int itemId)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/OrgHasOfferWithIntuneResourceGroup"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Asks the server to check a stored token for the organization item. The client only
        /// relays the boolean result, and the token itself is never part of the reply.
        /// </summary>
        public bool VerifyOrgGoogleDomainSharedContactsSyncClientRefreshToken(int itemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/VerifyOrgGoogleDomainSharedContactsSyncClientRefreshToken"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<bool> VerifyOrgGoogleDomainSharedContactsSyncClientRefreshTokenAsync(int itemId)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/VerifyOrgGoogleDomainSharedContactsSyncClientRefreshToken"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the item id, scope list, code and redirect address together in a single request
        /// and returns the boolean the server reports.
        /// </summary>
        public bool CompleteGoogleApiAuthorization(int itemId, string[] scopes, string authCode, string redirectUri)
        {
            // The anonymous object takes its property names from the parameter names (itemId,
            // scopes, authCode, redirectUri), so renaming a parameter renames the property sent in
            // the body. A null scopes array is passed along unchanged.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/CompleteGoogleApiAuthorization"), new { itemId, scopes, authCode, redirectUri }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<bool> CompleteGoogleApiAuthorizationAsync(int itemId, string[] scopes, string authCode, string redirectUri)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/CompleteGoogleApiAuthorization"), new { itemId, scopes, authCode, redirectUri });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Fetches the extended general-settings object for one organization item. The object is
        /// returned as deserialized, with no checks on its contents.
        /// </summary>
        public OrganizationGeneralSettings GetOrganizationGeneralSettingsExtended(int itemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationGeneralSettings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationGeneralSettingsExtended"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<OrganizationGeneralSettings> GetOrganizationGeneralSettingsExtendedAsync(int itemId)
        {
            var response = await SendPostRequestAsync<OrganizationGeneralSettings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationGeneralSettingsExtended"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Takes a set of organization item ids in one call and returns one array of entities. The
        /// id array is posted as the entire body, so an empty or null array is forwarded unchanged
        /// for the server to interpret.
        /// </summary>
        public OrgEntities[] GetAllOrgUsers(int[] orgItemIds)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<OrgEntities[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllOrgUsers"), orgItemIds));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<OrgEntities[]> GetAllOrgUsersAsync(int[] orgItemIds)
        {
            var response = await SendPostRequestAsync<OrgEntities[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllOrgUsers"), orgItemIds);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Resolves one organization user id to a display string, which is returned exactly as
        /// received.
        /// </summary>
        public string GetOrgUserDisplayName(int orgUserId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetOrgUserDisplayName"), orgUserId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<string> GetOrgUserDisplayNameAsync(int orgUserId)
        {
            var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetOrgUserDisplayName"), orgUserId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Reads the security settings model for one item. It pairs with
        /// UpdateOrganizationAzureSecuritySettings below, which sends the same model type back.
        /// </summary>
        public OrganizationAzureSecuritySettings GetOrganizationAzureSecuritySettings(int itemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationAzureSecuritySettings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationAzureSecuritySettings"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<OrganizationAzureSecuritySettings> GetOrganizationAzureSecuritySettingsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<OrganizationAzureSecuritySettings, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationAzureSecuritySettings"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Update path for the settings read above. The item id and the settings model travel
        /// together in one anonymous object, and the integer reply is returned without
        /// interpretation, so its meaning is defined by the endpoint.
        /// </summary>
        public int UpdateOrganizationAzureSecuritySettings(int itemId, OrganizationAzureSecuritySettings settings)
        {
            // The property names itemId and settings are taken from the parameter names; keep them
            // in step with the Async twin, which builds the same object.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationAzureSecuritySettings"), new { itemId, settings }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<int> UpdateOrganizationAzureSecuritySettingsAsync(int itemId, OrganizationAzureSecuritySettings settings)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationAzureSecuritySettings"), new { itemId, settings });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Posts only the item id and returns the server's integer result. No settings are sent, so
        /// the values applied by the reset come entirely from the server side.
        /// </summary>
        public int ResetOrganizationConnectWiseSettingsToServiceLevel(int itemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/ResetOrganizationConnectWiseSettingsToServiceLevel"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<int> ResetOrganizationConnectWiseSettingsToServiceLevelAsync(int itemId)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/ResetOrganizationConnectWiseSettingsToServiceLevel"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Read half of a get/update pair for one item's security settings model. The same model
        /// type is passed to UpdateOrganizationMicrosoft365SecuritySettings below.
        /// </summary>
        public EsOrganizationMicrosoft365SecuritySettingsModel GetOrganizationMicrosoft365SecuritySettings(int itemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<EsOrganizationMicrosoft365SecuritySettingsModel, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationMicrosoft365SecuritySettings"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<EsOrganizationMicrosoft365SecuritySettingsModel> GetOrganizationMicrosoft365SecuritySettingsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<EsOrganizationMicrosoft365SecuritySettingsModel, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationMicrosoft365SecuritySettings"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the item id and the full settings model together, like the other update calls in
        /// this file, and returns the integer reply unchanged.
        /// </summary>
        public int UpdateOrganizationMicrosoft365SecuritySettings(int itemId, EsOrganizationMicrosoft365SecuritySettingsModel settings)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationMicrosoft365SecuritySettings"), new { itemId, settings }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<int> UpdateOrganizationMicrosoft365SecuritySettingsAsync(int itemId, EsOrganizationMicrosoft365SecuritySettingsModel settings)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/UpdateOrganizationMicrosoft365SecuritySettings"), new { itemId, settings });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// signatureId is nullable and is placed in the body as is, so a null value is transmitted
        /// rather than rejected here. No data is read back, only success or a thrown exception.
        /// </summary>
        public void SetExchangeAccountEmailSignature(int accountId, int? signatureId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetExchangeAccountEmailSignature"), new { accountId, signatureId }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }
        public async Task SetExchangeAccountEmailSignatureAsync(int accountId, int? signatureId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetExchangeAccountEmailSignature"), new { accountId, signatureId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// itemId is nullable and, as the only argument, is posted directly as the body. A null id
        /// is forwarded without any client-side substitution.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.CustomFields.CustomField[] GetCustomFields(int? itemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.CustomFields.CustomField[], object>(EnviromentHelper.GetUri("esOrganizations/GetCustomFields"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<TalleRex.EnterpriseServer.Base.CustomFields.CustomField[]> GetCustomFieldsAsync(int? itemId)
        {
            var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.CustomFields.CustomField[], object>(EnviromentHelper.GetUri("esOrganizations/GetCustomFields"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The add, update and delete calls below each pair a nullable orgItemId with their payload
        /// in one anonymous object. The body therefore carries orgItemId plus either customFields
        /// or ids as named properties.
        /// </summary>
        public int AddCustomFields(int? orgItemId, TalleRex.EnterpriseServer.Base.CustomFields.CustomField[] customFields)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/AddCustomFields"), new { orgItemId, customFields }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<int> AddCustomFieldsAsync(int? orgItemId, TalleRex.EnterpriseServer.Base.CustomFields.CustomField[] customFields)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/AddCustomFields"), new { orgItemId, customFields });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same body shape as AddCustomFields, differing only in the endpoint path. The array is
        /// forwarded as given, and the integer reply is returned without checks.
        /// </summary>
        public int UpdateCustomFields(int? orgItemId, TalleRex.EnterpriseServer.Base.CustomFields.CustomField[] customFields)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/UpdateCustomFields"), new { orgItemId, customFields }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        public async Task<int> UpdateCustomFieldsAsync(int? orgItemId, TalleRex.EnterpriseServer.Base.CustomFields.CustomField[] customFields)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/UpdateCustomFields"), new { orgItemId, customFields });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Deletes by id: the ids array is sent together with orgItemId, and the integer the server
        /// reports is handed back unchanged.
        /// </summary>
        public int DeleteCustomFields(int? orgItemId, int[] ids)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/DeleteCustomFields"), new { orgItemId, ids }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable twin of DeleteCustomFields, posting the identical body to the identical path.
        /// Callers choose between the two only by whether they can await.
        /// </summary>
        public async Task<int> DeleteCustomFieldsAsync(int? orgItemId, int[] ids)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/DeleteCustomFields"), new { orgItemId, ids });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
    }
}
