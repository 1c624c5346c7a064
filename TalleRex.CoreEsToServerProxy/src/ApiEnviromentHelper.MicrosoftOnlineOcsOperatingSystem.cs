/*
 * Builds the absolute endpoint addresses the proxy calls on its server for the
 * MicrosoftOnlineServices, OCSEdgeServer, OCSServer and OperatingSystem routes. Each address comes
 * from resolving a fixed relative path against the shared _baseUri field with the Uri(Uri, string)
 * constructor. Most members are get-only properties that build a new Uri on every read, so the
 * next read picks up any change to _baseUri. A few are methods that pass each argument through
 * PrepareParam and add it as a slash-separated path segment ending in "/". The members keep no
 * state of their own and need no call order.
 */
using System;

namespace TalleRex.CoreEsToServerProxy {
    public partial class ApiEnviromentHelper {

        public Uri UpdateRetentionPolicyTag { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateRetentionPolicyTag"); } }
        /// <summary>
        /// The "Mos" prefix exists only in the property name; the route segment is the bare action
        /// name. Only the string literal decides the address, so renaming a property leaves the
        /// request path unchanged. Editing the literal changes which server action is called.
        /// </summary>
        public Uri MosRemoveRetentionPolicyTag { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveRetentionPolicyTag"); } }
        /// <summary>
        /// The mailbox rule members pair names and paths one to one. The literal after the route
        /// prefix must match the server action's spelling exactly, since no mapping table sits
        /// between them.
        /// </summary>
        public Uri MosRemoveMailboxRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveMailboxRule"); } }
        public Uri MosUpdateMailboxRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateMailboxRule"); } }
        public Uri MosMoveMailboxRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/MoveMailboxRule"); } }
        public Uri MosCreateMailboxRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateMailboxRule"); } }
        /// <summary>
        /// The message classification lookup is grouped with the mailbox rule members but is an
        /// independent route. It takes no path arguments, so any identifying data has to travel in
        /// the request itself.
        /// </summary>
        public Uri MosGetMessageClassification { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetMessageClassification"); } }
        public Uri MosGetMailboxRules { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxRules"); } }

        /// <summary>
        /// In this retention policy group, only the remove member carries the "Mos" prefix. The
        /// get, create and update members use the action name unchanged; the resulting paths follow
        /// the same pattern either way.
        /// </summary>
        public Uri GetRetentionPolicies { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetRetentionPolicies"); } }
        public Uri GetRetentionPolicy { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetRetentionPolicy"); } }
        public Uri CreateRetentionPolicy { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateRetentionPolicy"); } }
        public Uri UpdateRetentionPolicy { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateRetentionPolicy"); } }
        public Uri MosRemoveRetentionPolicy { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveRetentionPolicy"); } }
        /// <summary>
        /// The transport configuration read and the alternate journaling address setter are
        /// separate routes with no shared path segment beyond the MicrosoftOnlineServices prefix.
        /// </summary>
        public Uri GetTransportConfig { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetTransportConfig"); } }
        public Uri SetAlternateJournalingAddress { get { return new Uri(_baseUri, "MicrosoftOnlineServices/SetAlternateJournalingAddress"); } }
        /// <summary>
        /// The journaling rule members mirror the retention policy set: list, single get, create,
        /// update and remove. Each is its own fixed path with no identifier in the URL.
        /// </summary>
        public Uri GetJournalingRules { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetJournalingRules"); } }
        public Uri MosGetJournalingRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetJournalingRule"); } }
        public Uri CreateJournalingRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateJournalingRule"); } }
        public Uri UpdateJournalingRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateJournalingRule"); } }
        public Uri MosRemoveJournalingRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveJournalingRule"); } }

        /// <summary>
        /// The singular and plural statistics members resolve to different actions,
        /// GetMailboxStatistics and GetMailboxesStatistics. They differ only by the inner "es", so
        /// choose the one whose literal matches the intended server action.
        /// </summary>
        public Uri MosGetMailboxStatistics { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxStatistics"); } }
        public Uri MosGetMailboxesStatistics { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxesStatistics"); } }

        /// <summary>
        /// The outbound connector members cover get, set and remove. There is no separate create
        /// path in this group.
        /// </summary>
        public Uri GetOutboundConnector { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetOutboundConnector"); } }
        public Uri SetOutboundConnector { get { return new Uri(_baseUri, "MicrosoftOnlineServices/SetOutboundConnector"); } }
        public Uri RemoveOutboundConnector { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveOutboundConnector"); } }
        /// <summary>
        /// The mobile device members include list, single get, wipe, cancel-wipe and remove. Each
        /// resolves to a fixed path, so the device to act on cannot be part of these URLs.
        /// </summary>
        public Uri MosGetMobileDevices { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetMobileDevices"); } }
        public Uri MosGetMobileDevice { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetMobileDevice"); } }
        public Uri MosWipeDataFromDevice { get { return new Uri(_baseUri, "MicrosoftOnlineServices/WipeDataFromDevice"); } }
        public Uri MosCancelRemoteWipeRequest { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CancelRemoteWipeRequest"); } }

        public Uri MosRemoveDevice { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveDevice"); } }
        /// <summary>
        /// The detailed storage usage route is a plain property, unlike the customer and
        /// subscription members below that embed identifiers in the path.
        /// </summary>
        public Uri GetMailboxStorageUsageDetailed { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxStorageUsageDetailed"); } }

        public Uri GetServiceInformationForTenant { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetServiceInformationForTenant"); } }

        public Uri GetEventsForTenant { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetEventsForTenant"); } }
        /// <summary>
        /// The two OneDrive info members differ only by the "WithItemsNumber" suffix. They resolve
        /// to distinct actions.
        /// </summary>
        public Uri GetO365OneDrivesInfo { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetO365OneDrivesInfo"); } }

        public Uri GetUserPasswordExpiryInfo { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetUserPasswordExpiryInfo"); } }
        public Uri GetO365OneDrivesInfoWithItemsNumber { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetO365OneDrivesInfoWithItemsNumber"); } }
        public Uri GetPartnerPasswordExpiryInfo { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetPartnerPasswordExpiryInfo"); } }
        /// <summary>
        /// The impersonation assignment, mailbox check and availability check members are fixed
        /// paths like the rest. Their names describe server actions, not anything computed here.
        /// </summary>
        public Uri OrgAdminImpersonationAssignmentIfNotYet { get { return new Uri(_baseUri, "MicrosoftOnlineServices/OrgAdminImpersonationAssignmentIfNotYet"); } }
        public Uri O365UserHasMailbox { get { return new Uri(_baseUri, "MicrosoftOnlineServices/O365UserHasMailbox"); } }
        public Uri CheckO365UserAvailability { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CheckO365UserAvailability"); } }

        /// <summary>
        /// The three Azure usage members (rate card, utilization records, plan utilization records)
        /// are independent fixed paths.
        /// </summary>
        public Uri GetAzureRateCard { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureRateCard"); } }

        public Uri GetAzureUtilizationRecords { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureUtilizationRecords"); } }

        public Uri GetAzurePlanUtilizationRecords { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzurePlanUtilizationRecords"); } }

        /// <summary>
        /// Builds a path with two argument segments in a fixed order: customer first, then
        /// subscription. For arguments A and B the relative path is
        /// MicrosoftOnlineServices/GetCustomerSubscription/PrepareParam(A)/PrepareParam(B)/.
        /// Swapping the arguments swaps the segments. The trailing "/" is part of the resolved
        /// address.
        /// </summary>
        public Uri GetCustomerSubscription(string customerId, string subscriptionId) { return new Uri(_baseUri, "MicrosoftOnlineServices/GetCustomerSubscription/" + PrepareParam(customerId) + "/" + PrepareParam(subscriptionId) + "/"); }
        /// <summary>
        /// Same shape as the subscription lookup with a third segment. Customer, subscription and
        /// new friendly name each pass through PrepareParam and are joined with "/" in that order,
        /// followed by a closing "/". The new name therefore travels in the URL path, not in a
        /// body.
        /// </summary>
        public Uri UpdateSubscriptionFriendlyName(string customerId, string subscriptionId, string newFriendlyName) { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateSubscriptionFriendlyName/" + PrepareParam(customerId) + "/" + PrepareParam(subscriptionId) + "/" + PrepareParam(newFriendlyName) + "/"); }

        /// <summary>
        /// The billing profile, security policy and app role assignment members are fixed paths
        /// with no per-customer segment.
        /// </summary>
        public Uri GetPartnerBillingProfile { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetPartnerBillingProfile"); } }

        public Uri UpdateSubscriptionSecurityPolicy { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateSubscriptionSecurityPolicy"); } }

        public Uri IsAssignApiAppWithRoleToSubscription { get { return new Uri(_baseUri, "MicrosoftOnlineServices/IsAssignApiAppWithRoleToSubscription"); } }

        /// <summary>
        /// Admin credential checking and security policy retrieval are separate fixed routes. Any
        /// credentials involved are not part of these addresses.
        /// </summary>
        public Uri CheckAdminCredentials { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CheckAdminCredentials"); } }
        public Uri GetSecurityPolicy { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetSecurityPolicy"); } }

        /// <summary>
        /// The CSP billing usage application create and remove members, together with the
        /// contributor-role assignment, are each a fixed path.
        /// </summary>
        public Uri CreateCSPBillingUsageApplicationForTenant { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateCSPBillingUsageApplicationForTenant"); } }
        public Uri AssignSubscriptionsContributorRoleToTenantAdmin { get { return new Uri(_baseUri, "MicrosoftOnlineServices/AssignSubscriptionsContributorRoleToTenantAdmin"); } }
        public Uri RemoveCSPBillingUsageApplicationFromTenant { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveCSPBillingUsageApplicationFromTenant"); } }

        public Uri MosSetMailboxSignature { get { return new Uri(_baseUri, "MicrosoftOnlineServices/SetMailboxSignature"); } }

        /// <summary>
        /// The Skype Online members split into a user list, a single user, a plan setter, a policy
        /// list and general settings. None take path parameters here.
        /// </summary>
        public Uri GetSkypeOnlineUsers { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetSkypeOnlineUsers"); } }

        public Uri GetSkypeOnlineUser { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetSkypeOnlineUser"); } }
        public Uri SetSkypeOnlineUserPlan { get { return new Uri(_baseUri, "MicrosoftOnlineServices/SetSkypeOnlineUserPlan"); } }
        public Uri GetSkypeOnlinePolicyList { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetSkypeOnlinePolicyList"); } }
        public Uri GetSkypeOnlineUserGeneralSettings { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetSkypeOnlineUserGeneralSettings"); } }

        /// <summary>
        /// The federation members cover settings, access type, public users and a domain list with
        /// add, remove and change actions. All are parameterless properties.
        /// </summary>
        public Uri GetFederationSettings { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetFederationSettings"); } }
        public Uri SetFederationSettings { get { return new Uri(_baseUri, "MicrosoftOnlineServices/SetFederationSettings"); } }
        public Uri SetFederationExternalAccessType { get { return new Uri(_baseUri, "MicrosoftOnlineServices/SetFederationExternalAccessType"); } }
        public Uri SetFederationAllowPublicUsers { get { return new Uri(_baseUri, "MicrosoftOnlineServices/SetFederationAllowPublicUsers"); } }
        public Uri GetFederationDomains { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetFederationDomains"); } }
        public Uri AddFederationDomain { get { return new Uri(_baseUri, "MicrosoftOnlineServices/AddFederationDomain"); } }
        public Uri RemoveFederationDomain { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveFederationDomain"); } }
        public Uri ChangeFederationDomain { get { return new Uri(_baseUri, "MicrosoftOnlineServices/ChangeFederationDomain"); } }

        /// <summary>
        /// The Azure AD Domain Service members sit alongside an unrelated distribution group
        /// membership route. Grouping here has no effect on resolution.
        /// </summary>
        public Uri CreateAzureADDomainService { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateAzureADDomainService"); } }
        public Uri UpdateDistributionGroupMembers { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateDistributionGroupMembers"); } }

        public Uri RemoveAzureADDomainService { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveAzureADDomainService"); } }
        public Uri GetAzureDomainServiceLocations { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureDomainServiceLocations"); } }
        public Uri GetAzureLocationsForResourceType { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureLocationsForResourceType"); } }
        public Uri GetAzureResourceGroups { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureResourceGroups"); } }
        public Uri GetAzureVirtualNetworks { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureVirtualNetworks"); } }
        public Uri GetAzureADDomainService { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureADDomainService"); } }

        /// <summary>
        /// The OMS workspace members cover shared keys, event log setup, create-or-update, remove
        /// and list. Each resolves independently.
        /// </summary>
        public Uri GetAzureOmsWorkspaceSharedKeys { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureOmsWorkspaceSharedKeys"); } }
        public Uri SetupAzureOmsWorkspaceEventLog { get { return new Uri(_baseUri, "MicrosoftOnlineServices/SetupAzureOmsWorkspaceEventLog"); } }

        public Uri CreateOrUpdateAzureOMSWorkspace { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateOrUpdateAzureOMSWorkspace"); } }
        public Uri RemoveAzureOMSWorkspace { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveAzureOMSWorkspace"); } }
        public Uri GetAzureOMSWorkspaces { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureOMSWorkspaces"); } }

        /// <summary>
        /// The activity alert query and the role assignment members are fixed paths. Whether a role
        /// already exists is decided by the server action, not here.
        /// </summary>
        public Uri QueryAzureActivityAlerts { get { return new Uri(_baseUri, "MicrosoftOnlineServices/QueryAzureActivityAlerts"); } }

        public Uri AssignRequiredRolesIfNotExists { get { return new Uri(_baseUri, "MicrosoftOnlineServices/AssignRequiredRolesIfNotExists"); } }

        public Uri AssignAzureRoleToUser { get { return new Uri(_baseUri, "MicrosoftOnlineServices/AssignAzureRoleToUser"); } }

        public Uri DeleteAzureRoleFromUser { get { return new Uri(_baseUri, "MicrosoftOnlineServices/DeleteAzureRoleFromUser"); } }

        public Uri GetAzureRoleDefinitions { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureRoleDefinitions"); } }

        public Uri GetAzureUserRoleAssignments { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureUserRoleAssignments"); } }

        /// <summary>
        /// The alert members pair create-or-update with delete for the email action group, activity
        /// log alerts and metric alerts. The delete literals are kept exactly as written, because
        /// the address is built from them verbatim.
        /// </summary>
        public Uri CreateOrUpdateAzureEmailActionGroup { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateOrUpdateAzureEmailActionGroup"); } }
        public Uri CreateOrUpdateAzureActivityLogAlert { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateOrUpdateAzureActivityLogAlert"); } }

        public Uri DeleteAzureActivityLogAlert { get { return new Uri(_baseUri, "MicrosoftOnlineServices/DeleteAzureActivityLogAlert"); } }
        public Uri CreateOrUpdateAzureMetricAlert { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateOrUpdateAzureMetricAlert"); } }
        public Uri DeleteAzureMetrisAlert { get { return new Uri(_baseUri, "MicrosoftOnlineServices/DeleteAzureMetrisAlert"); } }

        /// <summary>
        /// The read-only Azure members (activity log alert, alert rules, resources, log operations,
        /// metric definitions, saved searches) share the same base resolution and take no
        /// arguments.
        /// </summary>
        public Uri GetAzureActivityLogAlert { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureActivityLogAlert"); } }

        public Uri GetAzureAlertRules { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureAlertRules"); } }
        public Uri GetAzureResources { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureResources"); } }
        public Uri GetAzureActivityLogOperations { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureActivityLogOperations"); } }

        public Uri GetAzureMetricDefinitions { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureMetricDefinitions"); } }

        public Uri GetAzureSavedSearches { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAzureSavedSearches"); } }

        /// <summary>
        /// The log alert action create-or-update and delete members resolve to the literals shown.
        /// The doubled word in the delete literal is part of the path sent.
        /// </summary>
        public Uri CreateOrUpdateAzureLogAlertAction { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateOrUpdateAzureLogAlertAction"); } }
        public Uri DeleteAzureAzureLogAlertAction { get { return new Uri(_baseUri, "MicrosoftOnlineServices/DeleteAzureAzureLogAlertAction"); } }

        /// <summary>
        /// The SharePoint Online members cover availability, listing, languages, create, delete,
        /// quota update and disk space. Each is a fixed path.
        /// </summary>
        public Uri VerifySharePointOnlineSiteAvailability { get { return new Uri(_baseUri, "MicrosoftOnlineServices/VerifySharePointOnlineSiteAvailability"); } }

        public Uri GetAllSharePointOnlineSiteCollections { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAllSharePointOnlineSiteCollections"); } }

        public Uri GetSharePointOnlineSupportedLanguages { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetSharePointOnlineSupportedLanguages"); } }

        public Uri CreateSharePointOnlineSiteCollection { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateSharePointOnlineSiteCollection"); } }
        public Uri DeleteSharePointOnlineSiteCollection { get { return new Uri(_baseUri, "MicrosoftOnlineServices/DeleteSharePointOnlineSiteCollection"); } }
        public Uri UpdateSharePointOnlineStorageQuotas { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateSharePointOnlineStorageQuotas"); } }
        public Uri GetSharePointOnlineSitesDiskSpaces { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetSharePointOnlineSitesDiskSpaces"); } }
        /// <summary>
        /// The site collection, usage, tenant quota and company administrator members are fixed
        /// paths. The site collection literal is matched character for character by the resolved
        /// URL.
        /// </summary>
        public Uri GetSiteCollecion { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetSiteCollecion"); } }
        public Uri GetAvailableUsage { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAvailableUsage"); } }
        public Uri GetTenantStorageQuota { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetTenantStorageQuota"); } }
        public Uri GetCompanyAdministrators { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetCompanyAdministrators"); } }

        /// <summary>
        /// Embeds one customer segment: for argument A the relative path is
        /// MicrosoftOnlineServices/CheckCustomerAgreementsExistanse/PrepareParam(A)/. The literal's
        /// spelling is what the server route receives.
        /// </summary>
        public Uri CheckCustomerAgreementsExistanse(string customerId) { return new Uri(_baseUri, "MicrosoftOnlineServices/CheckCustomerAgreementsExistanse/" + PrepareParam(customerId) + "/"); }
        public Uri CreateCustomerAgreement { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateCustomerAgreement"); } }
        /// <summary>
        /// Agreement listing takes the customer id in the path, while agreement creation above is a
        /// fixed path.
        /// </summary>
        public Uri GetCustomerAgreements(string customerId) { return new Uri(_baseUri, "MicrosoftOnlineServices/GetCustomerAgreements/" + PrepareParam(customerId) + "/"); }
        /// <summary>
        /// The tenant id becomes the single segment after GetAllTenantUsers, closed by "/".
        /// </summary>
        public Uri GetAllTenantUsers(string tenantId) { return new Uri(_baseUri, "MicrosoftOnlineServices/GetAllTenantUsers/" + PrepareParam(tenantId) + "/"); }

        /// <summary>
        /// These file members resolve under MicrosoftOnlineServices. The OperatingSystem group at
        /// the end of the class has a FileExists route of its own and a separate GetFiles, so keep
        /// the two prefixes apart.
        /// </summary>
        public Uri FileExists { get { return new Uri(_baseUri, "MicrosoftOnlineServices/FileExists"); } }
        public Uri FilesExists { get { return new Uri(_baseUri, "MicrosoftOnlineServices/FilesExists"); } }
        public Uri FileCreate { get { return new Uri(_baseUri, "MicrosoftOnlineServices/FileCreate"); } }
        public Uri FileDelete { get { return new Uri(_baseUri, "MicrosoftOnlineServices/FileDelete"); } }
        public Uri GetFiles { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetFiles"); } }

        /// <summary>
        /// The PST members cover open, create, root subfolder, folder creation, folder id lookup
        /// and the per-item-type add routes. Each is a fixed path, so file and folder identity
        /// cannot be carried in these URLs.
        /// </summary>
        public Uri PersonalStorageTryOpen { get { return new Uri(_baseUri, "MicrosoftOnlineServices/PersonalStorageTryOpen"); } }
        /// <summary>
        /// The export state hash and export item writer routes sit among the PST members but are
        /// separate actions.
        /// </summary>
        public Uri GetExportMailboxProcessStateHash { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetExportMailboxProcessStateHash"); } }

        public Uri PersonalStorageCreate { get { return new Uri(_baseUri, "MicrosoftOnlineServices/PersonalStorageCreate"); } }

        public Uri PersonalStorageRootFolderAddSubFolder { get { return new Uri(_baseUri, "MicrosoftOnlineServices/PersonalStorageRootFolderAddSubFolder"); } }

        public Uri CreateFoldersInPst { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateFoldersInPst"); } }
        public Uri GetFolderIdFromPst { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetFolderIdFromPst"); } }

        public Uri AddMessageToPstFolder { get { return new Uri(_baseUri, "MicrosoftOnlineServices/AddMessageToPstFolder"); } }
        public Uri AddCalendarToPstFolder { get { return new Uri(_baseUri, "MicrosoftOnlineServices/AddCalendarToPstFolder"); } }
        public Uri AddContactToPstFolder { get { return new Uri(_baseUri, "MicrosoftOnlineServices/AddContactToPstFolder"); } }
        public Uri AddTaskToPstFolder { get { return new Uri(_baseUri, "MicrosoftOnlineServices/AddTaskToPstFolder"); } }

        /// <summary>
        /// Bulk item addition and folder class change are fixed paths, like the single-item add
        /// members above.
        /// </summary>
        public Uri AddItemsToPst { get { return new Uri(_baseUri, "MicrosoftOnlineServices/AddItemsToPst"); } }
        public Uri WriteExportMailboxProcessItem { get { return new Uri(_baseUri, "MicrosoftOnlineServices/WriteExportMailboxProcessItem"); } }
        public Uri ChangePstFolderClass { get { return new Uri(_baseUri, "MicrosoftOnlineServices/ChangePstFolderClass"); } }

        /// <summary>
        /// The guest user members cover list, single get, remove and invite. None embed the user in
        /// the path.
        /// </summary>
        public Uri GetGuestUsers { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetGuestUsers"); } }
        public Uri GetGuestUser { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetGuestUser"); } }
        public Uri RemoveGuestUser { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveGuestUser"); } }

        public Uri InviteGuestUser { get { return new Uri(_baseUri, "MicrosoftOnlineServices/InviteGuestUser"); } }

        /// <summary>
        /// Uses string interpolation instead of concatenation but produces the same shape. For
        /// principal name P the relative path is
        /// MicrosoftOnlineServices/IsMfaEnabled/PrepareParam(P)/.
        /// </summary>
        public Uri IsMfaEnabled(string userPrincipalName) { return new Uri(_baseUri, $"MicrosoftOnlineServices/IsMfaEnabled/{PrepareParam(userPrincipalName)}/"); }

        /// <summary>
        /// Here the "Mos" marker is a suffix on the property name and is absent from the route
        /// literal. The same holds for the dynamic distribution group members below.
        /// </summary>
        public Uri GetOMEConfigurationMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetOMEConfiguration"); } }
        public Uri GetDataClassificationMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetDataClassification"); } }
        public Uri GetRMSTemplateMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetRMSTemplate"); } }

        /// <summary>
        /// The dynamic distribution group members pair get and update for email options, message
        /// approval, delegation, delivery management and mail tip. Each literal omits the "Mos"
        /// suffix.
        /// </summary>
        public Uri GetDynamicDistributionGroupEmailOptionsMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetDynamicDistributionGroupEmailOptions"); } }
        public Uri UpdateDynamicDistributionGroupEmailOptionsMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateDynamicDistributionGroupEmailOptions"); } }

        public Uri GetDynamicDistributionGroupMessageApprovalMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetDynamicDistributionGroupMessageApproval"); } }
        public Uri UpdateDynamicDistributionGroupMessageApprovalMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateDynamicDistributionGroupMessageApproval"); } }

        public Uri GetDynamicDistributionGroupDelegationMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetDynamicDistributionGroupDelegation"); } }
        public Uri UpdateDynamicDistributionGroupDelegationMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateDynamicDistributionGroupDelegation"); } }

        public Uri GetDynamicDistributionGroupDeliveryManagementMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetDynamicDistributionGroupDeliveryManagement"); } }
        public Uri UpdateDynamicDistributionGroupDeliveryManagementMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateDynamicDistributionGroupDeliveryManagement"); } }

        public Uri UpdateDynamicDistributionGroupMailTipMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateDynamicDistributionGroupMailTip"); } }
        public Uri GetDynamicDistributionGroupMailTipMos { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetDynamicDistributionGroupMailTip"); } }

        /// <summary>
        /// The transport rule members cover list, create, update, remove, enable and disable as six
        /// distinct fixed paths.
        /// </summary>
        public Uri GetTransportRules { get { return new Uri(_baseUri, "MicrosoftOnlineServices/GetTransportRules"); } }
        public Uri CreateTransportRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/CreateTransportRule"); } }
        public Uri UpdateTransportRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/UpdateTransportRule"); } }
        public Uri RemoveTransportRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/RemoveTransportRule"); } }
        public Uri EnableTransportRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/EnableTransportRule"); } }
        public Uri DisableTransportRule { get { return new Uri(_baseUri, "MicrosoftOnlineServices/DisableTransportRule"); } }

        /// <summary>
        /// Switches the route prefix to OCSEdgeServer. The domain name becomes the only path
        /// segment, so domain N resolves to OCSEdgeServer/AddDomain/PrepareParam(N)/.
        /// </summary>
        public Uri OCSEdgeServerAddDomain(string domainName) { return new Uri(_baseUri, "OCSEdgeServer/AddDomain/" + PrepareParam(domainName) + "/"); }
        /// <summary>
        /// Same pattern as the add route with the DeleteDomain action.
        /// </summary>
        public Uri OCSEdgeServerDeleteDomain(string domainName) { return new Uri(_baseUri, "OCSEdgeServer/DeleteDomain/" + PrepareParam(domainName) + "/"); }

        /// <summary>
        /// The OCSServer members mix forms. Create, set-settings and set-primary-uri are fixed
        /// paths, while settings retrieval and deletion carry the instance id as a path segment
        /// ending in "/".
        /// </summary>
        public Uri OCSServerCreateUser { get { return new Uri(_baseUri, "OCSServer/CreateUser"); } }
        public Uri GetUserGeneralSettings(string instanceId) { return new Uri(_baseUri, "OCSServer/GetUserGeneralSettings/" + PrepareParam(instanceId) + "/"); }
        public Uri SetUserGeneralSettings { get { return new Uri(_baseUri, "OCSServer/SetUserGeneralSettings"); } }
        public Uri OCSServerDeleteUser(string instanceId) { return new Uri(_baseUri, "OCSServer/DeleteUser/" + PrepareParam(instanceId) + "/"); }
        public Uri SetUserPrimaryUri { get { return new Uri(_baseUri, "OCSServer/SetUserPrimaryUri"); } }

        /// <summary>
        /// The OperatingSystem prefix starts here. OSFileExists and OSGetFiles use an "OS" name
        /// prefix to stay distinct from the MicrosoftOnlineServices members with the same action
        /// names.
        /// </summary>
        public Uri CreatePackageFolder { get { return new Uri(_baseUri, "OperatingSystem/CreatePackageFolder"); } }
        public Uri OSFileExists { get { return new Uri(_baseUri, "OperatingSystem/FileExists"); } }
        public Uri OSDirectoryExists { get { return new Uri(_baseUri, "OperatingSystem/DirectoryExists"); } }
        public Uri OSGetFile { get { return new Uri(_baseUri, "OperatingSystem/GetFile"); } }

        public Uri OSGetFiles { get { return new Uri(_baseUri, "OperatingSystem/GetFiles"); } }
        /// <summary>
        /// The recursive directory, recursive file and pattern-based file listing members are
        /// separate fixed paths.
        /// </summary>
        public Uri GetDirectoriesRecursive { get { return new Uri(_baseUri, "OperatingSystem/GetDirectoriesRecursive"); } }
        public Uri GetFilesRecursive { get { return new Uri(_baseUri, "OperatingSystem/GetFilesRecursive"); } }
        public Uri GetFilesRecursiveByPattern { get { return new Uri(_baseUri, "OperatingSystem/GetFilesRecursiveByPattern"); } }
        /// <summary>
        /// The three binary content members (whole file, whole file with an encoding, chunk)
        /// resolve to distinct OperatingSystem actions. None embed the file path or range in the
        /// URL.
        /// </summary>
        public Uri GetFileBinaryContent { get { return new Uri(_baseUri, "OperatingSystem/GetFileBinaryContent"); } }
        public Uri GetFileBinaryContentUsingEncoding { get { return new Uri(_baseUri, "OperatingSystem/GetFileBinaryContentUsingEncoding"); } }
        public Uri GetFileBinaryChunk { get { return new Uri(_baseUri, "OperatingSystem/GetFileBinaryChunk"); } }
    }
}
