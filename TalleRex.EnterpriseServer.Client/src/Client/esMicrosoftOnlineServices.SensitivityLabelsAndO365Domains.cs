using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Type esMicrosoftOnlineServices.
    /// </summary>
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        #region Methods
        #region Async API Client methods

        /// <summary>
        /// Gets all Windows Autopilot deployment profiles from the organization's
        /// Intune tenant. The api returns
        /// an array of IntuneWindowsAutopilotProfile objects.
        /// </summary>
        /// <param name="orgItemId">The organization's service item ID identifier</param>
        /// <param name="includeAssignments">
        /// True to include profile group assignments in the results
        /// </param>
        /// <returns>
        /// An array of IntuneWindowsAutopilotProfile objects
        /// </returns>
        public async Task<IntuneWindowsAutopilotProfile[]> GetWindowsAutopilotProfilesAsync(int orgItemId, bool includeAssignments)
        {
            // Property names in the anonymous object become the field names the server binds to.
            // Renaming orgItemId or includeAssignments here without the matching server change
            // would leave those values unbound on the server side.
            var response = await SendPostRequestAsync<IntuneWindowsAutopilotProfile[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetWindowsAutopilotProfiles"),
                new
                {
                    orgItemId = orgItemId,
                    includeAssignments = includeAssignments
                });

            // Every call in this class follows the same pattern: a response that is not successful
            // is turned into an exception. Data is read only after that check, so callers never
            // see the Data of a failed response.
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Retrieves the list of sensitivity labels defined at the tenant/organization level.
        /// </summary>
        /// <param name="itemId">Organization item identifier</param>
        /// <returns>Array of tenant sensitivity label details</returns>
        public TenantSensitivityLabel[] GetTenantSensitivityLabels(int itemId)
        {
            // The item id is posted as the bare request body, not wrapped in an object with an
            // itemId property as DeployDefaultSensitivityLabels and the other multi-argument calls
            // do. The server action must therefore bind its parameter from the whole body.
            // Wrapping it here without changing the server would break binding. The async overload
            // sends the same shape, and the two must stay in step.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TenantSensitivityLabel[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSensitivityLabels"),
                itemId));

            // The check applies to the blocking overload in the same way as to the async one.
            // RunSync returns the completed response, so IsSuccess is read after the call has
            // finished.
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Retrieves the list of sensitivity labels defined at the tenant/organization level.
        /// </summary>
        /// <param name="itemId">Organization item identifier</param>
        /// <returns>Array of tenant sensitivity label details</returns>
        public async Task<TenantSensitivityLabel[]> GetTenantSensitivityLabelsAsync(int itemId)
        {
            // This uses the same route and bare-integer body as the blocking overload above.
            var response = await SendPostRequestAsync<TenantSensitivityLabel[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetTenantSensitivityLabels"),
                itemId);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Deploys the specified default taxonomy sensitivity labels to the organization's tenant.
        /// </summary>
        /// <param name="itemId">Organization item identifier</param>
        /// <param name="labels">Array of label definitions to deploy</param>
        /// <param name="policyName">
        /// Name for the published label policy.
        /// </param>
        /// <returns>Deployment result describing created, updated, and unchanged labels</returns>
        public SensitivityLabelDeploymentResult DeployDefaultSensitivityLabels(
            int itemId,
            SensitivityLabelDefinition[] labels,
            string policyName)
        {
            // RunSync blocks the calling thread until the post completes. The blocking overloads
            // exist for callers that cannot await. Code that can await should use the Async form
            // to avoid holding a thread for the whole round trip.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SensitivityLabelDeploymentResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeployDefaultSensitivityLabels"),
                new { itemId = itemId, labels = labels, policyName = policyName }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Deploys the specified default taxonomy sensitivity labels to the organization's tenant.
        /// </summary>
        /// <param name="itemId">Organization item identifier</param>
        /// <param name="labels">Array of label definitions to deploy</param>
        /// <param name="policyName">
        /// Name for the published label policy.
        /// </param>
        /// <returns>Deployment result describing created, updated, and unchanged labels</returns>
        public async Task<SensitivityLabelDeploymentResult> DeployDefaultSensitivityLabelsAsync(
            int itemId,
            SensitivityLabelDefinition[] labels,
            string policyName)
        {
            // The route and the body shape must match the blocking overload exactly. Both forms
            // call the same server action, and the only difference is whether the caller waits on
            // a thread.
            var response = await SendPostRequestAsync<SensitivityLabelDeploymentResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeployDefaultSensitivityLabels"),
                new { itemId = itemId, labels = labels, policyName = policyName });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Checks whether all expected default taxonomy sensitivity labels are present
        /// in the organization's tenant.
        /// </summary>
        /// <param name="itemId">Organization item identifier</param>
        /// <param name="expectedLabelNames">
        /// The label names that should exist.
        /// </param>
        /// <returns>Compliance status with missing labels and per-label details</returns>
        public SensitivityLabelComplianceStatus CheckSensitivityLabelCompliance(int itemId, string[] expectedLabelNames)
        {
            // The expected names go over as an array inside the body. The answer reflects whatever
            // list the caller passes, so an empty array asks about no labels at all.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SensitivityLabelComplianceStatus, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckSensitivityLabelCompliance"),
                new { itemId = itemId, expectedLabelNames = expectedLabelNames }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Checks whether all expected default taxonomy sensitivity labels are present
        /// in the organization's tenant.
        /// </summary>
        /// <param name="itemId">Organization item identifier</param>
        /// <param name="expectedLabelNames">
        /// The label names that should exist.
        /// </param>
        /// <returns>Compliance status with missing labels and per-label details</returns>
        public async Task<SensitivityLabelComplianceStatus> CheckSensitivityLabelComplianceAsync(int itemId, string[] expectedLabelNames)
        {
            // This matches the blocking overload: the same route and the same two named
            // properties.
            var response = await SendPostRequestAsync<SensitivityLabelComplianceStatus, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/CheckSensitivityLabelCompliance"),
                new { itemId = itemId, expectedLabelNames = expectedLabelNames });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Determines if a tenant Directory Id has an associated O365 customer Id
        /// within the parent Reseller's service item id.
        /// </summary>
        /// <param name="itemId">Reseller item identifier</param>
        /// <param name="tenantId">TenantID of the organization (customer)</param>
        /// <returns>Boolean object</returns>
        public BoolResult O365CustomerExist(int itemId, Guid tenantId)
        {
            // The tenant id is a Guid inside an anonymous object, so it is serialized by the
            // proxy's serializer rather than formatted by the caller. The reseller item id scopes
            // the lookup.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BoolResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/O365CustomerExist"),
                new { itemId = itemId, tenantId = tenantId }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Determines if a tenant Directory Id has an associated O365 customer Id
        /// within the parent Reseller's service item id.
        /// </summary>
        /// <param name="itemId">Reseller item identifier</param>
        /// <param name="tenantId">TenantID of the organization (customer)</param>
        /// <returns>Boolean object</returns>
        public async Task<BoolResult> O365CustomerExistAsync(int itemId, Guid tenantId)
        {
            // This matches O365CustomerExist: the Guid is sent inside the object, not as the bare
            // body.
            var response = await SendPostRequestAsync<BoolResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/O365CustomerExist"),
                new { itemId = itemId, tenantId = tenantId });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Creates a microsoft tenant within the parent Reseller's service item id.
        /// </summary>
        /// <param name="itemId">Reseller item identifier</param>
        /// <param name="customerProfile">Customer profile</param>
        /// <returns>Result of O365 customer creation</returns>
        public O365CustomerCreateResult O365CreateCustomer(int itemId, O365CreateCustomer customerProfile)
        {
            // The customer profile object is serialized as is into the body under the name
            // customerProfile. Fields added to O365CreateCustomer travel only if the serializer
            // includes them.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365CustomerCreateResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/O365CreateCustomer"),
                new { itemId = itemId, customerProfile = customerProfile }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Creates a microsoft tenant within the parent Reseller's service item id.
        /// </summary>
        /// <param name="itemId">Reseller item identifier</param>
        /// <param name="customerProfile">Customer profile</param>
        /// <returns>Result of O365 customer creation</returns>
        public async Task<O365CustomerCreateResult> O365CreateCustomerAsync(int itemId, O365CreateCustomer customerProfile)
        {
            // This uses the same route and body names as the blocking O365CreateCustomer.
            var response = await SendPostRequestAsync<O365CustomerCreateResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/O365CreateCustomer"),
                new { itemId = itemId, customerProfile = customerProfile });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Customer post processing.
        /// </summary>
        /// <param name="emailForSendCustomerAgreement">Email for sending customer agreement</param>
        /// <param name="orgItemId">Organization item ID identifier</param>
        /// <param name="portalAddress">BRILALIN portal address</param>
        /// <param name="userId">User identifier</param>
        public void CreateCustomerPostProcessing(string emailForSendCustomerAgreement, int orgItemId, string portalAddress, int userId)
        {
            // This overload of SendPostRequestAsync takes no result type, so the server returns no
            // data. Only IsSuccess is inspected afterwards.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateCustomerPostProcessing"),
                new
                {
                    emailForSendCustomerAgreement = emailForSendCustomerAgreement,
                    orgItemId = orgItemId,
                    portalAddress = portalAddress,
                    userId = userId
                }));

            // Without this check, a failed post-processing step would pass unnoticed, because
            // there is no return value to inspect.
            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Customer post processing.
        /// </summary>
        /// <param name="emailForSendCustomerAgreement">Email for sending customer agreement</param>
        /// <param name="orgItemId">Organization item ID identifier</param>
        /// <param name="portalAddress">BRILALIN portal address</param>
        /// <param name="userId">User identifier</param>
        public async Task CreateCustomerPostProcessingAsync(string emailForSendCustomerAgreement, int orgItemId, string portalAddress, int userId)
        {
            // The four property names must match the server parameters one for one. Their order in
            // the object does not matter for binding by name.
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateCustomerPostProcessing"),
                new
                {
                    emailForSendCustomerAgreement = emailForSendCustomerAgreement,
                    orgItemId = orgItemId,
                    portalAddress = portalAddress,
                    userId = userId
                });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Sends a partner invitation letter.
        /// </summary>
        /// <param name="itemId">Organization item ID identifier</param>
        public void SendPartnerInvitationLetter(int itemId)
        {
            // Like GetTenantSensitivityLabels, this posts the plain integer as the body. This
            // method returns nothing, so a failed response is the only signal the caller gets. The
            // IsSuccess check below is what turns that failure into an exception.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/SendPartnerInvitationLetter"),
                itemId));

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Sends a partner invitation letter.
        /// </summary>
        /// <param name="itemId">Organization item ID identifier</param>
        public async Task SendPartnerInvitationLetterAsync(int itemId)
        {
            // The body is the bare integer, matching the blocking SendPartnerInvitationLetter.
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/SendPartnerInvitationLetter"),
                itemId);

            if (!response.IsSuccess)
                throw response.GetException();
        }

        /// <summary>
        /// Updates a Office 365 customer profile.
        /// </summary>
        /// <param name="itemId">Reseller's service item identifier</param>
        /// <param name="tenantId">Client's tenant identifier</param>
        /// <param name="profile">Updated Office 365 customer profile</param>
        /// <returns>Result of profile update</returns>
        public ResultObject O365UpdateProfile(int itemId, Guid tenantId, O365Profile profile)
        {
            // The result is a ResultObject, so a call can reach the server successfully and still
            // report failure inside the returned object. Callers need to check both the exception
            // path and the contents of the result.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/O365UpdateProfile"),
                new { itemId = itemId, tenantId = tenantId, profile = profile }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Updates a Office 365 customer profile.
        /// </summary>
        /// <param name="itemId">Reseller's service item identifier</param>
        /// <param name="tenantId">Client's tenant identifier</param>
        /// <param name="profile">Updated Office 365 customer profile</param>
        /// <returns>Result of profile update</returns>
        public async Task<ResultObject> O365UpdateProfileAsync(int itemId, Guid tenantId, O365Profile profile)
        {
            // This uses the same route and three named properties as the blocking overload.
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/O365UpdateProfile"),
                new { itemId = itemId, tenantId = tenantId, profile = profile });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets a client profile by client's tenantId.
        /// </summary>
        /// <param name="itemId">Reseller's service item identifier</param>
        /// <param name="tenantId">Client's tenant identifier</param>
        /// <returns>Profile result</returns>
        public ProfileResult O365GetProfileByTenantId(int itemId, Guid tenantId)
        {
            // The reseller item id and the tenant Guid go together in one object. The server needs
            // both to find the profile.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ProfileResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/O365GetProfileByTenantId"),
                new { itemId = itemId, tenantId = tenantId }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets a client profile by client's tenantId.
        /// </summary>
        /// <param name="itemId">Reseller's service item identifier</param>
        /// <param name="tenantId">Client's tenant identifier</param>
        /// <returns>Profile result</returns>
        public async Task<ProfileResult> O365GetProfileByTenantIdAsync(int itemId, Guid tenantId)
        {
            // This matches the blocking overload's route and body.
            var response = await SendPostRequestAsync<ProfileResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/O365GetProfileByTenantId"),
                new { itemId = itemId, tenantId = tenantId });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Adds verified O365 domain.
        /// </summary>
        /// <param name="itemId">Organization item ID identifier</param>
        /// <param name="domainId">Domain Id</param>
        /// <returns>O365 domain info result</returns>
        public O365DomainInfoResult AddO365Domain(int itemId, int domainId)
        {
            // As with O365UpdateProfile, a successful transport only means the server answered.
            // The domain outcome is carried in the returned result object.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365DomainInfoResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddO365Domain"),
                new { itemId = itemId, domainId = domainId }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Adds verified O365 domain.
        /// </summary>
        /// <param name="itemId">Organization item ID identifier</param>
        /// <param name="domainId">Domain Id</param>
        /// <returns>O365 domain info result</returns>
        public async Task<O365DomainInfoResult> AddO365DomainAsync(int itemId, int domainId)
        {
            // This matches the blocking AddO365Domain.
            var response = await SendPostRequestAsync<O365DomainInfoResult, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddO365Domain"),
                new { itemId = itemId, domainId = domainId });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Changes domain type.
        /// </summary>
        /// <param name="itemId">Organization item ID identifier</param>
        /// <param name="domainId">Domain Id</param>
        /// <param name="type">Domain type</param>
        /// <returns>Operation result</returns>
        public ResultObject ChangeO365DomainType(int itemId, int domainId, MosDomainTypes type)
        {
            // The domain type enum is serialized into the body. Its wire form depends on the proxy
            // serializer settings, so the enum must agree with the server's definition.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/ChangeO365DomainType"),
                new { itemId = itemId, domainId = domainId, type = type }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Changes domain type.
        /// </summary>
        /// <param name="itemId">Organization item ID identifier</param>
        /// <param name="domainId">Domain Id</param>
        /// <param name="type">Domain type</param>
        /// <returns>Operation result</returns>
        public async Task<ResultObject> ChangeO365DomainTypeAsync(int itemId, int domainId, MosDomainTypes type)
        {
            // This matches the blocking ChangeO365DomainType, including the serialized enum.
            var response = await SendPostRequestAsync<ResultObject, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/ChangeO365DomainType"),
                new { itemId = itemId, domainId = domainId, type = type });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets O365 domain.
        /// </summary>
        /// <param name="itemId">Organization item ID identifier</param>
        /// <param name="domainId">Domain Id</param>
        /// <returns>Office 365 domain information</returns>
        public O365DomainInfo GetO365Domain(int itemId, int domainId)
        {
            // Both ids are named properties in the body, unlike GetO365DefaultDomain, which sends
            // only the item id as the bare body.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365DomainInfo, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365Domain"),
                new { itemId = itemId, domainId = domainId }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets O365 domain.
        /// </summary>
        /// <param name="itemId">Organization item ID identifier</param>
        /// <param name="domainId">Domain Id</param>
        /// <returns>Office 365 domain information</returns>
        public async Task<O365DomainInfo> GetO365DomainAsync(int itemId, int domainId)
        {
            // This matches the blocking GetO365Domain.
            var response = await SendPostRequestAsync<O365DomainInfo, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365Domain"),
                new { itemId = itemId, domainId = domainId });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets all O365 domains.
        /// </summary>
        /// <param name="tenantId">Tenant identifier</param>
        /// <returns>Office 365 domain information</returns>
        public O365DomainInfo[] GetO365AllTenantDomainsByTenantId(string tenantId)
        {
            // The tenant id here is a string sent as the whole body. O365CustomerExist and
            // O365GetProfileByTenantId instead take a Guid inside an object. The two forms reach
            // the server in different shapes, so a caller holding a Guid must format it before
            // calling. Changing the type here changes what is serialized.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365DomainInfo[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365AllTenantDomainsByTenantId"),
                tenantId));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets all O365 domains.
        /// </summary>
        /// <param name="tenantId">Tenant identifier</param>
        /// <returns>Office 365 domain information</returns>
        public async Task<O365DomainInfo[]> GetO365AllTenantDomainsByTenantIdAsync(string tenantId)
        {
            // The string is sent as the bare body, the same as in the blocking overload.
            var response = await SendPostRequestAsync<O365DomainInfo[], object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365AllTenantDomainsByTenantId"),
                tenantId);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets O365 domain.
        /// </summary>
        /// <param name="itemId">Organization item ID identifier</param>
        /// <returns>Office 365 domain information</returns>
        public O365DomainInfo GetO365DefaultDomain(int itemId)
        {
            // The item id is the whole body, as in GetTenantSensitivityLabels. GetO365Domain sends
            // itemId and domainId as named properties, so these two routes expect different body
            // shapes.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<O365DomainInfo, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365DefaultDomain"),
                itemId));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Gets O365 domain.
        /// </summary>
        /// <param name="itemId">Organization item ID identifier</param>
        /// <returns>Office 365 domain information</returns>
        public async Task<O365DomainInfo> GetO365DefaultDomainAsync(int itemId)
        {
            // The integer is sent as the bare body, the same as in the blocking overload.
            var response = await SendPostRequestAsync<O365DomainInfo, object>(
                EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365DefaultDomain"),
                itemId);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        #endregion
        #endregion
    }
}
