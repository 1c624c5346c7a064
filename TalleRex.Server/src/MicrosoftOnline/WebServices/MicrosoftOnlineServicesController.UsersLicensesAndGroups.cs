/*
 * Exposes Office 365 tenant, licensing, user-attribute, role, group and Exchange Online mailbox
 * operations as HTTP endpoints on one Web API controller. Each action gets its inputs from a JSON
 * request body, from the route, or from nothing at all. Body values are bound to a small argument
 * class and passed positionally to the method of the same name on the _service field. The action
 * then returns whatever that call gives back. No action here keeps state or checks its inputs, so
 * any validation, credential handling and error reporting is left to the _service call. Actions
 * declared void send back an empty success response under Web API's default handling.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers.DNS;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{

    public partial class MicrosoftOnlineServicesController : ApiController
    {
        /// <summary>
        /// The route template is a fixed string, so the URL a client posts to is exactly this text.
        /// Renaming the method leaves the URL as it is, while editing the attribute breaks existing
        /// callers.
        /// </summary>
        [Route("SetO365UserPasswordNeverExpireUsingObjectId")]
        [HttpPost()]
        public ResultObject SetO365UserPasswordNeverExpireUsingObjectId([FromBody()] SetO365UserPasswordNeverExpireUsingObjectIdArgs body) {
            // The principal name and the object id are both forwarded untouched, and the service
            // decides which of them locates the user.
            return _service.SetO365UserPasswordNeverExpireUsingObjectId(body.userPrincipalName, body.azureObjectId, body.o365Settings, body.value);
        }
        
        [Route("SetO365UserPrincipalName")]
        [HttpPost()]
        public ResultObject SetO365UserPrincipalName([FromBody()] SetO365UserPrincipalNameArgs body) {
            // Unlike most user actions here, this one passes a whole user object rather than a
            // name and object id, with the new principal name as a separate value.
            return _service.SetO365UserPrincipalName(body.user, body.newUserPrincipalName, body.o365Settings);
        }
        
        [Route("SynchronizeO365Users")]
        [HttpPost()]
        public SynchronizeO365UsersResult SynchronizeO365Users([FromBody()] SynchronizeO365UsersArgs body) {
            // deleteUnmatchedUsers is forwarded exactly as sent, and the controller adds no check
            // or confirmation before the service acts on it.
            return _service.SynchronizeO365Users(body.orgSettings, body.o365DbUsers, body.deleteUnmatchedUsers);
        }
        
        [Route("VerifyServiceSettings")]
        [HttpGet()]
        public IntResult VerifyServiceSettings() {
            return _service.VerifyServiceSettings();
        }
        
        [Route("VerifyRefreshToken")]
        [HttpGet()]
        public bool VerifyRefreshToken() {
            return _service.VerifyRefreshToken();
        }
        
        [Route("GetO365AllTenantDomains")]
        [HttpPost()]
        public List<O365DomainInfo> GetO365AllTenantDomains([FromBody()] OrganizationO365Settings orgSettings) {
            return _service.GetO365AllTenantDomains(orgSettings);
        }
        
        [Route("GetResellerContracts")]
        [HttpGet()]
        public O365ContractsResult GetResellerContracts() {
            return _service.GetResellerContracts();
        }
        
        [Route("GetMosSubscriptions")]
        [HttpPost()]
        public List<MosSubscription> GetMosSubscriptions([FromBody()] GetMosSubscriptionsArgs body) {
            // offer and parentOffers are forwarded together in one call, and the controller
            // neither splits nor reorders them.
            return _service.GetMosSubscriptions(body.orgSettings, body.offer, body.parentOffers);
        }
        
        /// <summary>
        /// The route keeps the method's spelling, so clients must post to CreatMosOrder exactly.
        /// Changing the route or the callers alone breaks the match.
        /// </summary>
        [Route("CreatMosOrder")]
        [HttpPost()]
        public void CreatMosOrder([FromBody()] CreatMosOrderArgs body) {
            _service.CreatMosOrder(body.orgSettings, body.offer, body.quantity, body.parentOffers);
        }
        
        [Route("AssignLicenseToUser")]
        [HttpPost()]
        public Guid AssignLicenseToUser([FromBody()] AssignLicenseToUserArgs body) {
            return _service.AssignLicenseToUser(body.user, body.orgSettings, body.offer);
        }
        
        [Route("AssignLicenseToUsers")]
        [HttpPost()]
        public BulkAssignResult AssignLicenseToUsers([FromBody()] AssignLicenseToUsersArgs body) {
            return _service.AssignLicenseToUsers(body.users, body.settings, body.offer);
        }
        
        [Route("GetADUsersFromAADUsers")]
        [HttpPost()]
        public OrganizationUser[] GetADUsersFromAADUsers([FromBody()] GetADUsersFromAADUsersArgs body) {
            // Settings come before the user array here, the reverse of several other actions,
            // because argument order follows each service method's signature.
            return _service.GetADUsersFromAADUsers(body.o365Settings, body.users);
        }
        
        [Route("SyncUserAttributes")]
        [HttpPost()]
        public void SyncUserAttributes([FromBody()] SyncUserAttributesArgs body) {
            // The user's principal name and object id come before the manager's. Keep that order
            // when editing, since the compiler only catches a swap when the types differ.
            _service.SyncUserAttributes(body.userPrincipalName, body.azureObjectId, body.managerPrincipalName, body.managerAzureObjectId, body.o365Settings, body.syncImmutableId);
        }
        
        [Route("SyncUserAttributesFromOrgUser")]
        [HttpPost()]
        public void SyncUserAttributesFromOrgUser([FromBody()] SyncUserAttributesFromOrgUserArgs body) {
            // Uses the same user and manager identifiers as SyncUserAttributes, preceded by the
            // orgUser and adUser objects taken from the body.
            _service.SyncUserAttributesFromOrgUser(body.orgUser, body.adUser, body.userPrincipalName, body.azureObjectId, body.managerPrincipalName, body.managerAzureObjectId, body.o365Settings, body.syncImmutableId);
        }
        
        [Route("SyncUserEmptyAttributesFromOrgUser")]
        [HttpPost()]
        public void SyncUserEmptyAttributesFromOrgUser([FromBody()] SyncUserEmptyAttributesFromOrgUserArgs body) {
            // Unlike the two actions above, this one sends no manager identifiers and no
            // syncImmutableId.
            _service.SyncUserEmptyAttributesFromOrgUser(body.orgUser, body.userPrincipalName, body.azureObjectId, body.o365Settings);
        }
        
        [Route("SyncUserMobilePhone")]
        [HttpPost()]
        public void SyncUserMobilePhone([FromBody()] SyncUserMobilePhoneArgs body) {
            // Settings lead here, whereas the attribute-sync actions above pass them after the
            // identifiers.
            _service.SyncUserMobilePhone(body.o365Settings, body.userPrincipalName, body.azureObjectId, body.mobilePhone);
        }
        
        [Route("SyncUserOffice")]
        [HttpPost()]
        public void SyncUserOffice([FromBody()] SyncUserOfficeArgs body) {
            // Mirrors SyncUserMobilePhone, with the office value in place of the phone number.
            _service.SyncUserOffice(body.o365Settings, body.userPrincipalName, body.azureObjectId, body.office);
        }
        
        [Route("SyncUserAttributesRemoteEmptyOnly")]
        [HttpPost()]
        public string SyncUserAttributesRemoteEmptyOnly([FromBody()] SyncUserAttributesRemoteEmptyOnlyArgs body) {
            // checkOnly is forwarded as sent. The returned string reaches the client as a JSON
            // string, or as null if the service returns null.
            return _service.SyncUserAttributesRemoteEmptyOnly(body.userPrincipalName, body.azureObjectId, body.o365Settings, body.checkOnly);
        }
        
        [Route("SetAadUserLocationAttributes")]
        [HttpPost()]
        public string SetAadUserLocationAttributes([FromBody()] SetAadUserLocationAttributesArgs body) {
            // adUser comes from the same body as the identifiers, and the returned string passes
            // through unchanged.
            return _service.SetAadUserLocationAttributes(body.userPrincipalName, body.azureObjectId, body.o365Settings, body.adUser);
        }
        
        [Route("ChangeUserLicense")]
        [HttpPost()]
        public Guid ChangeUserLicense([FromBody()] ChangeUserLicenseArgs body) {
            // offerToAdd and offerToRemove go to the service in one call, so the swap is requested
            // in a single step rather than through separate AssignLicenseToUser and
            // RemoveLicenseFromUser requests.
            return _service.ChangeUserLicense(body.userPrincipalName, body.azureObjectId, body.settings, body.offerToAdd, body.offerToRemove);
        }
        
        [Route("RemoveLicenseFromUser")]
        [HttpPost()]
        public void RemoveLicenseFromUser([FromBody()] RemoveLicenseFromUserArgs body) {
            // A void result means success shows only as an empty response, and failure only as an
            // exception from the service.
            _service.RemoveLicenseFromUser(body.userPrincipalName, body.azureObjectId, body.orgSettings, body.offer);
        }
        
        [Route("GetUserO365Licenses")]
        [HttpPost()]
        public List<O365UserLicense> GetUserO365Licenses([FromBody()] GetUserO365LicensesArgs body) {
            return _service.GetUserO365Licenses(body.userPrincipalName, body.azureObjectId, body.orgSettings);
        }
        
        [Route("GetUsersO365Licenses")]
        [HttpPost()]
        public List<O365UserLicense> GetUsersO365Licenses([FromBody()] GetUsersO365LicensesArgs body) {
            // This plural form takes a users collection in one request and returns a single list
            // rather than one list per user.
            return _service.GetUsersO365Licenses(body.users, body.orgSettings);
        }
        
        [Route("GetO365Entitlements")]
        [HttpPost()]
        public List<O365Entitlement> GetO365Entitlements([FromBody()] OrganizationO365Settings settings) {
            return _service.GetO365Entitlements(settings);
        }
        
        [Route("GetO365DomainDnsRecords")]
        [HttpPost()]
        public List<DnsRecord> GetO365DomainDnsRecords([FromBody()] GetO365DomainDnsRecordsArgs body) {
            // domain comes before settings here, and the body key is settings, as in
            // AssignLicenseToUsers, not orgSettings.
            return _service.GetO365DomainDnsRecords(body.domain, body.settings);
        }
        
        [Route("GetUserO365ServicePlans")]
        [HttpPost()]
        public List<O365LicenseServicePlan> GetUserO365ServicePlans([FromBody()] GetUserO365ServicePlansArgs body) {
            // skuId is forwarded alongside the identifiers with no format check in the controller.
            return _service.GetUserO365ServicePlans(body.userPrincipalName, body.azureObjectId, body.orgSettings, body.skuId);
        }
        
        [Route("UpdateUserLicensesServicePlans")]
        [HttpPost()]
        public void UpdateUserLicensesServicePlans([FromBody()] UpdateUserLicensesServicePlansArgs body) {
            // The whole licenses value is handed over in one call, and nothing is merged with the
            // user's current plans here.
            _service.UpdateUserLicensesServicePlans(body.userPrincipalName, body.azureObjectId, body.orgSettings, body.licenses);
        }
        
        [Route("UpdateOfferLicenseQuantity")]
        [HttpPost()]
        public Guid? UpdateOfferLicenseQuantity([FromBody()] UpdateOfferLicenseQuantityArgs body) {
            // Guid? lets the service return no id. A null reaches the client as JSON null, so
            // callers must handle that as well as a GUID string.
            return _service.UpdateOfferLicenseQuantity(body.orgSettings, body.offer, body.quantity, body.subscriptionAction);
        }
        
        [Route("UpdateSubscriptionQuantity")]
        [HttpPost()]
        public void UpdateSubscriptionQuantity([FromBody()] UpdateSubscriptionQuantityArgs body) {
            // maxAllowedValue travels with quantity, and any comparison between the two is left to
            // the service because both are forwarded untouched.
            _service.UpdateSubscriptionQuantity(body.orgSettings, body.subscriptionId, body.quantity, body.subscriptionAction, body.maxAllowedValue);
        }
        
        [Route("GetO365OfferDetail/{offerId}")]
        [HttpGet()]
        public O365Offer GetO365OfferDetail(string offerId) {
            return _service.GetO365OfferDetail(offerId);
        }
        
        [Route("GetO365OffersDetail")]
        [HttpGet()]
        public O365Offer[] GetO365OffersDetail() {
            // The array is serialized as JSON, so an empty result becomes [] and a null one
            // becomes null.
            return _service.GetO365OffersDetail();
        }
        
        [Route("GetO365UserRoles")]
        [HttpPost()]
        public O365UserRoles GetO365UserRoles([FromBody()] GetO365UserRolesArgs body) {
            return _service.GetO365UserRoles(body.orgSettings, body.userPrincipalName, body.azureObjectId);
        }
        
        [Route("GetO365UsersRoles")]
        [HttpPost()]
        public OrganizationUser[] GetO365UsersRoles([FromBody()] GetO365UsersRolesArgs body) {
            // This batch form of GetO365UserRoles takes many accounts in one request and answers
            // with OrganizationUser objects rather than O365UserRoles values.
            return _service.GetO365UsersRoles(body.orgSettings, body.accounts);
        }
        
        [Route("SetO365UserRoles")]
        [HttpPost()]
        public void SetO365UserRoles([FromBody()] SetO365UserRolesArgs body) {
            // newRoles is passed last, and whether it replaces or extends the user's current roles
            // is decided by the service.
            _service.SetO365UserRoles(body.orgSettings, body.userPrincipalName, body.azureObjectId, body.newRoles);
        }
        
        [Route("GetAllO365Users")]
        [HttpPost()]
        public List<ExchangeAccount> GetAllO365Users([FromBody()] OrganizationO365Settings orgSettings) {
            // For the same settings body, this action returns ExchangeAccount items while
            // GetAllO365OrgUsers below returns OrganizationUser items. Choose the endpoint by the
            // type the caller needs.
            return _service.GetAllO365Users(orgSettings);
        }
        
        [Route("GetAllO365OrgUsers")]
        [HttpPost()]
        public List<OrganizationUser> GetAllO365OrgUsers([FromBody()] OrganizationO365Settings orgSettings) {
            return _service.GetAllO365OrgUsers(orgSettings);
        }
        
        [Route("SyncGroupWithO365")]
        [HttpPost()]
        public SyncGroupWithO365Result SyncGroupWithO365([FromBody()] SyncGroupWithO365Args body) {
            // The current members and oldMembers reach the service together with both flags in one
            // call, so onlyChecking and deleteUnmatchedUsers take effect exactly as the client
            // sent them.
            return _service.SyncGroupWithO365(body.orgSettings, body.groupToSync, body.members, body.oldMembers, body.deleteUnmatchedUsers, body.onlyChecking);
        }
        
        [Route("UnSyncGroupWithO365")]
        [HttpPost()]
        public void UnSyncGroupWithO365([FromBody()] UnSyncGroupWithO365Args body) {
            // Takes only the settings and the group to unsync, with no member lists.
            _service.UnSyncGroupWithO365(body.orgSettings, body.groupToSync);
        }
        
        [Route("GetAllO365Groups")]
        [HttpPost()]
        public List<OrganizationSecurityGroup> GetAllO365Groups([FromBody()] OrganizationO365Settings orgSettings) {
            return _service.GetAllO365Groups(orgSettings);
        }
        
        [Route("GetO365SecurityGroups")]
        [HttpPost()]
        public OrganizationSecurityGroup[] GetO365SecurityGroups([FromBody()] OrganizationO365Settings orgSettings) {
            return _service.GetO365SecurityGroups(orgSettings);
        }
        
        [Route("GetO365GroupMembers")]
        [HttpPost()]
        public ExchangeAccount[] GetO365GroupMembers([FromBody()] GetO365GroupMembersArgs body) {
            // Members are looked up by groupDisplayName, a display-name value rather than a group
            // object.
            return _service.GetO365GroupMembers(body.orgSettings, body.groupDisplayName);
        }
        
        [Route("GetO365DistributionListGroups")]
        [HttpPost()]
        public OrganizationSecurityGroup[] GetO365DistributionListGroups([FromBody()] OrganizationO365Settings orgSettings) {
            return _service.GetO365DistributionListGroups(orgSettings);
        }
        
        [Route("RemoveUserFromO365Group")]
        [HttpPost()]
        public void RemoveUserFromO365Group([FromBody()] RemoveUserFromO365GroupArgs body) {
            // RemoveUserFromO365Group and AddUserToO365Group below take identical argument lists,
            // and only the service method called differs.
            _service.RemoveUserFromO365Group(body.orgSettings, body.groupToSync, body.account);
        }
        
        [Route("AddUserToO365Group")]
        [HttpPost()]
        public void AddUserToO365Group([FromBody()] AddUserToO365GroupArgs body) {
            _service.AddUserToO365Group(body.orgSettings, body.groupToSync, body.account);
        }
        
        [Route("GetAllAssignedLicenses")]
        [HttpPost()]
        public List<MsolAccountLicense> GetAllAssignedLicenses([FromBody()] OrganizationO365Settings settings) {
            return _service.GetAllAssignedLicenses(settings);
        }
        
        [Route("CheckAccountCredentials")]
        [HttpPost()]
        public bool CheckAccountCredentials([FromBody()] CheckAccountCredentialsArgs body) {
            // The username and password arrive in the POST body and go straight to the service. A
            // false answer carries no reason.
            return _service.CheckAccountCredentials(body.username, body.password);
        }
        
        [Route("GetExchangeOnlineMailBoxes")]
        [HttpPost()]
        public List<ExchangeOnlineMailboxTableItem> GetExchangeOnlineMailBoxes([FromBody()] GetExchangeOnlineMailBoxesArgs body) {
            // From here on, actions take ExchangeOnlineCredentials instead of organization O365
            // settings, usually as the first argument.
            return _service.GetExchangeOnlineMailBoxes(body.credentials, body.userPrincipalName);
        }

        /// <summary>
        /// The credentials and the user whose mailbox is asked for (null: every mailbox of the tenant).
        /// </summary>
        public class GetExchangeOnlineMailBoxesArgs {
            /// <summary>
            /// The lower camel case property names are the JSON keys clients send. Renaming a
            /// property changes the key the body must use.
            /// </summary>
            public ExchangeOnlineCredentials credentials { get; set; }
            public string userPrincipalName { get; set; }
        }
        
        [Route("GetExchangeOnlinePublicFolders")]
        [HttpPost()]
        public List<ExchangeOnlinePublicFolder> GetExchangeOnlinePublicFolders([FromBody()] ExchangeOnlineCredentials credentials) {
            return _service.GetExchangeOnlinePublicFolders(credentials);
        }
        
        [Route("GetMailboxGeneralInformation")]
        [HttpPost()]
        public ExchangeOnlineMailboxGeneral GetMailboxGeneralInformation([FromBody()] GetMailboxGeneralInformationArgs body) {
            return _service.GetMailboxGeneralInformation(body.credentials, body.mailboxName);
        }
        
        [Route("CreateMailbox")]
        [HttpPost()]
        public ResultObject CreateMailbox([FromBody()] CreateMailboxArgs body) {
            // The password travels in the body with the mailbox name and general information.
            // Returning a ResultObject lets the service report failure without throwing.
            return _service.CreateMailbox(body.credentials, body.mailboxName, body.password, body.generalInformation);
        }
        
        [Route("SetMailboxGeneralInformation")]
        [HttpPost()]
        public void SetMailboxGeneralInformation([FromBody()] SetMailboxGeneralInformationArgs body) {
            // This setter uses the same credentials and mailboxName keys as
            // GetMailboxGeneralInformation.
            _service.SetMailboxGeneralInformation(body.credentials, body.mailboxName, body.generalInformation);
        }
        
        [Route("GetMailBoxContactInformation")]
        [HttpPost()]
        public ExchangeOnlineMailboxContactInformation GetMailBoxContactInformation([FromBody()] GetMailBoxContactInformationArgs body) {
            return _service.GetMailBoxContactInformation(body.credentials, body.mailboxName);
        }
        
        [Route("SetMailBoxContactInformation")]
        [HttpPost()]
        public void SetMailBoxContactInformation([FromBody()] SetMailBoxContactInformationArgs body) {
            _service.SetMailBoxContactInformation(body.credentials, body.mailboxName, body.contactInformation);
        }
        
        [Route("SetMailBoxCustomAttributes")]
        [HttpPost()]
        public void SetMailBoxCustomAttributes([FromBody()] SetMailBoxCustomAttributesArgs body) {
            _service.SetMailBoxCustomAttributes(body.credentials, body.mailboxName, body.attributes);
        }
        
        [Route("GetMailBoxMailTip")]
        [HttpPost()]
        public ExchangeOnlineMailboxMailTips GetMailBoxMailTip([FromBody()] GetMailBoxMailTipArgs body) {
            return _service.GetMailBoxMailTip(body.credentials, body.mailboxName);
        }
        
        [Route("SetMailBoxMailTip")]
        [HttpPost()]
        public void SetMailBoxMailTip([FromBody()] SetMailBoxMailTipArgs body) {
            _service.SetMailBoxMailTip(body.credentials, body.mailboxName, body.mailtip);
        }
        
        [Route("SetMailboxType")]
        [HttpPost()]
        public void SetMailboxType([FromBody()] SetMailboxTypeArgs body) {
            // Credentials come last here, unlike most mailbox actions, and the mailbox is named
            // identity rather than mailboxName.
            _service.SetMailboxType(body.identity, body.accountType, body.credentials);
        }
        
        [Route("SetForwardingAddress")]
        [HttpPost()]
        public void SetForwardingAddress([FromBody()] SetForwardingAddressArgs body) {
            // Six positional values are passed with credentials last. A forwarding account name
            // and an SMTP address can both arrive in one request, alongside the enableForwarding
            // and forwardToBoth flags.
            _service.SetForwardingAddress(body.accountName, body.enableForwarding, body.forwardingAccountName, body.forwardingSmtpAddress, body.forwardToBoth, body.credentials);
        }
        
        [Route("GetMailboxEmailAddress")]
        [HttpPost()]
        public List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress([FromBody()] GetMailboxEmailAddressArgs body) {
            return _service.GetMailboxEmailAddress(body.credentials, body.identity);
        }
        
        [Route("SetMailBoxAddresses")]
        [HttpPost()]
        public void SetMailBoxAddresses([FromBody()] SetMailBoxAddressesArgs body) {
            _service.SetMailBoxAddresses(body.credentials, body.identity, body.addresses);
        }
        
        [Route("AddMailBoxAddress")]
        [HttpPost()]
        public void AddMailBoxAddress([FromBody()] AddMailBoxAddressArgs body) {
            // AddMailBoxAddress passes a single address with a recipientType, whereas
            // SetMailBoxAddresses hands over a whole addresses value.
            _service.AddMailBoxAddress(body.credentials, body.identity, body.address, body.recipientType);
        }
        
        [Route("GetMailboxOrganization")]
        [HttpPost()]
        public ExchangeOnlineMailboxOrganization GetMailboxOrganization([FromBody()] GetMailboxOrganizationArgs body) {
            return _service.GetMailboxOrganization(body.credentials, body.mailboxName);
        }
        
        [Route("SetMailboxOrganization")]
        [HttpPost()]
        public void SetMailboxOrganization([FromBody()] SetMailboxOrganizationArgs body) {
            _service.SetMailboxOrganization(body.credentials, body.mailboxName, body.organization);
        }
        
        [Route("GetMailboxUsage")]
        [HttpPost()]
        public ExchangeOnlineMailboxUsage GetMailboxUsage([FromBody()] GetMailboxUsageArgs body) {
            return _service.GetMailboxUsage(body.credentials, body.mailboxName);
        }
        
        [Route("GetMailboxesUsage")]
        [HttpPost()]
        public ExchangeOnlineMailboxUsage[] GetMailboxesUsage([FromBody()] GetMailboxesUsageArgs body) {
            // mailboxesNames carries several mailbox names in one request, and the answer is an
            // array of usage items.
            return _service.GetMailboxesUsage(body.credentials, body.mailboxesNames);
        }
        
        [Route("GetMailboxDelegation")]
        [HttpPost()]
        public ExchangeOnlineMailboxDelegation GetMailboxDelegation([FromBody()] GetMailboxDelegationArgs body) {
            return _service.GetMailboxDelegation(body.credentials, body.mailboxName);
        }
        
        [Route("SetMailboxDelegation")]
        [HttpPost()]
        public void SetMailboxDelegation([FromBody()] SetMailboxDelegationArgs body) {
            // The delegation object from the body is passed whole, so the service receives the
            // full delegation value in a single call.
            _service.SetMailboxDelegation(body.credentials, body.mailboxName, body.delegation);
        }
        
        [Route("GetExchangeOnlineDistributionGroups")]
        [HttpPost()]
        public List<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroups([FromBody()] ExchangeOnlineCredentials credentials) {
            return _service.GetExchangeOnlineDistributionGroups(credentials);
        }
        
        [Route("GetMailboxMemberOf")]
        [HttpPost()]
        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf([FromBody()] GetMailboxMemberOfArgs body) {
            return _service.GetMailboxMemberOf(body.credentials, body.mailboxName);
        }
        
        [Route("SetMailboxMemberOf")]
        [HttpPost()]
        public void SetMailboxMemberOf([FromBody()] SetMailboxMemberOfArgs body) {
            // memberOfList is forwarded as a single value for the named mailbox.
            _service.SetMailboxMemberOf(body.credentials, body.mailboxName, body.memberOfList);
        }
        
        [Route("GetMailboxFeatures")]
        [HttpPost()]
        public ExchangeOnlineMailoboxFeatures GetMailboxFeatures([FromBody()] GetMailboxFeaturesArgs body) {
            return _service.GetMailboxFeatures(body.credentials, body.mailboxName);
        }
        
        [Route("SetMailboxFeatures")]
        [HttpPost()]
        public void SetMailboxFeatures([FromBody()] SetMailboxFeaturesArgs body) {
            _service.SetMailboxFeatures(body.credentials, body.mailboxName, body.features);
        }
        
        [Route("CreateDistributionGroup")]
        [HttpPost()]
        public void CreateDistributionGroup([FromBody()] CreateDistributionGroupArgs body) {
            // Builds the group from newDistributionGroup and answers with no content, so the
            // caller gets no identifier back.
            _service.CreateDistributionGroup(body.credentials, body.newDistributionGroup);
        }
    }
}
