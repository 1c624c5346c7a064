/*
 * Forwards each call to an enterprise-server route under "esMicrosoftOnlineServices/" by posting
 * its arguments with SendPostRequestAsync to a URI built by EnviromentHelper.GetUri. Most
 * operations come as a pair: a synchronous method that runs the request through
 * AsyncHelpers.RunSync, and an Async method that awaits the same request directly. Both methods of
 * a pair must use the same route string and payload shape. Every method checks IsSuccess on the
 * returned envelope and throws the exception from GetException when it is false; otherwise the
 * value-returning methods hand back Data. No state is shared between calls beyond what the
 * ServiceProxy base and its EnviromentHelper hold.
 */
using global::TalleRex.Base.BaseProxy.Base;
using global::TalleRex.EnterpriseServer.Base.Servers;
using global::TalleRex.Providers.Base.HostedSolution;
using global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;
using global::TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using global::TalleRex.Providers.Base.ResultObjects;
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        #region Methods
        /// <summary>
        /// Posts itemId, offerId and subscriptionId as one object to the
        /// EnableAutoRenewSoftwareSubscription route and returns the ResultObject the server sends
        /// back. Only the outer envelope is checked here, so the returned ResultObject is passed on
        /// unexamined and the caller must read its outcome itself.
        /// </summary>
        public ResultObject EnableAutoRenewSoftwareSubscription(int itemId, string offerId, Guid subscriptionId)
        {
            // The anonymous object takes its property names from the parameter names, so renaming
            // itemId, offerId or subscriptionId changes the member names in the posted payload.
            // RunSync makes the caller wait for the awaited request before the result is
            // inspected.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<Providers.Base.ResultObjects.ResultObject, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/EnableAutoRenewSoftwareSubscription"), new { itemId, offerId, subscriptionId }, true));

            // A failed envelope becomes a thrown exception, so a failure never reaches the caller
            // as a return value, and Data is read only after success is known.
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Awaiting form of EnableAutoRenewSoftwareSubscription, with the same route and payload;
        /// it throws in the same way when the envelope reports failure.
        /// </summary>
        public async Task<ResultObject> EnableAutoRenewSoftwareSubscriptionAsync(int itemId, string offerId, Guid subscriptionId)
        {
            var result = await this.SendPostRequestAsync<Providers.Base.ResultObjects.ResultObject, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/EnableAutoRenewSoftwareSubscription"), new { itemId, offerId, subscriptionId }, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Asks whether the Msol service is configured, posting an empty anonymous object because
        /// the route takes no arguments. A false return is a successful answer of false, while a
        /// failed call throws instead of reading as false.
        /// </summary>
        public bool IsMsolServiceConfigured()
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsMsolServiceConfigured"), new { }, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Awaiting form of IsMsolServiceConfigured; the route, the empty body and the
        /// throw-on-failure rule match the synchronous method.
        /// </summary>
        public async Task<bool> IsMsolServiceConfiguredAsync()
        {
            var result = await this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsMsolServiceConfigured"), new { }, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Posts an empty body to VerifyRefreshToken and returns the server's boolean. Because
        /// failures throw, callers can tell a false answer from a request that did not succeed.
        /// </summary>
        public bool VerifyRefreshToken()
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/VerifyRefreshToken"), new { }, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<bool> VerifyRefreshTokenAsync()
        {
            var result = await this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/VerifyRefreshToken"), new { }, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Sends userId, authorizationCode and redirectUri together in one anonymous object to
        /// CompletePartnerCenterAuthorization and returns the boolean outcome. The property names
        /// in the posted object come from these parameter names.
        /// </summary>
        public bool CompletePartnerCenterAuthorization(int userId, string authorizationCode, string redirectUri)
        {
            // All three values travel in a single body, so the sync and async versions must build
            // the object with the same members for the route to receive the same shape.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/CompletePartnerCenterAuthorization"), new { userId, authorizationCode, redirectUri }, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<bool> CompletePartnerCenterAuthorizationAsync(int userId, string authorizationCode, string redirectUri)
        {
            var result = await this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/CompletePartnerCenterAuthorization"), new { userId, authorizationCode, redirectUri }, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Unlike the methods that take several arguments, packageId is posted as a bare int rather
        /// than wrapped in an object, so the route receives the number itself as the body. The
        /// returned PartnerBillingProfile is whatever Data holds.
        /// </summary>
        public PartnerBillingProfile GetPartnerBillingProfile(int packageId)
        {
            // Wrapping packageId in an object here would change the body from a plain number to an
            // object with a member, so both overloads keep it bare.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<PartnerBillingProfile, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPartnerBillingProfile"), packageId, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<PartnerBillingProfile> GetPartnerBillingProfileAsync(int packageId)
        {
            var result = await this.SendPostRequestAsync<PartnerBillingProfile, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetPartnerBillingProfile"), packageId, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Returns the raw bytes from GetDemoPdfDocument exactly as Data delivers them. Nothing
        /// here inspects or checks the content, and the request body is an empty object.
        /// </summary>
        public byte[] GetDemoPdfDocument()
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<byte[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDemoPdfDocument"), new { }, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<byte[]> GetDemoPdfDocumentAsync()
        {
            var result = await this.SendPostRequestAsync<byte[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDemoPdfDocument"), new { }, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }


        /// <summary>
        /// Posts userId as a bare value and returns the ServiceInfo array as delivered. No empty
        /// array is substituted, so whatever Data holds reaches the caller unchanged.
        /// </summary>
        public ServiceInfo[] GetAllMsolServices(int userId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<ServiceInfo[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllMsolServices"), userId, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<ServiceInfo[]> GetAllMsolServicesAsync(int userId)
        {
            var result = await this.SendPostRequestAsync<ServiceInfo[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllMsolServices"), userId, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Wraps itemId and workspaceId in one object for GetDiagnosticSettings and returns the
        /// DiagnosticSettingsModel array from Data.
        /// </summary>
        public DiagnosticSettingsModel[] GetDiagnosticSettings(int itemId, string workspaceId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<DiagnosticSettingsModel[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDiagnosticSettings"), new { itemId, workspaceId }, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<DiagnosticSettingsModel[]> GetDiagnosticSettingsAsync(int itemId, string workspaceId)
        {
            var result = await this.SendPostRequestAsync<DiagnosticSettingsModel[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetDiagnosticSettings"), new { itemId, workspaceId }, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Posts the data model itself as the body, without wrapping it, and returns the int the
        /// server puts in Data. UpdateDiagnosticSetting takes the same model type and differs from
        /// this method only in its route.
        /// </summary>
        public int CreateDiagnosticSetting(CreateOrUpdateOfDiagnosticSettingsDataModel data)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<int, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateDiagnosticSetting"), data, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<int> CreateDiagnosticSettingAsync(CreateOrUpdateOfDiagnosticSettingsDataModel data)
        {
            var result = await this.SendPostRequestAsync<int, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateDiagnosticSetting"), data, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Apart from the route string, this method is identical to CreateDiagnosticSetting, so
        /// that string alone decides which server operation receives the model.
        /// </summary>
        public int UpdateDiagnosticSetting(CreateOrUpdateOfDiagnosticSettingsDataModel data)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<int, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateDiagnosticSetting"), data, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<int> UpdateDiagnosticSettingAsync(CreateOrUpdateOfDiagnosticSettingsDataModel data)
        {
            var result = await this.SendPostRequestAsync<int, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateDiagnosticSetting"), data, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Posts itemId as a bare value and returns whether security defaults are reported as
        /// enabled. A failed request throws rather than returning false.
        /// </summary>
        public bool SecurityDefaultsEnabled(int itemId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SecurityDefaultsEnabled"), itemId, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<bool> SecurityDefaultsEnabledAsync(int itemId)
        {
            var result = await this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SecurityDefaultsEnabled"), itemId, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Uses the non-generic SendPostRequestAsync overload because the route returns no value.
        /// Only the envelope's success is checked, and on success the method simply returns.
        /// </summary>
        public void UpdateSecurityDefaultsEnabled(int itemId, bool isEnabled)
        {
            // itemId and isEnabled go in one anonymous object, so their parameter names become the
            // member names the route reads.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateSecurityDefaultsEnabled"), new { itemId, isEnabled }, true));

            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Awaiting form of UpdateSecurityDefaultsEnabled; it completes without a value on success
        /// and throws when the envelope reports failure.
        /// </summary>
        public async Task UpdateSecurityDefaultsEnabledAsync(int itemId, bool isEnabled)
        {
            var result = await this.SendPostRequestAsync(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateSecurityDefaultsEnabled"), new { itemId, isEnabled }, true);

            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Posts itemId and accountId together to GetInfoForTestPurpose and returns the
        /// OrganizationUser from Data.
        /// </summary>
        public OrganizationUser GetInfoForTestPurpose(int itemId, int accountId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<OrganizationUser, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetInfoForTestPurpose"), new { itemId, accountId }, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<OrganizationUser> GetInfoForTestPurposeAsync(int itemId, int accountId)
        {
            var result = await this.SendPostRequestAsync<OrganizationUser, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetInfoForTestPurpose"), new { itemId, accountId }, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Posts itemId as a bare value and returns the AzureResource array for the tenant's
        /// storage-account resources as Data delivers it.
        /// </summary>
        public AzureResource[] GetTenantAzureStorageAccountResources(int itemId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<AzureResource[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAzureStorageAccountResources"), itemId, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<AzureResource[]> GetTenantAzureStorageAccountResourcesAsync(int itemId)
        {
            var result = await this.SendPostRequestAsync<AzureResource[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantAzureStorageAccountResources"), itemId, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Posts itemId as a bare value and returns the AzureStorageAccountsItem array. Its sync
        /// and async forms share one route and the same bare-int body.
        /// </summary>
        public AzureStorageAccountsItem[] GetTenantStorageAccounts(int itemId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<AzureStorageAccountsItem[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantStorageAccounts"), itemId, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<AzureStorageAccountsItem[]> GetTenantStorageAccountsAsync(int itemId)
        {
            var result = await this.SendPostRequestAsync<AzureStorageAccountsItem[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantStorageAccounts"), itemId, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Sends itemId, resourceGroupName and accountName in one object; together they pick the
        /// storage account whose containers come back as an AzureStorageContainerItem array.
        /// </summary>
        public AzureStorageContainerItem[] GetTenantStorageContainers(int itemId, string resourceGroupName, string accountName)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<AzureStorageContainerItem[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantStorageContainers"), new { itemId, resourceGroupName, accountName }, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<AzureStorageContainerItem[]> GetTenantStorageContainersAsync(int itemId, string resourceGroupName, string accountName)
        {
            var result = await this.SendPostRequestAsync<AzureStorageContainerItem[], object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantStorageContainers"), new { itemId, resourceGroupName, accountName }, true); ;

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Uses the same three-member payload as GetTenantStorageContainers but a different route,
        /// and returns a single AzureStorageDataProtection object from Data instead of an array.
        /// </summary>
        public AzureStorageDataProtection GetTenantStorageDataProtection(int itemId, string resourceGroupName, string accountName)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<AzureStorageDataProtection, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantStorageDataProtection"), new { itemId, resourceGroupName, accountName }, true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }
        #endregion
    }
}
