/*
 * Exposes Exchange Online, Office 365, Skype Online, partner billing and Azure resource operations
 * as HTTP endpoints, with each action forwarding its inputs unchanged to the same-named method on
 * the _service field and returning that method's result as the response. POST actions read exactly
 * one body object, since Web API binds at most one parameter from the body. That object is either
 * a bare credentials or settings object or an *Args wrapper whose fields are unpacked positionally
 * into the service call. The GET and PATCH actions take their arguments from route segments
 * instead. No action validates, catches or transforms anything, so exceptions thrown by _service
 * surface through the Web API error pipeline.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
	public partial class MicrosoftOnlineServicesController : global::System.Web.Http.ApiController
	{
		// generated methods
		[HttpPost()]
		[Route("GetTransportConfig")]
		public ExchangeOnlineTransportConfig GetTransportConfig([global::System.Web.Http.FromBody()] ExchangeOnlineCredentials credentials)
		{
			// The credentials object is the entire JSON body with no wrapper; if the body is empty
			// or cannot be bound, credentials arrives as null and is passed to _service as null.
			return _service.GetTransportConfig(credentials);
		}
		/// <summary>
		/// A void action like this one produces an empty success response (204 No Content) when
		/// _service returns without throwing.
		/// </summary>
		[HttpPost()]
		[Route("SetAlternateJournalingAddress")]
		public void SetAlternateJournalingAddress([global::System.Web.Http.FromBody()] SetAlternateJournalingAddressArgs body)
		{
			// If the request has no body, body is null, and reading body.credentials throws before
			// _service is reached; the same holds for every *Args action in this controller.
			_service.SetAlternateJournalingAddress(body.credentials, body.account);
		}
		/// <summary>
		/// Read operations such as this listing use POST because their input, including
		/// credentials, is bound from the request body.
		/// </summary>
		[HttpPost()]
		[Route("GetJournalingRules")]
		public List<ExchangeOnlineJournalingRule> GetJournalingRules([global::System.Web.Http.FromBody()] ExchangeOnlineCredentials credentials)
		{
			return _service.GetJournalingRules(credentials);
		}
		/// <summary>
		/// The order of [Route] and [HttpPost] varies between actions here, but attribute order has
		/// no effect on routing.
		/// </summary>
		[Route("GetJournalingRule")]
		[HttpPost()]
		public ExchangeOnlineJournalingRule GetJournalingRule([global::System.Web.Http.FromBody()] GetJournalingRuleArgs body)
		{
			// Whatever _service returns is serialized as is, so a null result reaches the caller
			// as a JSON null with a success status.
			return _service.GetJournalingRule(body.credentials, body.identity);
		}
		[HttpPost()]
		[Route("CreateJournalingRule")]
		public void CreateJournalingRule([global::System.Web.Http.FromBody()] CreateJournalingRuleArgs body)
		{
			// body.rule is forwarded exactly as deserialized, and none of its fields are checked
			// at this layer.
			_service.CreateJournalingRule(body.credentials, body.rule);
		}
		[Route("UpdateJournalingRule")]
		[HttpPost()]
		public void UpdateJournalingRule([global::System.Web.Http.FromBody()] UpdateJournalingRuleArgs body)
		{
			// Update takes identity separately from rule, so the rule being changed is named apart
			// from the new rule contents.
			_service.UpdateJournalingRule(body.credentials, body.identity, body.rule);
		}
		[Route("RemoveJournalingRule")]
		[HttpPost()]
		public void RemoveJournalingRule([global::System.Web.Http.FromBody()] RemoveJournalingRuleArgs body)
		{
			_service.RemoveJournalingRule(body.credentials, body.identity);
		}
		[Route("GetMailboxStatistics")]
		[HttpPost()]
		public ExchangeOnlineMailboxStatistics GetMailboxStatistics([global::System.Web.Http.FromBody()] GetMailboxStatisticsArgs body)
		{
			// Single-mailbox form; GetMailboxesStatistics below is the batch form.
			return _service.GetMailboxStatistics(body.credentials, body.identity);
		}
		[Route("GetMailboxesStatistics")]
		[HttpPost()]
		public ExchangeOnlineMailboxStatistics[] GetMailboxesStatistics([global::System.Web.Http.FromBody()] GetMailboxesStatisticsArgs body)
		{
			// identities is passed through untouched, so an empty or null collection reaches
			// _service unchanged, and the returned array is whatever _service builds.
			return _service.GetMailboxesStatistics(body.credentials, body.identities);
		}
		[HttpPost()]
		[Route("GetOutboundConnectorList")]
		public List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList([global::System.Web.Http.FromBody()] ExchangeOnlineCredentials credentials)
		{
			return _service.GetOutboundConnectorList(credentials);
		}
		[Route("GetOutboundConnector")]
		[HttpPost()]
		public ExchangeOnlineOutboundConnector GetOutboundConnector([global::System.Web.Http.FromBody()] GetOutboundConnectorArgs body)
		{
			return _service.GetOutboundConnector(body.credentials, body.identity);
		}
		[Route("SetOutboundConnector")]
		[HttpPost()]
		public void SetOutboundConnector([global::System.Web.Http.FromBody()] SetOutboundConnectorArgs body)
		{
			// Unlike UpdateJournalingRule, no separate identity is passed, so the connector to
			// change is described only by body.connector itself.
			_service.SetOutboundConnector(body.credentials, body.connector);
		}
		[Route("RemoveOutboundConnector")]
		[HttpPost()]
		public void RemoveOutboundConnector([global::System.Web.Http.FromBody()] RemoveOutboundConnectorArgs body)
		{
			_service.RemoveOutboundConnector(body.credentials, body.identity);
		}
		[Route("GetMobileDevices")]
		[HttpPost()]
		public ExchangeOnlineMobileDevice[] GetMobileDevices([global::System.Web.Http.FromBody()] GetMobileDevicesArgs body)
		{
			// Devices are listed by accountName, while the single-device actions that follow
			// address a device by body.id.
			return _service.GetMobileDevices(body.credentials, body.accountName);
		}
		[Route("GetMobileDevice")]
		[HttpPost()]
		public ExchangeOnlineMobileDevice GetMobileDevice([global::System.Web.Http.FromBody()] GetMobileDeviceArgs body)
		{
			return _service.GetMobileDevice(body.credentials, body.id);
		}
		[Route("WipeDataFromDevice")]
		[HttpPost()]
		public void WipeDataFromDevice([global::System.Web.Http.FromBody()] WipeDataFromDeviceArgs body)
		{
			// This action and CancelRemoteWipeRequest take the same id argument. The controller
			// keeps no state between requests, so any link between a wipe and its cancellation is
			// up to _service.
			_service.WipeDataFromDevice(body.credentials, body.id);
		}
		[Route("CancelRemoteWipeRequest")]
		[HttpPost()]
		public void CancelRemoteWipeRequest([global::System.Web.Http.FromBody()] CancelRemoteWipeRequestArgs body)
		{
			_service.CancelRemoteWipeRequest(body.credentials, body.id);
		}
		[HttpPost()]
		[Route("RemoveDevice")]
		public void RemoveDevice([global::System.Web.Http.FromBody()] RemoveDeviceArgs body)
		{
			_service.RemoveDevice(body.credentials, body.id);
		}
		[HttpPost()]
		[Route("GetMailboxStorageUsageDetailed")]
		public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed([global::System.Web.Http.FromBody()] GetMailboxStorageUsageDetailedArgs body)
		{
			// Four values go through positionally. A boolean or reference field missing from the
			// JSON arrives as its type's default, for example false for litigationHoldEnabled.
			return _service.GetMailboxStorageUsageDetailed(body.credentials, body.mailboxName, body.archiveDatabase, body.litigationHoldEnabled);
		}
		[HttpPost()]
		[Route("GetServiceInformationForTenant")]
		public ServiceInformationList GetServiceInformationForTenant([global::System.Web.Http.FromBody()] GetServiceInformationForTenantArgs body)
		{
			// From here on, tenants are identified by settings or o365Settings objects rather than
			// by ExchangeOnlineCredentials.
			return _service.GetServiceInformationForTenant(body.settings, body.locale);
		}
		[HttpPost()]
		[Route("GetEventsForTenant")]
		public TenantDomainEventList GetEventsForTenant([global::System.Web.Http.FromBody()] GetEventsForTenantArgs body)
		{
			// pastDays is forwarded without bounds: a body with pastDays 7 reaches _service as 7,
			// and zero or negative values are not rejected here.
			return _service.GetEventsForTenant(body.settings, body.eventTypes, body.pastDays, body.locale);
		}
		[Route("GetO365OneDrivesInfo")]
		[HttpPost()]
		public List<O365OneDriveInfo> GetO365OneDrivesInfo([global::System.Web.Http.FromBody()] GetO365OneDrivesInfoArgs body)
		{
			// usersPrincipalNames is forwarded as one collection, so a single request covers many
			// users.
			return _service.GetO365OneDrivesInfo(body.o365Settings, body.usersPrincipalNames);
		}
		[HttpPost()]
		[Route("GetUserPasswordExpiryInfo")]
		public MsolUserPasswordExpiryInfo GetUserPasswordExpiryInfo([global::System.Web.Http.FromBody()] GetUserPasswordExpiryInfoArgs body)
		{
			return _service.GetUserPasswordExpiryInfo(body.o365Settings, body.userPrincipalName);
		}
		[Route("GetO365OneDrivesInfoWithItemsNumber")]
		[HttpPost()]
		public List<O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber([global::System.Web.Http.FromBody()] GetO365OneDrivesInfoWithItemsNumberArgs body)
		{
			// Takes the same inputs as GetO365OneDrivesInfo; only the service method called
			// differs.
			return _service.GetO365OneDrivesInfoWithItemsNumber(body.o365Settings, body.usersPrincipalNames);
		}
		/// <summary>
		/// A parameterless GET, so nothing tenant-specific comes from the request, and the result
		/// depends only on what _service holds.
		/// </summary>
		[Route("GetPartnerPasswordExpiryInfo")]
		[HttpGet()]
		public MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo()
		{
			return _service.GetPartnerPasswordExpiryInfo();
		}
		[Route("OrgAdminImpersonationAssignmentIfNotYet")]
		[HttpPost()]
		public bool OrgAdminImpersonationAssignmentIfNotYet([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			// The whole body is the OrganizationO365Settings object, and the bool result is
			// written as JSON true or false.
			return _service.OrgAdminImpersonationAssignmentIfNotYet(o365Settings);
		}
		[Route("O365UserHasMailbox")]
		[HttpPost()]
		public bool O365UserHasMailbox([global::System.Web.Http.FromBody()] O365UserHasMailboxArgs body)
		{
			return _service.O365UserHasMailbox(body.o365Settings, body.userPrincipalName);
		}
		[Route("CheckO365UserAvailability")]
		[HttpPost()]
		public bool CheckO365UserAvailability([global::System.Web.Http.FromBody()] CheckO365UserAvailabilityArgs body)
		{
			// Takes the same two inputs as O365UserHasMailbox but calls a different service
			// method.
			return _service.CheckO365UserAvailability(body.o365Settings, body.userPrincipalName);
		}
		[Route("GetAzureRateCard")]
		[HttpPost()]
		public RateCard GetAzureRateCard([global::System.Web.Http.FromBody()] GetAzureRateCardArgs body)
		{
			// The rate card lookup takes only currency and region, with no tenant settings or
			// credentials.
			return _service.GetAzureRateCard(body.currency, body.region);
		}
		[HttpPost()]
		[Route("GetAzureUtilizationRecords")]
		public UtilizationRecord[] GetAzureUtilizationRecords([global::System.Web.Http.FromBody()] GetAzureUtilizationRecordsArgs body)
		{
			// startTimeUtc and endTimeUtc are passed unchanged, so their order, span and
			// granularity are not checked here.
			return _service.GetAzureUtilizationRecords(body.customerId, body.subscriptionId, body.startTimeUtc, body.endTimeUtc, body.granularity);
		}
		/// <summary>
		/// Both values come from URL segments. For example, a path ending in
		/// GetAzurePlanSubscriptions/abc/def calls _service with customerId "abc" and
		/// subscriptionId "def"; a path missing either segment does not match this route.
		/// </summary>
		[Route("GetAzurePlanSubscriptions/{customerId}/{subscriptionId}")]
		[HttpGet()]
		public string[] GetAzurePlanSubscriptions(string customerId, string subscriptionId)
		{
			return _service.GetAzurePlanSubscriptions(customerId, subscriptionId);
		}
		[HttpPost()]
		[Route("GetAzurePlanUtilizationRecords")]
		public UtilizationRecordAzurePlan[] GetAzurePlanUtilizationRecords([global::System.Web.Http.FromBody()] GetAzurePlanUtilizationRecordsArgs body)
		{
			// period and currency are forwarded as bound from the body, with no parsing at this
			// layer.
			return _service.GetAzurePlanUtilizationRecords(body.customerId, body.currency, body.period);
		}
		[Route("GetCustomerSubscription/{customerId}/{subscriptionId}")]
		[HttpGet()]
		public Subscription GetCustomerSubscription(string customerId, string subscriptionId)
		{
			return _service.GetCustomerSubscription(customerId, subscriptionId);
		}
		/// <summary>
		/// Every argument is in the route and none is in the body, so newFriendlyName must fit in a
		/// single URL segment; an unencoded '/' in the name splits the path, and the route no
		/// longer matches.
		/// </summary>
		[Route("UpdateSubscriptionFriendlyName/{customerId}/{subscriptionId}/{newFriendlyName}")]
		[HttpPatch()]
		public void UpdateSubscriptionFriendlyName(string customerId, string subscriptionId, string newFriendlyName)
		{
			_service.UpdateSubscriptionFriendlyName(customerId, subscriptionId, newFriendlyName);
		}
		[Route("GetPartnerBillingProfile")]
		[HttpGet()]
		public PartnerBillingProfile GetPartnerBillingProfile()
		{
			// A parameterless GET like GetPartnerPasswordExpiryInfo, with no request input
			// reaching _service.
			return _service.GetPartnerBillingProfile();
		}
		[HttpPost()]
		[Route("UpdateSubscriptionSecurityPolicy")]
		public void UpdateSubscriptionSecurityPolicy([global::System.Web.Http.FromBody()] UpdateSubscriptionSecurityPolicyArgs body)
		{
			// These subscription actions read body.orgSettings where others read o365Settings; in
			// both cases it is passed as the first argument.
			_service.UpdateSubscriptionSecurityPolicy(body.orgSettings, body.securityPolicy);
		}
		[Route("IsAssignApiAppWithRoleToSubscription")]
		[HttpPost()]
		public bool IsAssignApiAppWithRoleToSubscription([global::System.Web.Http.FromBody()] IsAssignApiAppWithRoleToSubscriptionArgs body)
		{
			return _service.IsAssignApiAppWithRoleToSubscription(body.orgSettings, body.role);
		}
		[Route("CheckAdminCredentials")]
		[HttpPost()]
		public BoolResult CheckAdminCredentials([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			// Unlike the plain bool actions, this returns the BoolResult object produced by
			// _service as is.
			return _service.CheckAdminCredentials(o365Settings);
		}
		[Route("GetSecurityPolicy")]
		[HttpPost()]
		public SecurityPolicy GetSecurityPolicy([global::System.Web.Http.FromBody()] GetSecurityPolicyArgs body)
		{
			return _service.GetSecurityPolicy(body.orgSettings, body.subscriptionId);
		}
		[HttpPost()]
		[Route("CreateCSPBillingUsageApplicationForTenant")]
		public Nullable<Guid> CreateCSPBillingUsageApplicationForTenant([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			// Nullable<Guid> lets _service return no identifier, and a null result is serialized
			// as JSON null with a success status.
			return _service.CreateCSPBillingUsageApplicationForTenant(o365Settings);
		}
		[Route("AssignSubscriptionsContributorRoleToTenantAdmin")]
		[HttpPost()]
		public BoolResult AssignSubscriptionsContributorRoleToTenantAdmin([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			return _service.AssignSubscriptionsContributorRoleToTenantAdmin(o365Settings);
		}
		[HttpPost()]
		[Route("RemoveCSPBillingUsageApplicationFromTenant")]
		public BoolResult RemoveCSPBillingUsageApplicationFromTenant([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			// Pairs with CreateCSPBillingUsageApplicationForTenant, taking the same bare settings
			// body.
			return _service.RemoveCSPBillingUsageApplicationFromTenant(o365Settings);
		}
		[HttpPost()]
		[Route("SetMailboxSignature")]
		public void SetMailboxSignature([global::System.Web.Http.FromBody()] SetMailboxSignatureArgs body)
		{
			// The argument order differs from the other Exchange actions: identity and both
			// signature forms come first and credentials last, so this line must follow the
			// _service parameter order, not the pattern of its neighbours.
			_service.SetMailboxSignature(body.identity, body.signatureHtml, body.signatureText, body.credentials);
		}
		[HttpPost()]
		[Route("GetSkypeOnlineUsers")]
		public SkypeOnlineUser[] GetSkypeOnlineUsers([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			return _service.GetSkypeOnlineUsers(o365Settings);
		}
		[HttpPost()]
		[Route("GetSkypeOnlineUser")]
		public SkypeOnlineUser[] GetSkypeOnlineUser([global::System.Web.Http.FromBody()] GetSkypeOnlineUserArgs body)
		{
			// Returns an array even though it looks up one user; both userPrincipalName and
			// objectId are forwarded, and which one is used is left to _service.
			return _service.GetSkypeOnlineUser(body.o365Settings, body.userPrincipalName, body.objectId);
		}
		[Route("SetSkypeOnlineUserPlan")]
		[HttpPost()]
		public BoolResult SetSkypeOnlineUserPlan([global::System.Web.Http.FromBody()] SetSkypeOnlineUserPlanArgs body)
		{
			// Five values go through positionally, and organizationId and azureObjectId are
			// forwarded alongside the principal name.
			return _service.SetSkypeOnlineUserPlan(body.o365Settings, body.organizationId, body.userPrincipalName, body.azureObjectId, body.plan);
		}
		[Route("GetSkypeOnlinePolicyList")]
		[HttpPost()]
		public string[] GetSkypeOnlinePolicyList([global::System.Web.Http.FromBody()] GetSkypeOnlinePolicyListArgs body)
		{
			// type and name are forwarded together as the two filters for the policy list.
			return _service.GetSkypeOnlinePolicyList(body.o365Settings, body.type, body.name);
		}
		[HttpPost()]
		[Route("GetSkypeOnlineUserGeneralSettings")]
		public SkypeOnlineUser GetSkypeOnlineUserGeneralSettings([global::System.Web.Http.FromBody()] GetSkypeOnlineUserGeneralSettingsArgs body)
		{
			return _service.GetSkypeOnlineUserGeneralSettings(body.o365Settings, body.organizationId, body.userPrincipalName, body.azureObjectId);
		}
		[HttpPost()]
		[Route("GetFederationSettings")]
		public TenantFederationSettings GetFederationSettings([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			return _service.GetFederationSettings(o365Settings);
		}
		[Route("SetFederationSettings")]
		[HttpPost()]
		public TenantFederationSettings SetFederationSettings([global::System.Web.Http.FromBody()] SetFederationSettingsArgs body)
		{
			// Returns _service's result, not body.federationSettings directly, so the caller sees
			// what the service produced.
			return _service.SetFederationSettings(body.o365Settings, body.federationSettings);
		}
		[HttpPost()]
		[Route("SetFederationExternalAccessType")]
		public FederationDomain[] SetFederationExternalAccessType([global::System.Web.Http.FromBody()] SetFederationExternalAccessTypeArgs body)
		{
			// Like the domain actions below, this returns the FederationDomain array from
			// _service, so the caller receives a result in the same request.
			return _service.SetFederationExternalAccessType(body.o365Settings, body.accessType);
		}
		[Route("SetFederationAllowPublicUsers")]
		[HttpPost()]
		public void SetFederationAllowPublicUsers([global::System.Web.Http.FromBody()] SetFederationAllowPublicUsersArgs body)
		{
			// allowPublicUsers is a body field, so when it is missing from the JSON it binds to
			// its default value.
			_service.SetFederationAllowPublicUsers(body.o365Settings, body.allowPublicUsers);
		}
		[Route("GetFederationDomains")]
		[HttpPost()]
		public FederationDomain[] GetFederationDomains([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			return _service.GetFederationDomains(o365Settings);
		}
		[Route("AddFederationDomain")]
		[HttpPost()]
		public FederationDomain[] AddFederationDomain([global::System.Web.Http.FromBody()] AddFederationDomainArgs body)
		{
			return _service.AddFederationDomain(body.o365Settings, body.domainName);
		}
		[HttpPost()]
		[Route("RemoveFederationDomain")]
		public FederationDomain[] RemoveFederationDomain([global::System.Web.Http.FromBody()] RemoveFederationDomainArgs body)
		{
			// Removal reads body.domain, while addition reads body.domainName; the field names
			// differ between the two wrappers.
			return _service.RemoveFederationDomain(body.o365Settings, body.domain);
		}
		[Route("ChangeFederationDomain")]
		[HttpPost()]
		public FederationDomain[] ChangeFederationDomain([global::System.Web.Http.FromBody()] ChangeFederationDomainArgs body)
		{
			// domainOld, domainNew and status travel in one call, so the change is a single
			// _service call at this layer, not a remove followed by an add.
			return _service.ChangeFederationDomain(body.o365Settings, body.domainOld, body.domainNew, body.status);
		}
		[HttpPost()]
		[Route("CreateAzureADDomainService")]
		public void CreateAzureADDomainService([global::System.Web.Http.FromBody()] CreateAzureADDomainServiceArgs body)
		{
			// Ten values go through positionally, and several of them are names or address ranges
			// of the same kind, so their order here must match the _service parameters field by
			// field.
			_service.CreateAzureADDomainService(body.o365Settings, body.azureLocation, body.managedDomain, body.resourceGroupName, body.virtualNetworkName, body.virtualNetworkAddressSpace, body.domainServiceSubnetName, body.workloadSubnetName, body.domainServiceSubnetAddressRange, body.workloadSubnetAddressRange);
		}
		[Route("UpdateDistributionGroupMembers")]
		[HttpPost()]
		public void UpdateDistributionGroupMembers([global::System.Web.Http.FromBody()] UpdateDistributionGroupMembersArgs body)
		{
			// This action uses body.credentials like the Exchange actions above; members and
			// updateType are forwarded unchanged.
			_service.UpdateDistributionGroupMembers(body.credentials, body.identity, body.members, body.updateType);
		}
		[HttpPost()]
		[Route("RemoveAzureADDomainService")]
		public void RemoveAzureADDomainService([global::System.Web.Http.FromBody()] RemoveAzureADDomainServiceArgs body)
		{
			// removeVirtualNetworkAndResourceGroup is forwarded as given, so a body that omits it
			// binds the default value.
			_service.RemoveAzureADDomainService(body.o365Settings, body.removeVirtualNetworkAndResourceGroup);
		}
		[Route("GetAzureDomainServiceLocations")]
		[HttpPost()]
		public AzureLocation[] GetAzureDomainServiceLocations([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			return _service.GetAzureDomainServiceLocations(o365Settings);
		}
		[Route("GetAzureLocationsForResourceType")]
		[HttpPost()]
		public AzureLocation[] GetAzureLocationsForResourceType([global::System.Web.Http.FromBody()] GetAzureLocationsForResourceTypeArgs body)
		{
			// providerNameSpace and resourceTypeName are passed together to choose which resource
			// type's locations are listed.
			return _service.GetAzureLocationsForResourceType(body.o365Settings, body.providerNameSpace, body.resourceTypeName);
		}
		[Route("GetAzureResourceGroups")]
		[HttpPost()]
		public AzureResourceGroup[] GetAzureResourceGroups([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			return _service.GetAzureResourceGroups(o365Settings);
		}
		[Route("GetAzureVirtualNetworks")]
		[HttpPost()]
		public AzureVirtualNetwork[] GetAzureVirtualNetworks([global::System.Web.Http.FromBody()] GetAzureVirtualNetworksArgs body)
		{
			// resourceGroupName scopes the virtual network listing to a single resource group.
			return _service.GetAzureVirtualNetworks(body.o365Settings, body.resourceGroupName);
		}
		[HttpPost()]
		[Route("GetAzureADDomainService")]
		public AzureResource GetAzureADDomainService([global::System.Web.Http.FromBody()] OrganizationO365Settings o365Settings)
		{
			return _service.GetAzureADDomainService(o365Settings);
		}
		[Route("GetAzureOmsWorkspaceSharedKeys")]
		[HttpPost()]
		public AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys([global::System.Web.Http.FromBody()] GetAzureOmsWorkspaceSharedKeysArgs body)
		{
			// The shared keys returned by _service are written straight into the HTTP response
			// body.
			return _service.GetAzureOmsWorkspaceSharedKeys(body.o365Settings, body.resourceGroupName, body.workspaceName);
		}
		[Route("SetupAzureOmsWorkspaceEventLog")]
		[HttpPost()]
		public void SetupAzureOmsWorkspaceEventLog([global::System.Web.Http.FromBody()] SetupAzureOmsWorkspaceEventLogArgs body)
		{
			// body.on is forwarded with eventLog, and the pair selects which log the setting
			// applies to.
			_service.SetupAzureOmsWorkspaceEventLog(body.o365Settings, body.resourceGroupName, body.workspaceName, body.eventLog, body.on);
		}
		[Route("CreateOrUpdateAzureOMSWorkspace")]
		[HttpPost()]
		public AzureOMSWorkspace CreateOrUpdateAzureOMSWorkspace([global::System.Web.Http.FromBody()] CreateOrUpdateAzureOMSWorkspaceArgs body)
		{
			// retentionInDays, skuName and windowsEventLogNames pass through with no range or
			// value checks at this layer.
			return _service.CreateOrUpdateAzureOMSWorkspace(body.o365Settings, body.resourceGroupName, body.workspaceName, body.azureLocation, body.retentionInDays, body.windowsEventLogNames, body.skuName);
		}
		[Route("RemoveAzureOMSWorkspace")]
		[HttpPost()]
		public void RemoveAzureOMSWorkspace([global::System.Web.Http.FromBody()] RemoveAzureOMSWorkspaceArgs body)
		{
			// Takes the same resourceGroupName and workspaceName pair as the create and shared-key
			// actions.
			_service.RemoveAzureOMSWorkspace(body.o365Settings, body.resourceGroupName, body.workspaceName);
		}
	}
}
