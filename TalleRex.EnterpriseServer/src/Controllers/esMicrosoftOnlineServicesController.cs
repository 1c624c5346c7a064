/*
 * Exposes Microsoft online services operations as authenticated POST endpoints: Azure domain
 * services and resource discovery, delegated admin relationships and their policy checks,
 * information protection tokens and labels, app consent approvals, and application groups. Every
 * action forwards its arguments unchanged to one injected collaborator held in a readonly field
 * and returns that collaborator's result as is, so validation, persistence and remote calls all
 * happen behind those interfaces. Each action carries an Access attribute that pairs a permission
 * number with an access type, and the class-level Authorize requires an authenticated caller for
 * every action. The actions share no state apart from the injected fields, and this class imposes
 * no call order.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection;
using AzureAD = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using AzureRM = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using PartnerCenter = TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Authorize]
    [Route("[controller]/[action]")]
    public partial class esMicrosoftOnlineServicesController : ControllerBase
    {
        /// <summary>
        /// These readonly collaborators are what the actions delegate to. ASP.NET Core builds a new
        /// controller instance per request by default, so no field value carries over from one
        /// request to the next.
        /// </summary>
        private readonly IAzureAlertsController _azureAlertsController;
        private readonly IAzureChartsController _azureChartsController;
        private readonly IAzureInformationProtectionController _azureInformationProtectionController;
        private readonly IAzureSubscriptionsController _azureSubscriptionsController;
        private readonly IAzurePlanSubscriptionsController _azurePlanSubscriptionsController;
        private readonly string _connectionString;
        private readonly IGuestUsersController _guestUsersController;
        private readonly IMicrosoftCloudAgreementController _microsoftCloudAgreementController;
        private readonly IMicrosoftOnlineServicesController _microsoftOnlineServicesController;
        private readonly IMicrosoftProductsController _microsoftProductsController;
        private readonly IOffice365LicensesController _office365LicensesController;
        private readonly IOffice365SyncController _office365SyncController;
        private readonly ITeamsController _teamsController;
        private readonly IEntraAuthenticationController _entraAuthenticationController;
        private readonly IAzureApplicationsController _azureApplicationsController;
        private readonly IAzureAppConsentApprovalController _azureAppConsentApprovalController;
        private readonly IVerifiedIdService _verifiedIdService;
        private readonly IOffice365DomainsController _office365DomainsController;
        private readonly SecurityContext _securityContext;

        const string TeamsPlanAccessDeniedMessage = "Access to the Teams user plan is denied.";

        #region Azure Domain Service

        /// <summary>
        /// Returns information about an Azure Domain Services service object if it exists or null if it doesn't.
        /// Access to the service can be determined by checking the result's IsAccessAllowed field.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)171, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public Providers.Base.MicrosoftOnlineServices.AzureRM.AzureResource GetAzureADDomainService([OrgItemId()] int itemId)
        {
            // The subscriptions controller's result comes back directly. The summary allows a null
            // result, so callers must check for null before they read IsAccessAllowed.
            return _azureSubscriptionsController.GetAzureADDomainService(itemId);
        }

        /// <summary>
        /// Removes the Azure Domain Services service.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)171, (PeerRoles.RoleAccessType)50)]
        public ResultObject RemoveAzureADDomainService([OrgItemId()] int itemId, bool removeVirtualNetwotkAndResourceGroup)
        {
            // Performs the removal inside this request and returns its ResultObject.
            // RunAzureADDomainServiceRemoveTask below also needs the managed domain name and
            // returns an int instead.
            return _azureSubscriptionsController.RemoveAzureADDomainService(itemId, removeVirtualNetwotkAndResourceGroup);
        }

        /// <summary>
        /// Gets a list of available Azure Domain Services locations.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)171, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public AzureLocation[] GetAzureDomainServiceLocations([OrgItemId()] int itemId)
        {
            // Unlike GetAzureLocations, this passes only the item id. No provider namespace or
            // resource type leaves this action, and the location array is returned unchanged.
            return _azureSubscriptionsController.GetAzureDomainServiceLocations(itemId);
        }

        /// <summary>
        /// Gets a list of available resource locations for a given resource type within an Azure subscription.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)166, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public AzureLocation[] GetAzureLocations([OrgItemId()] int itemId, string providerNameSpace, string resourceTypeName)
        {
            // The namespace and type name are forwarded as raw strings without checks, so an empty
            // or misspelled value reaches the subscriptions controller as is. This action uses
            // permission number 166, whereas the neighbouring Azure actions use 171, so access to
            // it is granted separately.
            return _azureSubscriptionsController.GetAzureLocations(itemId, providerNameSpace, resourceTypeName);
        }

        /// <summary>
        /// Gets a list of available resource groups within an Azure subscription.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)171, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public AzureResourceGroup[] GetAzureResourceGroups([OrgItemId()] int itemId)
        {
            // Returns the resource group array exactly as the subscriptions controller produces
            // it, with no filtering or sorting here.
            return _azureSubscriptionsController.GetAzureResourceGroups(itemId);
        }

        /// <summary>
        /// Gets a list of Azure provisioned virtual networks.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)171, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public AzureVirtualNetwork[] GetAzureVirtualNetworks([OrgItemId()] int itemId, string resourceGroupName)
        {
            // The resource group name is the only filter forwarded. It arrives as a raw string and
            // is passed on without checks.
            return _azureSubscriptionsController.GetAzureVirtualNetworks(itemId, resourceGroupName);
        }

        /// <summary>
        /// Provisions a new Azure Domain Services service object with Azure Active.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)171, (PeerRoles.RoleAccessType)22)]
        public int RunAzureADDomainServiceCreateTask([OrgItemId()] int itemId, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            // All nine network and domain inputs travel as separate strings, and none of the
            // address spaces or ranges is parsed here. Malformed text therefore reaches the
            // subscriptions controller unchanged, and the int it returns is handed back untouched.
            return _azureSubscriptionsController.RunAzureADDomainServiceCreateTask(itemId, azureLocation, managedDomain, resourceGroupName, virtualNetworkName, virtualNetworkAddressSpace, domainServiceSubnetName, domainServiceSubnetAddressRange, workloadSubnetAddressRange);
        }

        /// <summary>
        /// Runs a task that removes the Azure Domain Services service.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)171, (PeerRoles.RoleAccessType)50)]
        public int RunAzureADDomainServiceRemoveTask([OrgItemId()] int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup)
        {
            // This task variant needs the managed domain name as well as the item id. It returns
            // an int, whereas RemoveAzureADDomainService returns a ResultObject.
            return _azureSubscriptionsController.RunAzureADDomainServiceRemoveTask(itemId, managedDomain, removeVirtualNetwotkAndResourceGroup);
        }

        #endregion

        #region DelegatedAdminRelationship and GdapPolicy

        /// <summary>
        /// Gets the Delegated Admin Relationship.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public PartnerCenter.Gdap.DelegatedAdminRelationship[] GetDelegatedAdminRelationships(bool onlyCreatedInControlPanel, bool onlyPolicyNonCompliant, bool onlyActive)
        {
            // The three bool filters are forwarded in declaration order. Because they share a
            // type, a call site that swaps two of them still compiles but gets a different set of
            // relationships back.
            return _microsoftOnlineServicesController.GetDelegatedAdminRelationships(onlyCreatedInControlPanel, onlyPolicyNonCompliant, onlyActive);
        }

        /// <summary>
        /// Gets the Delegated Admin Relationship per itemId.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public PartnerCenter.Gdap.DelegatedAdminRelationship[] GetDelegatedAdminRelationshipsForOrgExt([OrgItemId()] int itemId, bool onlyCreatedInControlPanel, bool onlyPolicyNonCompliant, bool onlyActive)
        {
            // This action's name differs from the service method it calls. Under the
            // [controller]/[action] route, that distinct name keeps it apart from the
            // single-argument GetDelegatedAdminRelationshipsForOrg action below, which would
            // otherwise claim the same POST URL.
            return _microsoftOnlineServicesController.GetDelegatedAdminRelationshipsForOrg(itemId, onlyCreatedInControlPanel, onlyPolicyNonCompliant, onlyActive);
        }

        /// <summary>
        /// Gets the Delegated Admin Relationship per itemId.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public PartnerCenter.Gdap.DelegatedAdminRelationship[] GetDelegatedAdminRelationshipsForOrg([OrgItemId()] int itemId)
        {
            // Calls the single-argument service overload. No filter flags are passed, so whatever
            // that overload applies by default decides the result.
            return _microsoftOnlineServicesController.GetDelegatedAdminRelationshipsForOrg(itemId);
        }

        /// <summary>
        /// Create Delegated Admin Relationship with a name.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)22)]
        public PartnerCenter.Gdap.DelegatedAdminRelationship CreateDelegatedAdminRelationship([OrgItemId()] int itemId, string policyName)
        {
            // The policy name is forwarded as a raw string alongside the item id. The created
            // relationship object is returned without change.
            return _microsoftOnlineServicesController.CreateDelegatedAdminRelationship(itemId, policyName);
        }

        /// <summary>
        /// Create Admin Roles for Delegated Admin Relationship.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)2)]
        public void CreateAdminRelationshipAccessAssignments([OrgItemId()] int itemId, PartnerCenter.Gdap.DelegatedAdminRelationship relationship)
        {
             // The relationship is filled by model binding from the request, so its contents are
             // whatever the client sent. This action does not reload it by id before forwarding.
             _microsoftOnlineServicesController.CreateAdminRelationshipAccessAssignments(itemId, relationship);
        }

        /// <summary>
        /// Create request to finish the Delegated Admin Relationship.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)2)]
        public void CreateAdminRelationshipTerminateRequest(string relationshipId)
        {
            // Takes only a relationship id string and has no OrgItemId-tagged argument, unlike
            // most actions in this region.
            _microsoftOnlineServicesController.CreateAdminRelationshipTerminateRequest(relationshipId);
        }

        /// <summary>
        /// Create request to approve Delegated Admin Relationship.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)2)]
        public void CreateAdminRelationshipApprovalRequest(string relationshipId)
        {
            _microsoftOnlineServicesController.CreateAdminRelationshipApprovalRequest(relationshipId);
        }

        /// <summary>
        /// Deletes the Delegated Admin Relationship.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)50)]
        public void DeleteDelegatedAdminRelationship([OrgItemId()] int itemId, PartnerCenter.Gdap.DelegatedAdminRelationship delegatedAdminRelationship)
        {
            // The whole posted relationship object is forwarded with the item id. Compare
            // DeleteAccessAssignments below, which needs only the relationship id string.
            _microsoftOnlineServicesController.DeleteDelegatedAdminRelationship(itemId, delegatedAdminRelationship);
        }

        /// <summary>
        /// Delete admin roles for Delegated Admin Relationship.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)2)]
        public void DeleteAccessAssignments([OrgItemId()] int itemId, string adminRelationshipId)
        {
            // Only the id string and the item id are forwarded. Access type 2 is used here, while
            // deleting the relationship itself uses 50.
            _microsoftOnlineServicesController.DeleteAccessAssignments(itemId, adminRelationshipId);
        }

        /// <summary>
        /// Gets all Directory Role Templates.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public AzureAD.DirectoryRole[] GetDirectoryRoles()
        {
            return _microsoftOnlineServicesController.GetDirectoryRoles();
        }

        /// <summary>
        /// Gets list of Delegated Admin Relationship's admin roles.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public PartnerCenter.Gdap.AccessAssignment[] GetAccessAssignments(string adminRelationshipId)
        {
            // Looks up assignments by relationship id alone, with no item id, and returns the
            // array unchanged.
            return _microsoftOnlineServicesController.GetAccessAssignments(adminRelationshipId);
        }

        /// <summary>
        /// Sends Delegated Admin Relationship Invitation Link to the client email.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)2)]
        public void SendAdminRelationshipInvitation([OrgItemId()] int itemId, string adminRelationshipId)
        {
            // Two actions call the same-named service method. This one passes only the item id and
            // relationship id.
            _microsoftOnlineServicesController.SendAdminRelationshipInvitation(itemId, adminRelationshipId);
        }

        /// <summary>
        /// Sends Delegated Admin Relationship Invitation Link to the client email.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)2)]
        public void SendAdminRelationshipInvitationExtra([OrgItemId()] int itemId, string adminRelationshipId, Uri basePortalUrl, int passwordId)
        {
            // Adds a portal base URL and a password id to the call. The Extra suffix gives this
            // action its own POST route, because both invitation actions invoke the same service
            // method name.
            _microsoftOnlineServicesController.SendAdminRelationshipInvitation(itemId, adminRelationshipId, basePortalUrl, passwordId);
        }

        /// <summary>
        /// Checks if Policy match relationship exists in the control panel and in pc by itemId.
        /// If policy match relationship exists in the control panel and in pc return true,
        /// if policy match relationship exists in the control panel but doesn't exist in pc remove relationship from the control panel and return false,
        /// if relationship exists in pc, but doesn't exist in the control panel create records in database and return true. 
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)1)]
        public bool PolicyMatchRelationshipExists([OrgItemId()] int itemId)
        {
            // The action name reads like a pure query, but it calls the saving variant. As the
            // summary above describes, a call can add or remove stored relationship records, so
            // repeated calls are not free of side effects.
            return _microsoftOnlineServicesController.CheckPolicyMatchRelationshipExistsWithSaving(itemId);
        }

        /// <summary>
        /// Check that all Admin Roles in the Policy match and exist in the passed relationship.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public bool CheckPolicyMatchForAdminRelationship(PartnerCenter.Gdap.DelegatedAdminRelationship relationship)
        {
            // The check receives the relationship exactly as posted. This action takes no item id
            // and returns the service's bool unchanged.
            return _microsoftOnlineServicesController.CheckPolicyMatchForAdminRelationship(relationship);
        }

        /// <summary>
        /// Checks whether one of the relationship created by the TalleRex have all roles that must be added to the relationship;
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)1)]
        public bool RelationshipWithPolicyMatchRolesExists([OrgItemId()] int itemId)
        {
            // Only the item id is forwarded, and the service's bool is returned as is.
            return _microsoftOnlineServicesController.RelationshipWithPolicyMatchRolesExists(itemId);
        }

        /// <summary>
        /// Check that all Admin Roles in the Policy match and exist in the Access Assignments of passed relationship.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public bool CheckPolicyMatchForAdminRelationshipAccessAssignments(PartnerCenter.Gdap.DelegatedAdminRelationship relationship)
        {
            // Like CheckPolicyMatchForAdminRelationship, this works on the posted relationship
            // object, but the service evaluates its access assignments instead.
            return _microsoftOnlineServicesController.CheckPolicyMatchForAdminRelationshipAccessAssignments(relationship);
        }

        /// <summary>
        /// Returns the policy name array from the services controller as is.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)170, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public string[] GetGdapPolicyNames()
        {
            return _microsoftOnlineServicesController.GetGdapPolicyNames();
        }

        #endregion

        #region Azure Information Protection

        /// <summary>
        /// Check if AIP refresh token exists.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)58, (PeerRoles.RoleAccessType)1)]
        public bool HasAipRefreshToken()
        {
            // Turns the stored token into a yes/no answer, treating null or empty as missing, so
            // this action never returns the token itself.
            return !string.IsNullOrEmpty(_azureInformationProtectionController.GetAipRefreshToken());
        }

        /// <summary>
        /// Saves AIP refresh token with account name.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)58, (PeerRoles.RoleAccessType)2)]
        public void SaveAipRefreshToken(string accountName, string refreshToken)
        {
            // Both arguments are plain strings passed in declaration order. A caller that swaps
            // account name and token would still compile.
            _azureInformationProtectionController.SaveAipRefreshToken(accountName, refreshToken);
        }

        /// <summary>
        /// Check if AIP refresh token exists at organization or reseller.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)58, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public bool CheckAipRefreshToken()
        {
            // Unlike HasAipRefreshToken, which tests the token it reads, this hands the whole
            // check to the protection controller. Per the summary, that check also covers the
            // reseller level.
            return _azureInformationProtectionController.CheckAipRefreshToken();
        }

        /// <summary>
        /// Saves AIP client secret.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)58, (PeerRoles.RoleAccessType)2)]
        public void SaveAipClientSecret(string secret, string clientId)
        {
            // Parameters are declared secret first and client id second, and the call keeps that
            // order.
            _azureInformationProtectionController.SaveAipClientSecret(secret, clientId);
        }

        /// <summary>
        /// Check if AIP client secret exists.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)58, (PeerRoles.RoleAccessType)1)]
        public bool HasAipClientSecret()
        {
            // Same pattern as HasAipRefreshToken: a null or empty secret yields false, and the
            // secret value never leaves this action.
            return !string.IsNullOrEmpty(_azureInformationProtectionController.GetAipClientSecret());
        }

        /// <summary>
        /// Complete AIP Authorization by a code.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)58, (PeerRoles.RoleAccessType)2)]
        public async Task<bool> CompleteAipAuthorization(string authorizationCode, string redirectUri)
        {
            // Awaits the protection controller's handling of the code and returns its bool. Any
            // exception it throws surfaces through this await to the request pipeline, and
            // redirectUri is forwarded unchanged.
            return await _azureInformationProtectionController.CompleteAipAuthorization(authorizationCode, redirectUri);
        }

        /// <summary>
        /// Gets the sensivity labels and protection templats of the Microsoft Information Protection.
        /// </summary>
        [HttpPost]
        [Access((PeerPerm)58, (PeerRoles.RoleAccessType)1)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public AipLabel[] GetSensitivityLabels([UserId()] int userId)
        {
            // The userId argument carries the UserId parameter attribute but is otherwise passed
            // through untouched. The label array comes straight back from the protection
            // controller.
            return _azureInformationProtectionController.GetSensitivityLabels(userId);
        }

        #endregion Azure Information Protection

        #region Azure App Consent Approval

        [Access((PeerPerm)42, (PeerRoles.RoleAccessType)1)]
        [HttpPost]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Application Registration Management — Returns a paged list of pending Azure app consent approval requests. Use this to review the approver queue.")]
        public Task<PagedData<AzureAppConsentApprovalRequestInfo>> GetPendingConsentApprovalsPaged(int pageSize, int pageIndex,
            string searchColumn, string searchInput, string orderBy)
        {
            // The five paging and search arguments go through in the same order without checks.
            // The task is returned unawaited, so the framework awaits it and any fault appears at
            // that point.
            return _azureAppConsentApprovalController.GetPendingApprovalsPaged(
                pageSize,
                pageIndex,
                searchColumn,
                searchInput,
                orderBy);
        }

        [Access((PeerPerm)42, (PeerRoles.RoleAccessType)1)]
        [HttpPost]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Application Registration Management — Returns a single Azure app consent approval request by id. Use this to inspect what permissions an application is requesting.")]
        public Task<AzureAppConsentApprovalRequestInfo> GetConsentApproval(int id)
        {
            // Returns the lookup task unawaited. What a missing id yields is decided by the
            // approval controller.
            return _azureAppConsentApprovalController.GetApprovalRequest(
                id);
        }

        [Access((PeerPerm)42, (PeerRoles.RoleAccessType)1)]
        [HttpPost]
        public bool CanApproveConsent(int requestId, int userId)
        {
            // Both ids come straight from the request and carry no parameter attribute. The user
            // whose rights are checked is therefore whichever one the caller names.
            return _azureAppConsentApprovalController.CanUserApprove(requestId, userId);
        }

        [Access((PeerPerm)42, (PeerRoles.RoleAccessType)2)]
        [HttpPost]
        public void ApproveConsent(int requestId, int decidingUserId, string comment)
        {
            // The deciding user id is taken from the request like any other argument and forwarded
            // with the comment. A void action sends an empty success response unless the call
            // throws.
            _azureAppConsentApprovalController.ApproveRequest(requestId, decidingUserId, comment);
        }

        [Access((PeerPerm)42, (PeerRoles.RoleAccessType)2)]
        [HttpPost]
        public void DenyConsent(int requestId, int decidingUserId, string comment)
        {
            // Mirrors ApproveConsent with the same three arguments in the same order, but it calls
            // the deny path.
            _azureAppConsentApprovalController.DenyRequest(requestId, decidingUserId, comment);
        }

        #endregion Azure App Consent Approval

        #region Azure Application Groups

        [Access((PeerPerm)41, (PeerRoles.RoleAccessType)1)]
        [HttpPost]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Application Registration Management — Returns a paged list of global Azure application groups with their app counts. Use this to see how the application catalog is organized.")]
        public Task<PagedData<AzureApplicationGroupInfo>> GetApplicationGroupsPaged(int pageSize, int pageIndex,
            string searchColumn, string searchInput, string orderBy)
        {
            // The paging and search arguments are forwarded unchanged, and the task is returned
            // unawaited, as in GetPendingConsentApprovalsPaged.
            return _azureApplicationsController.GetApplicationGroupsPaged(
                pageSize,
                pageIndex,
                searchColumn,
                searchInput,
                orderBy);
        }

        [Access((PeerPerm)41, (PeerRoles.RoleAccessType)1)]
        [HttpPost]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public Task<AzureApplicationGroupInfo> GetApplicationGroup(int id)
        {
            // Returns the group lookup task unawaited, with the id forwarded as given.
            return _azureApplicationsController.GetApplicationGroup(id);
        }

        [Access((PeerPerm)41, (PeerRoles.RoleAccessType)22)]
        [HttpPost]
        public Task<int> CreateApplicationGroup(AzureApplicationGroupInfo info, int[]? applicationIds = null)
        {
            // The application id list is optional. When the request omits it, it stays null and
            // the applications controller receives null rather than an empty array.
            return _azureApplicationsController.CreateApplicationGroup(info, applicationIds);
        }

        [Access((PeerPerm)41, (PeerRoles.RoleAccessType)2)]
        [HttpPost]
        public Task UpdateApplicationGroup(AzureApplicationGroupInfo info, int[]? applicationIds = null)
        {
            // Takes the same optional id list as CreateApplicationGroup. How a null list affects
            // existing membership is decided by the applications controller, and the bare Task
            // means no value is returned on success.
            return _azureApplicationsController.UpdateApplicationGroup(info, applicationIds);
        }

        #endregion Azure Application Groups
    }
}
