/*
 * Defines the request body shapes for this controller's Web API actions: Office 365 users,
 * domains, licenses, subscriptions, roles and groups first, then Exchange Online mailboxes and
 * distribution groups. Each nested class is a plain container with no behaviour, filled from the
 * JSON body when an action takes it as a parameter. The Office 365 classes pair a target (user,
 * domain, offer, group) with the organization's Office 365 settings. The mailbox classes pair a
 * mailbox or identity with Exchange Online credentials. Member names are the wire contract, so
 * callers must send matching keys.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using TalleRex.Providers.Base;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
	public partial class MicrosoftOnlineServicesController : ApiController
	{
		
		#region Requests implementation
		/// <summary>
		/// The attribute is on the type rather than on a parameter, so any action parameter of this
		/// type binds from the request body without its own attribute. The same holds for every
		/// class below.
		/// </summary>
		[FromBody]
		public class RemoveO365UserArgs
		{
			/// <summary>
			/// Public fields and auto-properties are mixed here and in every class below. The body
			/// binder fills both kinds, so swapping one for the other keeps the contract, but
			/// renaming a member changes the key callers must send.
			/// </summary>
			public string userPrincipalName { get; set; }
			public string azureObjectId { get; set; }
			/// <summary>
			/// The settings member is orgSettings here but o365Settings or settings in other
			/// classes. Each name is its own JSON key, so a caller must use the one the target
			/// class declares.
			/// </summary>
			public OrganizationO365Settings orgSettings;
		}
		
		[FromBody]
		public class RemoveO365DomainArgs
		{
			public string domainName { get; set; }
			public OrganizationO365Settings orgSettings;
		}
		
		[FromBody]
		public class SetO365UserPasswordArgs
		{
			public string userPrincipalName { get; set; }
			public string password { get; set; }
			public OrganizationO365Settings orgSettings;
			public string azureObjectId { get; set; }
		}
		
		[FromBody]
		public class SetO365UserEnablingArgs
		{
			public string userPrincipalName { get; set; }
			/// <summary>
			/// If the body omits this flag it stays false, exactly as if false had been sent;
			/// nothing here lets the handler tell the two cases apart.
			/// </summary>
			public bool isEnable;
			public OrganizationO365Settings orgSettings;
			public string azureObjectId { get; set; }
		}
		
		[FromBody]
		public class SetO365PasswordPolicyArgs
		{
			public string domainName { get; set; }
			/// <summary>
			/// This class needs two settings objects: the Office 365 connection settings and,
			/// separately, the password policy values to apply for the domain.
			/// </summary>
			public OrganizationO365Settings o365Settings;
			public OrganizationPasswordSettings pswSettings;
		}
		
		[FromBody]
		public class SetO365UserPasswordNeverExpireArgs
		{
			public string userPrincipalName { get; set; }
			/// <summary>
			/// Same default as isEnable: a missing key leaves this false.
			/// </summary>
			public bool value;
			public OrganizationO365Settings o365Settings;
		}
		
		[FromBody]
		public class SetO365UserPasswordNeverExpireUsingObjectIdArgs
		{
			/// <summary>
			/// Same fields as the previous class plus azureObjectId, so one body can feed either
			/// shape when the extra key is sent.
			/// </summary>
			public string userPrincipalName { get; set; }
			public bool value;
			public OrganizationO365Settings o365Settings;
			public string azureObjectId { get; set; }
		}
		
		[FromBody]
		public class SetO365UserPrincipalNameArgs
		{
			public OrganizationUser user;
			public OrganizationO365Settings o365Settings;
			public string newUserPrincipalName { get; set; }
		}
		
		[FromBody]
		public class SynchronizeO365UsersArgs
		{
			public OrganizationO365Settings orgSettings;
			/// <summary>
			/// If the key is missing this is null rather than an empty array, and a handler that
			/// iterates it must allow for that.
			/// </summary>
			public OrganizationUser[] o365DbUsers { get; set; }
			/// <summary>
			/// Defaults to false, so unmatched users are kept unless the caller explicitly sends
			/// true.
			/// </summary>
			public bool deleteUnmatchedUsers;
		}
		
		[FromBody]
		public class GetMosSubscriptionsArgs
		{
			public O365Offer offer;
			public OrganizationO365Settings orgSettings;
			/// <summary>
			/// An array here, but a List in the order request below. Both bind from the same JSON
			/// array, so a caller can send the same payload to either.
			/// </summary>
			public O365Offer[] parentOffers { get; set; }
		}
		
		[FromBody]
		public class CreatMosOrderArgs
		{
			public O365Offer offer;
			/// <summary>
			/// An int with no initializer, so an omitted quantity arrives as 0, not as an error.
			/// </summary>
			public int quantity;
			public OrganizationO365Settings orgSettings;
			public List<O365Offer> parentOffers { get; set; }
		}
		
		[FromBody]
		public class AssignLicenseToUserArgs
		{
			/// <summary>
			/// Takes one user, while the next class takes a list of users for the same offer; the
			/// settings key also changes from orgSettings to settings.
			/// </summary>
			public OrganizationUser user;
			public OrganizationO365Settings orgSettings;
			public O365Offer offer;
		}
		
		[FromBody]
		public class AssignLicenseToUsersArgs
		{
			public List<OrganizationUser> users { get; set; }
			public OrganizationO365Settings settings;
			public O365Offer offer;
		}
		
		[FromBody]
		public class GetADUsersFromAADUsersArgs
		{
			public OrganizationUser[] users { get; set; }
			public OrganizationO365Settings o365Settings;
		}
		
		[FromBody]
		public class SyncUserAttributesArgs
		{
			public string userPrincipalName { get; set; }
			public OrganizationO365Settings o365Settings;
			public string azureObjectId { get; set; }
			public string managerPrincipalName { get; set; }
			public string managerAzureObjectId { get; set; }
			/// <summary>
			/// False unless sent, so the immutable ID is left alone by default.
			/// </summary>
			public bool syncImmutableId;
		}
		
		[FromBody]
		public class SyncUserAttributesFromOrgUserArgs
		{
			public string userPrincipalName { get; set; }
			/// <summary>
			/// Carries two user objects, orgUser and adUser, along with the name and object-id
			/// strings. The caller supplies the source values in the body.
			/// </summary>
			public OrganizationUser orgUser;
			public OrganizationUser adUser;
			public OrganizationO365Settings o365Settings;
			public string azureObjectId { get; set; }
			public string managerPrincipalName { get; set; }
			public string managerAzureObjectId { get; set; }
			public bool syncImmutableId;
		}
		
		[FromBody]
		public class SyncUserEmptyAttributesFromOrgUserArgs
		{
			/// <summary>
			/// A narrower variant of the previous class, without the manager fields, adUser or the
			/// immutable-ID flag.
			/// </summary>
			public string userPrincipalName { get; set; }
			public OrganizationUser orgUser;
			public OrganizationO365Settings o365Settings;
			public string azureObjectId { get; set; }
		}
		
		[FromBody]
		public class SyncUserMobilePhoneArgs
		{
			public string userPrincipalName { get; set; }
			public OrganizationO365Settings o365Settings;
			public string azureObjectId { get; set; }
			public string mobilePhone { get; set; }
		}
		
		[FromBody]
		public class SyncUserOfficeArgs
		{
			public string userPrincipalName { get; set; }
			public OrganizationO365Settings o365Settings;
			public string azureObjectId { get; set; }
			public string office { get; set; }
		}
		
		[FromBody]
		public class SyncUserAttributesRemoteEmptyOnlyArgs
		{
			public string userPrincipalName { get; set; }
			public OrganizationO365Settings o365Settings;
			public string azureObjectId { get; set; }
			/// <summary>
			/// Defaults to false when omitted.
			/// </summary>
			public bool checkOnly;
		}
		
		[FromBody]
		public class SetAadUserLocationAttributesArgs
		{
			public string userPrincipalName { get; set; }
			public OrganizationO365Settings o365Settings;
			public string azureObjectId { get; set; }
			/// <summary>
			/// The AD user object is the source of the location values; the strings identify the
			/// remote user.
			/// </summary>
			public OrganizationUser adUser;
		}
		
		[FromBody]
		public class ChangeUserLicenseArgs
		{
			public string userPrincipalName { get; set; }
			public string azureObjectId { get; set; }
			public OrganizationO365Settings settings;
			/// <summary>
			/// Both the offer to add and the offer to remove travel in one request. Either may be
			/// null if the caller leaves it out.
			/// </summary>
			public O365Offer offerToAdd;
			public O365Offer offerToRemove;
		}
		
		[FromBody]
		public class RemoveLicenseFromUserArgs
		{
			public string userPrincipalName { get; set; }
			public string azureObjectId { get; set; }
			public OrganizationO365Settings orgSettings;
			public O365Offer offer;
		}
		
		[FromBody]
		public class GetUserO365LicensesArgs
		{
			public string userPrincipalName { get; set; }
			public string azureObjectId { get; set; }
			public OrganizationO365Settings orgSettings;
		}
		
		[FromBody]
		public class GetUsersO365LicensesArgs
		{
			public OrganizationUser[] users { get; set; }
			public OrganizationO365Settings orgSettings;
		}
		
		[FromBody]
		public class GetO365DomainDnsRecordsArgs
		{
			public string domain { get; set; }
			public OrganizationO365Settings settings;
		}
		
		[FromBody]
		public class GetUserO365ServicePlansArgs
		{
			public string userPrincipalName { get; set; }
			public string azureObjectId { get; set; }
			public OrganizationO365Settings orgSettings;
			/// <summary>
			/// A value type, so an omitted skuId binds to the default Guid rather than null.
			/// </summary>
			public Guid skuId;
		}
		
		[FromBody]
		public class UpdateUserLicensesServicePlansArgs
		{
			public string userPrincipalName { get; set; }
			public string azureObjectId { get; set; }
			public OrganizationO365Settings orgSettings;
			/// <summary>
			/// The desired licenses with their service plans, as a list.
			/// </summary>
			public List<O365UserLicense> licenses { get; set; }
		}
		
		[FromBody]
		public class UpdateOfferLicenseQuantityArgs
		{
			public OrganizationO365Settings orgSettings;
			public O365Offer offer;
			/// <summary>
			/// The action and quantity are sent together. An omitted quantity arrives as 0.
			/// </summary>
			public SubscriptionStateAction subscriptionAction { get; set; }
			public int quantity;
		}
		
		[FromBody]
		public class UpdateSubscriptionQuantityArgs
		{
			public string subscriptionId { get; set; }
			public OrganizationO365Settings orgSettings;
			public SubscriptionStateAction subscriptionAction { get; set; }
			public int quantity;
			/// <summary>
			/// The package quota; if this is omitted, -1: no quota.
			/// </summary>
			public int maxAllowedValue = -1;
		}
		
		[FromBody]
		public class GetO365UserRolesArgs
		{
			public string userPrincipalName { get; set; }
			public string azureObjectId { get; set; }
			public OrganizationO365Settings orgSettings;
		}
		
		[FromBody]
		public class GetO365UsersRolesArgs
		{
			public OrganizationO365Settings orgSettings;
			/// <summary>
			/// Exchange accounts rather than organization users identify the targets here, unlike
			/// the single-user form above.
			/// </summary>
			public ExchangeAccount[] accounts { get; set; }
		}
		
		[FromBody]
		public class SetO365UserRolesArgs
		{
			public string userPrincipalName { get; set; }
			public string azureObjectId { get; set; }
			/// <summary>
			/// The complete role set to apply, sent as one object.
			/// </summary>
			public O365UserRoles newRoles { get; set; }
			public OrganizationO365Settings orgSettings;
		}
		
		[FromBody]
		public class SyncGroupWithO365Args
		{
			public OrganizationO365Settings orgSettings;
			public OrganizationSecurityGroup groupToSync;
			public List<ExchangeAccount> members { get; set; }
			/// <summary>
			/// Both the current and the previous member lists are sent, so the handler receives the
			/// two lists side by side.
			/// </summary>
			public List<ExchangeAccount> oldMembers { get; set; }
			public bool deleteUnmatchedUsers;
			/// <summary>
			/// False unless sent, like deleteUnmatchedUsers.
			/// </summary>
			public bool onlyChecking;
		}
		
		[FromBody]
		public class UnSyncGroupWithO365Args
		{
			public OrganizationO365Settings orgSettings;
			/// <summary>
			/// Carries only the settings and the group, with no member lists.
			/// </summary>
			public OrganizationSecurityGroup groupToSync;
		}
		
		[FromBody]
		public class GetO365GroupMembersArgs
		{
			public OrganizationO365Settings orgSettings;
			/// <summary>
			/// The group is identified by display name here, not by a group object as in the
			/// neighbouring classes.
			/// </summary>
			public string groupDisplayName { get; set; }
		}
		
		[FromBody]
		public class RemoveUserFromO365GroupArgs
		{
			public OrganizationO365Settings orgSettings;
			public OrganizationSecurityGroup groupToSync;
			public ExchangeAccount account;
		}
		
		[FromBody]
		public class AddUserToO365GroupArgs
		{
			public OrganizationO365Settings orgSettings;
			public OrganizationSecurityGroup groupToSync;
			public ExchangeAccount account;
		}
		
		[FromBody]
		public class CheckAccountCredentialsArgs
		{
			public string username { get; set; }
			/// <summary>
			/// Only a username and password pair, with no settings or credentials object, unlike
			/// every other class here.
			/// </summary>
			public string password { get; set; }
		}
		
		[FromBody]
		public class GetMailboxGeneralInformationArgs
		{
			public string mailboxName { get; set; }
			/// <summary>
			/// From here on, each mailbox request carries its own Exchange Online credentials
			/// object instead of Office 365 settings.
			/// </summary>
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class CreateMailboxArgs
		{
			public string mailboxName { get; set; }
			/// <summary>
			/// The password travels together with the general information used to create the
			/// mailbox.
			/// </summary>
			public string password { get; set; }
			public ExchangeOnlineMailboxShortGeneral generalInformation;
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class SetMailboxGeneralInformationArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineMailboxShortGeneral generalInformation;
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class GetMailBoxContactInformationArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class SetMailBoxContactInformationArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineMailboxContactInformation contactInformation;
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class SetMailBoxCustomAttributesArgs
		{
			public string mailboxName { get; set; }
			/// <summary>
			/// The custom attribute values to set on the named mailbox.
			/// </summary>
			public ExchangeOnlineMailBoxCustomAttributes attributes;
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class GetMailBoxMailTipArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class SetMailBoxMailTipArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineCredentials credentials;
			public ExchangeOnlineMailboxMailTips mailtip;
		}
		
		[FromBody]
		public class SetMailboxTypeArgs
		{
			/// <summary>
			/// Mailboxes are addressed by identity in this and some later classes, and by
			/// mailboxName in others. The key must match the class.
			/// </summary>
			public string identity { get; set; }
			public string accountType { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class SetForwardingAddressArgs
		{
			public string accountName { get; set; }
			public string forwardingAccountName { get; set; }
			public string forwardingSmtpAddress { get; set; }
			/// <summary>
			/// Two independent flags, both false when omitted. The account name and the SMTP
			/// address are separate keys, and either may be absent.
			/// </summary>
			public bool enableForwarding;
			public bool forwardToBoth;
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class GetMailboxEmailAddressArgs
		{
			public string identity { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class SetMailBoxAddressesArgs
		{
			public string identity { get; set; }
			/// <summary>
			/// The full address list for the identity, as opposed to the single address in the next
			/// class.
			/// </summary>
			public List<ExchangeOnlineEmailAddress> addresses { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class AddMailBoxAddressArgs
		{
			public string identity { get; set; }
			public string address { get; set; }
			/// <summary>
			/// Sent together with the single address to add.
			/// </summary>
			public ExchangeOnlineRecipientType recipientType { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class GetMailboxOrganizationArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class SetMailboxOrganizationArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineMailboxOrganizationUpdate organization;
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class GetMailboxUsageArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class GetMailboxesUsageArgs
		{
			/// <summary>
			/// Several mailbox names in one request, unlike the single-name usage request above. A
			/// missing key leaves this null.
			/// </summary>
			public string[] mailboxesNames { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class GetMailboxDelegationArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class SetMailboxDelegationArgs
		{
			public string mailboxName { get; set; }
			/// <summary>
			/// The delegation changes to apply, carried as one update object.
			/// </summary>
			public ExchangeOnlineMailboxDelegationUpdate delegation;
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class GetMailboxMemberOfArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class SetMailboxMemberOfArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineCredentials credentials;
			/// <summary>
			/// The membership changes are carried as one update object, placed after the
			/// credentials in this class.
			/// </summary>
			public ExchangeOnlineMailboxMemberOfUpdate memberOfList;
		}
		
		[FromBody]
		public class GetMailboxFeaturesArgs
		{
			public string mailboxName { get; set; }
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class SetMailboxFeaturesArgs
		{
			public string mailboxName { get; set; }
			/// <summary>
			/// The member type name is used as it stands and must match the declared type exactly.
			/// </summary>
			public ExchangeOnlineMailoboxFeatures features;
			public ExchangeOnlineCredentials credentials;
		}
		
		[FromBody]
		public class CreateDistributionGroupArgs
		{
			/// <summary>
			/// The group definition to create; with no name or identity member, the target comes
			/// only from this object.
			/// </summary>
			public ExchangeOnlineCreateDistributionGroup newDistributionGroup;
			public ExchangeOnlineCredentials credentials;
		}
		
		#endregion Requests
	}
}
