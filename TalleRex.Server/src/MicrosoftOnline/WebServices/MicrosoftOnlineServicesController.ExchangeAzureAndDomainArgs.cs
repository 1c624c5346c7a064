/*
 * Defines the request bodies for the controller's Exchange Online, Office 365, Azure, Security
 * Center, Skype and OMS calls as nested classes of the partial controller. Most classes put a
 * credentials or organization settings object first, followed by the values that name or describe
 * the target. Web API binds at most one action parameter from the request body, so each class
 * gathers all inputs of one call into a single body object. The [FromBody] mark on each type makes
 * parameters of that type bind from the body without a per-parameter attribute. The classes hold
 * data only and share no state.
 */
namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
	using System;
	using System.Net.Http;
	using System.Net.Http.Headers;
	using System.Web.Http;
	using System.Xml.Serialization;
	using Common;
	using HostedSolution;
	using Providers.Common;
	using ExchangeOnlineServices;
	using TalleRex.Providers.MicrosoftOnlineServices;
	using TalleRex.Providers.Base.Common.Enums;
	using TalleRex.Providers.MicrosoftOnlineServices;
	using TalleRex.Providers.HostedSolution;
	using TalleRex.Providers.ExchangeOnlineServices;
	using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
	using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
	using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
	using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
	using TalleRex.Providers.MicrosoftOnlineServices.Office365;
	using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
	using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
	using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
	using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;

	public partial class MicrosoftOnlineServicesController : ApiController
	{
		#region Exchange Online
		/// <summary>
		/// Public fields and auto-properties are both filled by the body formatter, so either form
		/// binds. A reference member missing from the body keeps its default of null, and nothing
		/// in these classes checks for that.
		/// </summary>
		[FromBody]
		public class SetAlternateJournalingAddressArgs
		{
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineAccount account;
		}

		/// <summary>
		/// The identity string is passed through as sent. An absent or empty value reaches the
		/// action unchanged, because no member here validates it.
		/// </summary>
		[FromBody]
		public class GetJournalingRuleArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string identity { get; set; }
		}

		[FromBody]
		public class CreateJournalingRuleArgs
		{
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineJournalingRule rule;
		}

		/// <summary>
		/// The body carries the identity of the existing rule separately from the rule object. This
		/// lets the body name what to change apart from the values to apply.
		/// </summary>
		[FromBody]
		public class UpdateJournalingRuleArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string identity { get; set; }

			public ExchangeOnlineJournalingRule rule;
		}

		[FromBody]
		public class RemoveJournalingRuleArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string identity { get; set; }
		}
		
		[FromBody]
		public class GetMailboxStatisticsArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string identity { get; set; }
		}

		/// <summary>
		/// identities binds from a JSON array. An empty array arrives as an empty string array,
		/// while an omitted member arrives as null.
		/// </summary>
		[FromBody]
		public class GetMailboxesStatisticsArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string[] identities { get; set; }
		}

		[FromBody]
		public class GetOutboundConnectorArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string identity { get; set; }
		}

		[FromBody]
		public class SetOutboundConnectorArgs
		{
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineOutboundConnector connector;
		}

		[FromBody]
		public class RemoveOutboundConnectorArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string identity { get; set; }
		}

		[FromBody]
		public class GetMobileDevicesArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string accountName { get; set; }
		}

		[FromBody]
		public class GetMobileDeviceArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string id { get; set; }
		}

		/// <summary>
		/// Same shape as the mobile device lookup and the remote-wipe cancel classes: credentials
		/// plus one device id string.
		/// </summary>
		[FromBody]
		public class WipeDataFromDeviceArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string id { get; set; }
		}

		[FromBody]
		public class CancelRemoteWipeRequestArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string id { get; set; }
		}

		[FromBody]
		public class RemoveDeviceArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string id { get; set; }
		}
		
		/// <summary>
		/// litigationHoldEnabled is a bool field, so a body that omits it binds as false rather
		/// than failing.
		/// </summary>
		[FromBody]
		public class GetMailboxStorageUsageDetailedArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string mailboxName { get; set; }

			public bool litigationHoldEnabled;

            public string archiveDatabase { get; set; }
		}
		#endregion
		#region Common
		[FromBody]
        public class GetServiceInformationForTenantArgs
		{
			public OrganizationO365Settings settings;

			public string locale { get; set; }
		}

		/// <summary>
		/// pastDays is an int field and binds as 0 when omitted. eventTypes and locale are
		/// reference members and stay null. Nothing here limits pastDays to a positive range.
		/// </summary>
		[FromBody]
        public class GetEventsForTenantArgs
		{
			public OrganizationO365Settings settings;

            public EventType[] eventTypes { get; set; }

            public string locale { get; set; }

            public int pastDays;
		}

		/// <summary>
		/// Has the same members as the items-number variant below; only the action that receives it
		/// differs.
		/// </summary>
		[FromBody]
		public class GetO365OneDrivesInfoArgs
		{
			public OrganizationO365Settings o365Settings;

			public string[] usersPrincipalNames { get; set; }
		}

		[FromBody]
		public class GetUserPasswordExpiryInfoArgs
		{
			public OrganizationO365Settings o365Settings;

			public string userPrincipalName { get; set; }
		}

		[FromBody]
		public class GetO365OneDrivesInfoWithItemsNumberArgs
		{
			public OrganizationO365Settings o365Settings;

			public string[] usersPrincipalNames { get; set; }
		}

		[FromBody]
		public class O365UserHasMailboxArgs
		{
			public OrganizationO365Settings o365Settings;

			public string userPrincipalName { get; set; }
		}

		[FromBody]
		public class CheckO365UserAvailabilityArgs
		{
			public OrganizationO365Settings o365Settings;

			public string userPrincipalName { get; set; }
		}
		#endregion
		#region Azure
        [FromBody]
		public class GetAzureRateCardArgs
		{
			public string currency { get; set; }

			public string region { get; set; }
		}

		/// <summary>
		/// startTimeUtc and endTimeUtc are DateTime fields and bind as DateTime.MinValue when
		/// omitted. Nothing here checks that start precedes end. Despite the suffix, the DateTime
		/// Kind comes from the text sent, not from this class.
		/// </summary>
		[FromBody]
		public class GetAzureUtilizationRecordsArgs
		{
			public DateTime startTimeUtc;

			public DateTime endTimeUtc;

			public string customerId { get; set; }

			public string subscriptionId { get; set; }

			public UtilizationGranularity granularity { get; set; }
		}

		/// <summary>
		/// Unlike the classes above, this one carries no credential or settings object, only a
		/// customer id, a currency and a period.
		/// </summary>
		[FromBody]
		public class GetAzurePlanUtilizationRecordsArgs
		{
			public string customerId { get; set; }

			public string currency { get; set; }

			public AzurePlanInvoicePeriod period { get; set; }
		}
		#endregion
		#region Security Center
		/// <summary>
		/// The settings member is named orgSettings here, whereas most other classes use
		/// o365Settings. A client must send the key that matches this class, or the settings bind
		/// as null.
		/// </summary>
		[FromBody]
		public class UpdateSubscriptionSecurityPolicyArgs
		{
			public OrganizationO365Settings orgSettings;

			public SecurityPolicy securityPolicy;
		}

		/// <summary>
		/// role is a free string; no enum or check restricts its value here.
		/// </summary>
		[FromBody]
		public class IsAssignApiAppWithRoleToSubscriptionArgs
		{
			public OrganizationO365Settings orgSettings;

			public string role { get; set; }
		}

		[FromBody]
		public class GetSecurityPolicyArgs
		{
			public OrganizationO365Settings orgSettings;

			public string subscriptionId { get; set; }
		}
		#endregion
		#region Skype
		[FromBody]
		public class SetMailboxSignatureArgs
		{
			public ExchangeOnlineCredentials credentials;

			public string identity { get; set; }

			public string signatureHtml { get; set; }

			public string signatureText { get; set; }
		}

		/// <summary>
		/// Carries both userPrincipalName and objectId. The class requires neither, so a caller may
		/// send one, both or none.
		/// </summary>
		[FromBody]
		public class GetSkypeOnlineUserArgs
		{
			public OrganizationO365Settings o365Settings;

			public string userPrincipalName { get; set; }

			public string objectId { get; set; }
		}

		/// <summary>
		/// plan is a public field, while the identifying values are properties; all five bind by
		/// member name from the same body.
		/// </summary>
		[FromBody]
		public class SetSkypeOnlineUserPlanArgs
		{
			public OrganizationO365Settings o365Settings;

			public SkypeOnlineUserPlan plan;

			public string organizationId { get; set; }

			public string userPrincipalName { get; set; }

			public string azureObjectId { get; set; }
		}

		[FromBody]
		public class GetSkypeOnlinePolicyListArgs
		{
			public OrganizationO365Settings o365Settings;

			public LyncPolicyType type { get; set; }

			public string name { get; set; }
		}

		[FromBody]
		public class GetSkypeOnlineUserGeneralSettingsArgs
		{
			public OrganizationO365Settings o365Settings;

			public string organizationId { get; set; }

			public string userPrincipalName { get; set; }

			public string azureObjectId { get; set; }
		}

		/// <summary>
		/// federationSettings is sent as one object, whereas the classes below each change one
		/// federation value on its own.
		/// </summary>
		[FromBody]
		public class SetFederationSettingsArgs
		{
			public OrganizationO365Settings o365Settings;

			public TenantFederationSettings federationSettings;
		}

		[FromBody]
		public class SetFederationExternalAccessTypeArgs
		{
			public OrganizationO365Settings o365Settings;

			public FederationExternalAccessType accessType { get; set; }
		}

		/// <summary>
		/// allowPublicUsers is a bool field. Omitting it is indistinguishable from sending false.
		/// </summary>
		[FromBody]
		public class SetFederationAllowPublicUsersArgs
		{
			public OrganizationO365Settings o365Settings;

			public bool allowPublicUsers;
		}

		[FromBody]
		public class AddFederationDomainArgs
		{
			public OrganizationO365Settings o365Settings;

			public string domainName { get; set; }
		}

		/// <summary>
		/// Removal takes a whole FederationDomain object, whereas adding a domain takes only its
		/// name string.
		/// </summary>
		[FromBody]
		public class RemoveFederationDomainArgs
		{
			public OrganizationO365Settings o365Settings;

			public FederationDomain domain;
		}

		/// <summary>
		/// Pairs the old and new domain names with a status value. An omitted status binds as the
		/// enum's zero value.
		/// </summary>
		[FromBody]
		public class ChangeFederationDomainArgs
		{
			public OrganizationO365Settings o365Settings;

			public string domainOld { get; set; }

			public string domainNew { get; set; }

			public DomainStatus status { get; set; }
		}
		#endregion
		#region Azure AD
		/// <summary>
		/// Network address spaces and subnet ranges are plain strings. No format or overlap check
		/// happens in this class.
		/// </summary>
		[FromBody]
		public class CreateAzureADDomainServiceArgs
        {
            public OrganizationO365Settings o365Settings;

            public string azureLocation { get; set; }

            public string managedDomain { get; set; }

            public string resourceGroupName { get; set; }

            public string virtualNetworkName { get; set; }

            public string virtualNetworkAddressSpace { get; set; }

            public string domainServiceSubnetName { get; set; }

            public string workloadSubnetName { get; set; }

            public string domainServiceSubnetAddressRange { get; set; }

            public string workloadSubnetAddressRange { get; set; }
        }

        /// <summary>
        /// members and updateType travel together in one body. The members array may arrive empty
        /// or null.
        /// </summary>
        [FromBody]
        public class UpdateDistributionGroupMembersArgs
        {
            public ExchangeOnlineCredentials credentials;

            public string identity { get; set; }

            public ExchangeOnlineAccount[] members { get; set; }

            public UpdateType updateType { get; set; }
        }

        /// <summary>
        /// removeVirtualNetworkAndResourceGroup is a bool field, so an omitted value binds as
        /// false.
        /// </summary>
        [FromBody]
        public class RemoveAzureADDomainServiceArgs
        {
            public OrganizationO365Settings o365Settings;

			public bool removeVirtualNetworkAndResourceGroup;
        }

        /// <summary>
        /// Both the provider namespace and the resource type name are free strings with no
        /// validation here.
        /// </summary>
        [FromBody]
        public class GetAzureLocationsForResourceTypeArgs
        {
            public OrganizationO365Settings o365Settings;

			public string providerNameSpace { get; set; }

			public string resourceTypeName { get; set; }
        }

        [FromBody]
        public class GetAzureVirtualNetworksArgs
        {
            public OrganizationO365Settings o365Settings;

			public string resourceGroupName { get; set; }
        }
		#endregion
		#region OMS
		[FromBody]
		public class GetAzureOmsWorkspaceSharedKeysArgs
		{
			public OrganizationO365Settings o365Settings;

			public string resourceGroupName { get; set; }

			public string workspaceName { get; set; }
		}

		/// <summary>
		/// on is a bool field, so a body that omits it binds as false.
		/// </summary>
		[FromBody]
		public class SetupAzureOmsWorkspaceEventLogArgs
		{
			public OrganizationO365Settings o365Settings;

			public string resourceGroupName { get; set; }

			public string workspaceName { get; set; }

			public string eventLog { get; set; }

			public bool on;
		}

		/// <summary>
		/// retentionInDays binds as 0 when omitted, and skuName binds as the enum's zero value.
		/// windowsEventLogNames may be null or empty.
		/// </summary>
		[FromBody]
		public class CreateOrUpdateAzureOMSWorkspaceArgs
		{
			public OrganizationO365Settings o365Settings;

			public string resourceGroupName { get; set; }

			public string workspaceName { get; set; }

            public string azureLocation { get; set; }

			public int retentionInDays;

			public string[] windowsEventLogNames { get; set; }

            public SkuNameEnum skuName { get; set; }
		}

		[FromBody]
		public class RemoveAzureOMSWorkspaceArgs
		{
			public OrganizationO365Settings o365Settings;

			public string resourceGroupName { get; set; }

			public string workspaceName { get; set; }
		}
		
		#endregion
		#region Azure Monitor
		#endregion
		#region SharePoint
		#endregion
		#region Resources
		#endregion
		#region Office 365
		/// <summary>
		/// Like the other Office 365 domain classes, this one pairs orgSettings with a domainName
		/// string.
		/// </summary>
		[FromBody]
		public class AddO365DomainArgs
		{
			public OrganizationO365Settings orgSettings;

			public string domainName { get; set; }
		}

		/// <summary>
		/// An omitted type binds as the zero value of MosDomainTypes.
		/// </summary>
		[FromBody]
		public class ChangeO365DomainTypeArgs
		{
			public OrganizationO365Settings orgSettings;

			public string domainName { get; set; }

			public MosDomainTypes type { get; set; }
		}

		[FromBody]
		public class GetO365DomainArgs
		{
			public OrganizationO365Settings orgSettings;

			public string domainName { get; set; }
		}

		[FromBody]
		public class GetO365DomainVerificationDnsArgs
		{
			public OrganizationO365Settings orgSettings;

			public string domainName { get; set; }
		}

		[FromBody]
		public class VerifyO365DomainArgs
		{
			public OrganizationO365Settings orgSettings;

			public string domainName { get; set; }
		}

		/// <summary>
		/// Carries principal name and Azure object id for both the user and the manager, plus the
		/// organizationUser object. passwordNeverExpired binds as false when omitted.
		/// </summary>
		[FromBody]
		public class CreateO365UserArgs
		{
			public OrganizationO365Settings orgSettings;

			public string userPrincipalName { get; set; }

			public string azureObjectId { get; set; }

			public bool passwordNeverExpired;

			public string orgDistinguishedName { get; set; }

			public string managerPrincipalName { get; set; }

			public string managerAzureObjectId { get; set; }

			public OrganizationUser organizationUser;
		}

		/// <summary>
		/// passwordNeverExpired binds as false when omitted. country is a free string with no
		/// format check here.
		/// </summary>
		[FromBody]
		public class CreateUserInAADArgs
		{			
			public OrganizationO365Settings orgSettings;

			public string userPrincipalName { get; set; }

			public bool passwordNeverExpired;

			public string country { get; set; }
		}

		/// <summary>
		/// Unlike its neighbours, this class has no settings object, only a tenant id and a
		/// deltaUrl. tenantId is a Guid field and keeps its default when omitted, and deltaUrl may
		/// be null.
		/// </summary>
		[FromBody]
		public class GetAADUsersArgs
		{
			public string deltaUrl { get; set; }

			public Guid tenantId;
		}

		[FromBody]
		public class GetAADUserArgs
		{
			public OrganizationO365Settings o365Settings;

			public string userPrincipalName { get; set; }
		}

		/// <summary>
		/// propertyName is chosen by the caller, and the date value is a DateTime field that binds
		/// as DateTime.MinValue when omitted.
		/// </summary>
		[FromBody]
		public class SetAADUserDatePropertyArgs
		{
			public OrganizationO365Settings o365Settings;

			public string userPrincipalName { get; set; }
			
			public string propertyName { get; set; }

			public DateTime value;
		}
		#endregion
	}
}
