/*
 * Exposes HTTP POST endpoints for Azure plan subscriptions and role assignments, Azure AD policies
 * and device enrollment, Microsoft cloud agreement acceptance, and Office 365 offer settings. Each
 * endpoint carries one or more PeerRolesSecurity.Access attributes naming a permission and an
 * access level, then hands its arguments to one injected service and returns that service's
 * result. The constructor stores every injected service in a field, so the endpoints keep no state
 * of their own between calls. Most endpoints pass their arguments straight through; a few add a
 * fixed flag or convert the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Connectors.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Options;
using TalleRex.EnterpriseServer.Models;
using PeerPerm = TalleRex.Base.Access.PeerPerm;
using PeerPermContext = TalleRex.Base.Access.PeerPermContext;
using RoleAccessType = TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType;

namespace TalleRex.EnterpriseServer.Controllers
{
	public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        /// <summary>
        /// The dependency injection container supplies every argument. Of the AppSettings options,
        /// only the connection string is read, and it is read once here; the remaining services are
        /// kept as given.
        /// </summary>
        public esMicrosoftOnlineServicesController(IOptions<AppSettings> options,
			IMicrosoftOnlineServicesController microsoftOnlineServicesController,
			IAzureSubscriptionsController azureSubscriptionsController,
			IOffice365LicensesController office365LicensesController,
			IAzureAlertsController azureAlertsController,
			IAzureChartsController azureChartsController,
            IGuestUsersController guestUsersController,
            IMicrosoftCloudAgreementController microsoftCloudAgreementController,
            IOffice365SyncController office365SyncController,
            ITeamsController teamsController,
            IAzureInformationProtectionController azureInformationProtectionController,
            IMicrosoftProductsController microsoftProductsController,
            IEntraAuthenticationController entraAuthenticationController,
            IAzurePlanSubscriptionsController azurePlanSubscriptionsController,
            IAzureApplicationsController azureApplicationsController,
            IAzureAppConsentApprovalController azureAppConsentApprovalController,
            IVerifiedIdService verifiedIdService,
            SecurityContext securityContext,
            IOffice365DomainsController office365DomainsController
			)
        {
            _office365DomainsController = office365DomainsController;
            _securityContext = securityContext;
            _azureApplicationsController = azureApplicationsController;
            _azureAppConsentApprovalController = azureAppConsentApprovalController;
            _verifiedIdService = verifiedIdService;
            _teamsController = teamsController;
            _azureInformationProtectionController = azureInformationProtectionController;
            _microsoftProductsController = microsoftProductsController;
            _entraAuthenticationController = entraAuthenticationController;
            _azurePlanSubscriptionsController = azurePlanSubscriptionsController;
            _office365SyncController = office365SyncController;
            _guestUsersController = guestUsersController;
            // Copies the connection string out of the options at construction, so later endpoints
            // use this stored value rather than reading options again.
            _connectionString = options.Value.ConnectionString;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _office365LicensesController = office365LicensesController;
            _azureChartsController = azureChartsController;
            _microsoftCloudAgreementController = microsoftCloudAgreementController;
            _azureAlertsController = azureAlertsController;
		}

		#region Azure Plan

		/// <summary>
		/// Requires Modify-level access to role assignments. When subscriptionId is omitted it
		/// arrives as null and is forwarded as null, leaving the choice of subscription to the
		/// subscriptions service.
		/// </summary>
		[HttpPost, PeerRolesSecurity.Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Modify)]
        public void DeleteAzureRoleFromUser([OrgItemId] int itemId, string userPrincipalName, string objectId, string roleName, string subscriptionId = default)
        {
            _azureSubscriptionsController.DeleteAzureRoleFromUser(itemId, userPrincipalName, objectId, roleName, subscriptionId);
        }

        /// <summary>
        /// Read-level access is enough here, and the endpoint carries the AiExposed attribute. The
        /// optional subscriptionId is forwarded unchanged, null when absent.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Read), AiExposed]
        public AzureRoleDefinition[] GetAzureRoleDefinitions([OrgItemId] int itemId, string subscriptionId = default)
        {
            return _azureSubscriptionsController.GetAzureRoleDefinitions(itemId, subscriptionId);
        }
        /// <summary>
        /// Returns the role assignments the subscriptions service reports for the organization
        /// item, optionally narrowed by subscriptionId; needs the same read permission as the role
        /// definitions endpoint.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Read), AiExposed]
        public AzureUserRoleAssignment[] GetAzureUserRoleAssignments([OrgItemId] int itemId, string subscriptionId = default)
        {
            return _azureSubscriptionsController.GetAzureUserRoleAssignments(itemId, subscriptionId);
        }

        /// <summary>
        /// Needs Modify-level service access and returns the service's ResultObject unchanged, so
        /// success or failure is reported through that object.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Modify)]
        public ResultObject SyncAzureCustomerBudget([OrgItemId] int itemId)
        {
            return _azureSubscriptionsController.SyncAzureCustomerBudget(itemId);
        }

        /// <summary>
        /// Expression-bodied pass-through that returns the integer the subscriptions service
        /// produces when it starts the transition task.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Modify)]
        public int RunAzureTransitionToAzurePlanTask([OrgItemId] int itemId) =>
            _azureSubscriptionsController.RunAzureTransitionToAzurePlanTask(itemId);

        /// <summary>
        /// Unlike the other Azure plan endpoints, this one is keyed by a user id marked with UserId
        /// rather than an organization item id.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Read), AiExposed]
        public CloudSolutionPartnerType GetCloudSolutionPartnerType([UserId] int userId) => _microsoftOnlineServicesController.GetCloudSolutionPartnerType(userId);

        /// <summary>
        /// Carries two Access attributes, one for OcsAccessSfb and one for role assignments, both
        /// at Read level. A fixed true is always passed as the second argument, so callers cannot
        /// change that option.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.OcsAccessSfb, RoleAccessType.Read), PeerRolesSecurity.Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Read), AiExposed]
        public MosSubscription[] GetExistingAzureSubscriptions([OrgItemId] int itemId)
        {
            return _azureSubscriptionsController.GetExistingAzureSubscriptions(itemId, true);
        }
        /// <summary>
        /// Requires Adjust-level access. The offer id, the acting user id and the subscription id
        /// all go to the service, which decides between adding a new subscription and attaching an
        /// existing one.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Adjust)]
        public ResultObject AddOrAttachAzureSubscription([OrgItemId] int itemId, string azureOfferId, [UserId] int userId, string subscriptionId)
        {
            return _azureSubscriptionsController.AddOrAttachAzureSubscription(itemId, azureOfferId, userId, subscriptionId);
        }
        /// <summary>
        /// Also needs Adjust-level access and identifies both the organization item and the user
        /// placing the order.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Adjust)]
        public ResultObject OrderNewAzurePlan([OrgItemId] int itemId, [UserId] int userId)
        {
            return _azureSubscriptionsController.OrderNewAzurePlan(itemId, userId);
        }
        /// <summary>
        /// Declared with Modify-level access even though it only returns data. The
        /// PartnerSubscription comes back exactly as the service builds it.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Modify), AiExposed]
        public PartnerSubscription GetCustomerAzureSubscription([OrgItemId] int itemId)
        {
            return _azureSubscriptionsController.GetCustomerAzureSubscription(itemId);
        }

        /// <summary>
        /// Returns an array of subscriptions filtered by the Azure plan subscription id supplied by
        /// the caller; guarded by two Read-level permissions.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Read), PeerRolesSecurity.Access(PeerPerm.OcsAccessSfb, RoleAccessType.Read), AiExposed]
        public PartnerSubscription[] GetCustomerAzurePlanSubscriptionsById([OrgItemId] int itemId, string azurePlanSubscriptionId)
        {
            return _azureSubscriptionsController.GetCustomerAzurePlanSubscriptionsById(itemId, azurePlanSubscriptionId);
        }

        /// <summary>
        /// Renames through a direct service call and returns nothing, so any failure can only
        /// surface as an exception from the service.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Modify)]
        public void UpdateAzureSubscriptionFriendlyName([OrgItemId] int itemId, string newFriendlyName)
        {
            _azureSubscriptionsController.UpdateAzureSubscriptionFriendlyName(itemId, newFriendlyName);
        }

        /// <summary>
        /// Task-based counterpart of the rename above; it returns the service's integer result
        /// instead of void.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.AzureAddDeleteRoleAssignment, RoleAccessType.Modify)]
        public int RunChangeAzureSubscriptionFriendlyNameTask([OrgItemId] int itemId, string friendlyName)
        {
            return _azureSubscriptionsController.RunChangeAzureSubscriptionFriendlyNameTask(itemId, friendlyName);
        }
        #endregion

        #region Azure AD

        /// <summary>
        /// The parameter is named orgItemId here, not itemId. The service's sequence is copied into
        /// an array with LINQ ToArray, which throws ArgumentNullException if the service returns
        /// null.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.AzureAdAuth, RoleAccessType.Read), AiExposed]
        public AzureSubscriptionModel[] GetAzureSubsciptions([OrgItemId] int orgItemId)
        {
            return _microsoftOnlineServicesController.GetAzureSubscriptions(orgItemId).ToArray();
        }

        /// <summary>
        /// Always passes false as the second argument, so this endpoint never enables the option
        /// that flag controls.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Read), AiExposed]
        public List<AadConditionalAccessPolicy> GetAllConditionalAccessPolicies([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetAllConditionalAccessPolicies(itemId, false);
        }

        /// <summary>
        /// Like the conditional access call above, a fixed false goes to the service alongside the
        /// item id.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Read), AiExposed]
        public DeviceRegistrationServicePolicy GetADDDeviceRegistrationServicePolicy([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetADDDeviceRegistrationServicePolicy(itemId, false);
        }

		

        /// <summary>
        /// Looks up the object id for the given user principal name within the organization item
        /// and returns the service's string as is.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Read), AiExposed]
        public string GetO365UserAzureObjectId([OrgItemId] int itemId, string userPrincipalName)
        {
            return _microsoftOnlineServicesController.GetO365UserAzureObjectId(itemId, userPrincipalName);
        }

        /// <summary>
        /// Modify-level call identifying the policy and the user by their object ids; it returns
        /// nothing to the caller.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Modify)]
        public void ExcludeUserFromConditionalAccessPolicy([OrgItemId] int itemId, string policyId, string userObjectId)
        {
             _microsoftOnlineServicesController.ExcludeUserFromConditionalAccessPolicy(itemId, policyId, userObjectId);
        }

        /// <summary>
        /// Forwards the integer quota without checking its range; any limits on it are enforced
        /// inside the service.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Modify)]
        public void SetDeviceRegistrationQuota([OrgItemId] int itemId, int quota)
        {
             _microsoftOnlineServicesController.SetDeviceRegistrationQuota(itemId, quota);
        }

        /// <summary>
        /// Read-level check returning the service's answer for the given application id.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Read), AiExposed]
        public bool IsServicePrincipalConsented([OrgItemId] int itemId, string appId)
        {
             return _microsoftOnlineServicesController.IsServicePrincipalConsented(itemId, appId);
        }

        /// <summary>
        /// Takes only the item id, so whatever the consent involves is set up entirely by the
        /// service.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Modify)]
        public void ProvisionWcdBulkEnrollmentConsent([OrgItemId] int itemId)
        {
            _microsoftOnlineServicesController.ProvisionWcdBulkEnrollmentConsent(itemId);
        }

        /// <summary>
        /// Marked with ReturnsSecrets because the returned byte array may hold secrets. The
        /// endpoint awaits the service task and returns the package bytes.
        /// </summary>
        [HttpPost, BaseApiService.ReturnsSecrets]
        [PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Modify)]
        public async Task<byte[]> GenerateJoinAadProvisioningPackage([OrgItemId] int itemId)
            => await _microsoftOnlineServicesController.GenerateJoinAadProvisioningPackage(itemId);

        /// <summary>
        /// When the caller omits expirationDays it defaults to 180. The authorization code and
        /// redirect URI are forwarded together with it, and the method completes when the service
        /// task does.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Modify)]
        public async Task GenerateBprt([OrgItemId] int orgItemId, string authCode, string redirectUri, int expirationDays = 180)
        {
            await _microsoftOnlineServicesController.GenerateBprt(orgItemId, authCode, redirectUri, expirationDays);
        }

        #endregion

        #region Microsoft CSP Agreement

        /// <summary>
        /// Reads the acceptance record for the organization item; Read-level service access is
        /// enough.
        /// </summary>
        [HttpPost,
         PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Read), AiExposed]
        public CloudAgreementAcceptance GetCloudAgreementAcceptanceForOrganization([OrgItemId] int itemId)
        {
            return _microsoftCloudAgreementController.GetCloudAgreementAcceptanceForOrganization(itemId);
        }

        /// <summary>
        /// Modify-level call that returns nothing; the reset itself happens in the cloud agreement
        /// service.
        /// </summary>
        [HttpPost,
         PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Modify)]
        public void ResetCloudAgreementAcceptance([OrgItemId] int itemId)
        {
            _microsoftCloudAgreementController.ResetCloudAgreementAcceptance(itemId);
        }

        /// <summary>
        /// Two Access attributes guard this call, for service access and for the O365 add-ins
        /// permission, both at Modify level, and it returns the service's boolean.
        /// </summary>
        [HttpPost,
         PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Modify),
         PeerRolesSecurity.Access(PeerPerm.AddInsO365, RoleAccessType.Modify), AiExposed]
        public bool CheckCustomerAgreementsExistanse([OrgItemId] int itemId)
        {
            return _microsoftCloudAgreementController.CheckCustomerAgreementsExistanse(itemId);
        }
        
        /// <summary>
        /// The endpoint name is plural, but it forwards to the service's singular
        /// SendMSCloudAgreementMessage with the portal URL and email address unchanged.
        /// </summary>
        [HttpPost,
         PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Modify)]
        public void SendMSCloudAgreementMessages([OrgItemId] int itemId, string webPortalUrl, string email)
        {
            _microsoftCloudAgreementController.SendMSCloudAgreementMessage(itemId, webPortalUrl, email);
        }
		#endregion

		#region Office 365

		/// <summary>
		/// Several Read-level Access attributes guard this boolean check, covering Office 365
		/// email, Skype and O365 add-in permissions.
		/// </summary>
		[HttpPost, PeerRolesSecurity.Access(PeerPerm.EmailOffice365, RoleAccessType.Read), PeerRolesSecurity.Access(PeerPerm.SkypeAccessSkype, RoleAccessType.Read),
         PeerRolesSecurity.Access(PeerPerm.EmailOffice365, RoleAccessType.Read),
         PeerRolesSecurity.Access(PeerPerm.AddInsO365, RoleAccessType.Read), AiExposed]
        public bool IsExchangeOnlineServiceAvailable([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.IsExchangeOnlineServiceAvailable(itemId);
        }

        /// <summary>
        /// Keyed by a service id rather than an organization item and guarded by
        /// ServiceAdminAccess; returns the service's IntResult.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAdminAccess, RoleAccessType.Read)]
        public IntResult VerifyServiceSettings(int serviceId)
        {
            return _microsoftOnlineServicesController.VerifyServiceSettings(serviceId);
        }

        /// <summary>
        /// Needs Adjust-level service access even though it returns contract data; the
        /// O365ContractsResult comes back unchanged.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAccess, RoleAccessType.Adjust), AiExposed]
        public O365ContractsResult GetResellerFreeContracts([OrgItemId] int itemId)
        {
            return _microsoftOnlineServicesController.GetResellerFreeContracts(itemId);
        }

        /// <summary>
        /// Three Modify-level Access attributes guard this call, and the package id parameter
        /// carries PackageId(false). It returns void, so the caller gets no handle on the started
        /// task.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServersAccess, RoleAccessType.Modify), PeerRolesSecurity.Access(PeerPerm.ServersQuotas, RoleAccessType.Modify), PeerRolesSecurity.Access(PeerPerm.ServiceQuotas, RoleAccessType.Modify)]
        public void StartSetFullQuotaTask([PackageId(false)]int packageId)
        {
            _microsoftOnlineServicesController.StartSetFullQuotaTask(packageId);
        }

        /// <summary>
        /// Read endpoint keyed only by offer id, with no organization item; the service's list is
        /// returned directly.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAdminAccess, RoleAccessType.Read), PeerRolesSecurity.Access(PeerPerm.AddInsO365, RoleAccessType.Read), AiExposed]
        public List<Office365OfferReference> GetOfferReferences(string offerId)
        {
            return _microsoftOnlineServicesController.GetOfferReferences(offerId);
        }

        /// <summary>
        /// Writes the given reference list for the offer. The AddInsO365 permission is limited by
        /// AccountTypes set to PeerPermContext.User.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAdminAccess, RoleAccessType.Modify), PeerRolesSecurity.Access(PeerPerm.AddInsO365, RoleAccessType.Modify, AccountTypes = PeerPermContext.User)]
        public ResultObject AddOfferReferences(string offerId, List<string> references)
        {
            return _microsoftOnlineServicesController.AddOfferReferences(offerId, references);
        }

        /// <summary>
        /// Mirrors the offer references read above, but returns the service-level upgrade list for
        /// the offer.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAdminAccess, RoleAccessType.Read), PeerRolesSecurity.Access(PeerPerm.AddInsO365, RoleAccessType.Read, AccountTypes = PeerPermContext.User), AiExposed]
        public List<Office365OfferReference> GetServiceLevelOfferUpgrades(string offerId)
        {
            return _microsoftOnlineServicesController.GetServiceLevelOfferUpgrades(offerId);
        }

        /// <summary>
        /// Write counterpart of the upgrades read above. It takes the same offer id and string list
        /// shape as AddOfferReferences and returns the service's ResultObject.
        /// </summary>
        [HttpPost, PeerRolesSecurity.Access(PeerPerm.ServiceAdminAccess, RoleAccessType.Modify), PeerRolesSecurity.Access(PeerPerm.AddInsO365, RoleAccessType.Modify, AccountTypes = PeerPermContext.User)]
        public ResultObject AddServiceLevelOfferUpgrades(string offerId, List<string> references)
        {
            return _microsoftOnlineServicesController.AddServiceLevelOfferUpgrades(offerId, references);
        }

        #endregion



    }
}
