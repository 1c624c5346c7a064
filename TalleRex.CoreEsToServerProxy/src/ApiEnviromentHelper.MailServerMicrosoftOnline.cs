/*
 * Builds absolute endpoint addresses for mail-server and online-service operations by resolving a
 * fixed relative route against the `_baseUri` field, which is shared across this partial class.
 * Every member builds a new `Uri` on each call or property read, so nothing is cached and whatever
 * `_baseUri` holds at that moment is used. Routes fall into two groups: those under `MailServer/`
 * and those under `MicrosoftOnlineServices/`. Members that take arguments pass each one through
 * `PrepareParam` and place it in its own path segment, followed by a trailing slash. Routes
 * without arguments end with no slash. The members only form addresses and send nothing
 * themselves.
 */
using System;

namespace TalleRex.CoreEsToServerProxy
{
    public partial class ApiEnviromentHelper
    {
        /// <summary>
        /// Resolves against `_baseUri` using standard relative-URI rules. If the base path is
        /// /api/, the result is /api/MailServer/AddDomainAlias/{domain}/{alias}/. If the base path
        /// is /api with no trailing slash, the last base segment is replaced and the result starts
        /// at /MailServer/. The domain is always the first segment and the alias the second, so
        /// swapping the arguments silently targets a different resource.
        /// </summary>
        public Uri AddDomainAlias(string domainName, string aliasName)
        {
            return new Uri(_baseUri, $"MailServer/AddDomainAlias/{PrepareParam(domainName)}/{PrepareParam(aliasName)}/");
        }

        /// <summary>
        /// Uses the same two-segment shape as `AddDomainAlias`, with the domain first and the alias
        /// second. Only the operation segment differs, so the two routes must be kept in step if
        /// the argument order ever changes.
        /// </summary>
        public Uri DeleteDomainAlias(string domainName, string aliasName)
        {
            return new Uri(_baseUri, $"MailServer/DeleteDomainAlias/{PrepareParam(domainName)}/{PrepareParam(aliasName)}/");
        }

        /// <summary>
        /// The member name says `MailAccount`, but the route segment is `AccountExists`. Renaming
        /// either side must keep the route text the server expects, because nothing here checks it.
        /// </summary>
        public Uri MailAccountExists(string accountName)
        {
            return new Uri(_baseUri, $"MailServer/AccountExists/{PrepareParam(accountName)}/");
        }

        /// <summary>
        /// Takes a domain name, not an account name, as its single segment. The route is
        /// `GetAccounts`, in the plural, next to the singular `GetAccount` below, so the two are
        /// easy to confuse when editing.
        /// </summary>
        public Uri GetMailAccounts(string domainName)
        {
            return new Uri(_baseUri, $"MailServer/GetAccounts/{PrepareParam(domainName)}/");
        }

        /// <summary>
        /// Shares the segment name `GetAccount` with `MosGetAccount` further down. They differ only
        /// in the `MailServer/` versus `MicrosoftOnlineServices/` prefix, so the prefix is what
        /// tells the two endpoints apart.
        /// </summary>
        public Uri GetMailAccount(string accountName)
        {
            return new Uri(_baseUri, $"MailServer/GetAccount/{PrepareParam(accountName)}/");
        }

        /// <summary>
        /// Unlike the parameterised routes, this route has no trailing slash and no path arguments.
        /// It names only the operation, and any account data has to be supplied outside the path.
        /// </summary>
        public Uri CreateMailAccount => new Uri(_baseUri, "MailServer/CreateAccount");

        /// <summary>
        /// Update and create use distinct routes with no identifier in the path. The address
        /// therefore cannot carry which account is being updated.
        /// </summary>
        public Uri UpdateMailAccount => new Uri(_baseUri, "MailServer/UpdateAccount");

        /// <summary>
        /// The account name is the only path segment. Whatever `PrepareParam` returns for it is
        /// inserted verbatim between two slashes.
        /// </summary>
        public Uri DeleteMailAccount(string accountName)
        {
            return new Uri(_baseUri, $"MailServer/DeleteAccount/{PrepareParam(accountName)}/");
        }

        /// <summary>
        /// Mail aliases follow the same exists/list/get/create/update/delete pattern as accounts,
        /// groups and lists. Here the route segment matches the member name (`MailAliasExists`),
        /// unlike the account routes.
        /// </summary>
        public Uri MailAliasExists(string mailAliasName)
        {
            return new Uri(_baseUri, $"MailServer/MailAliasExists/{PrepareParam(mailAliasName)}/");
        }

        /// <summary>
        /// Lists aliases by domain. The single segment is a domain name, even though neighbouring
        /// alias routes take an alias name.
        /// </summary>
        public Uri GetMailAliases(string domainName)
        {
            return new Uri(_baseUri, $"MailServer/GetMailAliases/{PrepareParam(domainName)}/");
        }

        /// <summary>
        /// Fetches one alias by its name. This is the singular counterpart of `GetMailAliases`,
        /// which takes a domain instead.
        /// </summary>
        public Uri GetMailAlias(string mailAliasName)
        {
            return new Uri(_baseUri, $"MailServer/GetMailAlias/{PrepareParam(mailAliasName)}/");
        }

        /// <summary>
        /// An argument-free route, so the relative string must not start with a slash. A leading
        /// slash would discard any path already present in `_baseUri`.
        /// </summary>
        public Uri CreateMailAlias => new Uri(_baseUri, "MailServer/CreateMailAlias");

        public Uri UpdateMailAlias => new Uri(_baseUri, "MailServer/UpdateMailAlias");

        /// <summary>
        /// Mirrors `MailAliasExists` and `GetMailAlias` by taking the alias name as its only
        /// segment, with a trailing slash.
        /// </summary>
        public Uri DeleteMailAlias(string mailAliasName)
        {
            return new Uri(_baseUri, $"MailServer/DeleteMailAlias/{PrepareParam(mailAliasName)}/");
        }

        /// <summary>
        /// Groups reuse the alias pattern. Existence checks, single reads and deletes take the
        /// group name, while listing takes a domain.
        /// </summary>
        public Uri GroupExists(string groupName)
        {
            return new Uri(_baseUri, $"MailServer/GroupExists/{PrepareParam(groupName)}/");
        }

        /// <summary>
        /// The segment is a domain name, from which the server is asked for all groups. The member
        /// has no way to filter further through the path.
        /// </summary>
        public Uri GetGroups(string domainName)
        {
            return new Uri(_baseUri, $"MailServer/GetGroups/{PrepareParam(domainName)}/");
        }

        public Uri GetGroup(string groupName)
        {
            return new Uri(_baseUri, $"MailServer/GetGroup/{PrepareParam(groupName)}/");
        }

        /// <summary>
        /// Create and update for groups are plain properties, so each read allocates a new `Uri`
        /// and callers can store the result if they need it repeatedly.
        /// </summary>
        public Uri CreateGroup => new Uri(_baseUri, "MailServer/CreateGroup");

        public Uri UpdateGroup => new Uri(_baseUri, "MailServer/UpdateGroup");

        /// <summary>
        /// The group name is passed through `PrepareParam` exactly as in `GroupExists`, so both
        /// routes address the same resource identifier.
        /// </summary>
        public Uri DeleteGroup(string groupName)
        {
            return new Uri(_baseUri, $"MailServer/DeleteGroup/{PrepareParam(groupName)}/");
        }

        /// <summary>
        /// Mailing lists follow the same six-operation shape as accounts, aliases and groups.
        /// Existence checks take the list name.
        /// </summary>
        public Uri ListExists(string listName)
        {
            return new Uri(_baseUri, $"MailServer/ListExists/{PrepareParam(listName)}/");
        }

        /// <summary>
        /// Takes a domain name, as in `GetGroups` and `GetMailAliases`.
        /// </summary>
        public Uri GetLists(string domainName)
        {
            return new Uri(_baseUri, $"MailServer/GetLists/{PrepareParam(domainName)}/");
        }

        public Uri GetList(string listName)
        {
            return new Uri(_baseUri, $"MailServer/GetList/{PrepareParam(listName)}/");
        }

        /// <summary>
        /// Argument-free, like the other create and update routes in the `MailServer` group.
        /// </summary>
        public Uri CreateList => new Uri(_baseUri, "MailServer/CreateList");

        public Uri UpdateList => new Uri(_baseUri, "MailServer/UpdateList");

        /// <summary>
        /// This is the last `MailServer/` route. Every route after this point sits under
        /// `MicrosoftOnlineServices/`.
        /// </summary>
        public Uri DeleteList(string listName)
        {
            return new Uri(_baseUri, $"MailServer/DeleteList/{PrepareParam(listName)}/");
        }

        /// <summary>
        /// From here on, most members are expression-bodied properties with a fixed route and no
        /// arguments. Only a few take identifiers, which are appended as path segments.
        /// </summary>
        public Uri GetAzurePlanCatalogItemId => new Uri(_baseUri, "MicrosoftOnlineServices/GetAzurePlanCatalogItemId");
        public Uri GetAADUsers => new Uri(_baseUri, "MicrosoftOnlineServices/GetAADUsers");
        public Uri GetAADUser => new Uri(_baseUri, "MicrosoftOnlineServices/GetAADUser");
        public Uri SetAADUserDateProperty => new Uri(_baseUri, "MicrosoftOnlineServices/SetAADUserDateProperty");
        public Uri GetAADUsersStrongAuthenticationData => new Uri(_baseUri, "MicrosoftOnlineServices/GetAADUsersStrongAuthenticationData");
        public Uri SetAadUserLocationAttributes => new Uri(_baseUri, "MicrosoftOnlineServices/SetAadUserLocationAttributes");
        /// <summary>
        /// Properties prefixed `Mos` keep the prefix only in the member name. The route segment
        /// here is `UpdateTransportRulePriority`, without it.
        /// </summary>
        public Uri MosUpdateTransportRulePriority => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateTransportRulePriority");
        public Uri MosEnableMailboxRule => new Uri(_baseUri, "MicrosoftOnlineServices/EnableMailboxRule");
        public Uri MosDisableMailboxRule => new Uri(_baseUri, "MicrosoftOnlineServices/DisableMailboxRule");
        public Uri RemoveExchangeOnlineDynamicDistributionGroup => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveExchangeOnlineDynamicDistributionGroup");
        public Uri GetExchangeOnlineDynamicDistributionGroups => new Uri(_baseUri, "MicrosoftOnlineServices/GetExchangeOnlineDynamicDistributionGroups");
        public Uri UpdateExchangeOnlineDynamicDistributionGroup => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateExchangeOnlineDynamicDistributionGroup");
        public Uri CreateExchangeOnlineDynamicDistributionGroup => new Uri(_baseUri, "MicrosoftOnlineServices/CreateExchangeOnlineDynamicDistributionGroup");
        public Uri GetExchangeOnlineMailboxUsageAndLimitOnly => new Uri(_baseUri, "MicrosoftOnlineServices/GetExchangeOnlineMailboxUsageAndLimitOnly");
        public Uri GetAllDevices => new Uri(_baseUri, "MicrosoftOnlineServices/GetAllDevices");
        public Uri AddAipLabelAndProtectDocument => new Uri(_baseUri, "MicrosoftOnlineServices/AddAipLabelAndProtectDocument");
        /// <summary>
        /// The tenant is a non-nullable `Guid`, converted by `PrepareParam` before becoming the
        /// single path segment.
        /// </summary>
        public Uri CustomerExist(Guid tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/CustomerExist/{PrepareParam(tenantId)}/");
        public Uri IsAllowedDelegateAccessForCustomer(Guid tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/IsAllowedDelegateAccessForCustomer/{PrepareParam(tenantId)}/");
        public Uri GetProfileByTenantId(Guid tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/GetProfileByTenantId/{PrepareParam(tenantId)}/");
        /// <summary>
        /// Puts both the tenant and the budget amount in the path, in that order. The decimal's
        /// text form depends entirely on what `PrepareParam` produces for it.
        /// </summary>
        public Uri SetCustomerBudget(Guid tenantId, decimal budget) => new Uri(_baseUri, $"MicrosoftOnlineServices/SetCustomerBudget/{PrepareParam(tenantId)}/{PrepareParam(budget)}/");
        public Uri GetCustomerBudget(Guid tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/GetCustomerBudget/{PrepareParam(tenantId)}/");
        public Uri UpdateProfile => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateProfile");
        public Uri CreateCustomer => new Uri(_baseUri, "MicrosoftOnlineServices/CreateCustomer");
        /// <summary>
        /// Takes the tenant id as a `string` rather than the `Guid` used by `CustomerExist` and
        /// similar members, so the caller supplies the text form directly.
        /// </summary>
        public Uri CreateProductUpgradeRequest(string tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/CreateProductUpgradeRequest/{PrepareParam(tenantId)}/");
        /// <summary>
        /// The customer id comes first and the subscription id second, each in its own segment,
        /// both as strings.
        /// </summary>
        public Uri GetAzurePlanSubscriptions(string customerId, string subscriptionId) => new Uri(_baseUri, $"MicrosoftOnlineServices/GetAzurePlanSubscriptions/{PrepareParam(customerId)}/{PrepareParam(subscriptionId)}/");
        /// <summary>
        /// The tenant id comes first, then the upgrade id. This is the follow-up to
        /// `CreateProductUpgradeRequest`, which takes only the tenant.
        /// </summary>
        public Uri CheckStatusProductUpgradeRequest(string tenantId, string upgradeId) => new Uri(_baseUri, $"MicrosoftOnlineServices/CheckStatusProductUpgradeRequest/{PrepareParam(tenantId)}/{PrepareParam(upgradeId)}/");
        public Uri CheckProductUpgradeEligibility(string tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/CheckProductUpgradeEligibility/{PrepareParam(tenantId)}/");
        /// <summary>
        /// Addresses the customer by tenant `Guid`. `DeletePartnerCustomerRelationship` on the next
        /// line uses an identical shape with a different operation segment.
        /// </summary>
        public Uri DeleteCustomer(Guid tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/DeleteCustomer/{PrepareParam(tenantId)}/");
        public Uri DeletePartnerCustomerRelationship(Guid tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/DeletePartnerCustomerRelationship/{PrepareParam(tenantId)}/");
        public Uri AddO365Domain => new Uri(_baseUri, "MicrosoftOnlineServices/AddO365Domain");
        public Uri ChangeO365DomainType => new Uri(_baseUri, "MicrosoftOnlineServices/ChangeO365DomainType");
        public Uri GetO365Domain => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365Domain");
        public Uri GetO365DomainVerificationDns => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365DomainVerificationDns");
        public Uri VerifyO365Domain => new Uri(_baseUri, "MicrosoftOnlineServices/VerifyO365Domain");
        public Uri CreateO365User => new Uri(_baseUri, "MicrosoftOnlineServices/CreateO365User");
        public Uri CreateUserInAAD => new Uri(_baseUri, "MicrosoftOnlineServices/CreateUserInAAD");
        public Uri RemoveO365User => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveO365User");
        /// <summary>
        /// Takes a nullable `Guid`. How a null tenant is rendered into the segment is left to the
        /// nullable overload of `PrepareParam`.
        /// </summary>
        public Uri GetO365ApiClientCredential(Guid? tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/GetO365ApiClientCredential/{PrepareParam(tenantId)}/");
        public Uri RegenerateO365ApiClientCredential(Guid? tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/RegenerateO365ApiClientCredential/{PrepareParam(tenantId)}/");
        public Uri RemoveO365ApiClientCredential(Guid? tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/RemoveO365ApiClientCredential/{PrepareParam(tenantId)}/");
        /// <summary>
        /// Shares the nullable-tenant shape of the three credential routes above it.
        /// </summary>
        public Uri O365RegisterNewApiClient(Guid? tenantId) => new Uri(_baseUri, $"MicrosoftOnlineServices/O365RegisterNewApiClient/{PrepareParam(tenantId)}/");
        public Uri RemoveO365Domain => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveO365Domain");
        public Uri SetO365UserPassword => new Uri(_baseUri, "MicrosoftOnlineServices/SetO365UserPassword");
        public Uri SetO365UserEnabling => new Uri(_baseUri, "MicrosoftOnlineServices/SetO365UserEnabling");
        public Uri SetO365PasswordPolicy => new Uri(_baseUri, "MicrosoftOnlineServices/SetO365PasswordPolicy");
        public Uri SetO365UserPasswordNeverExpire => new Uri(_baseUri, "MicrosoftOnlineServices/SetO365UserPasswordNeverExpire");
        public Uri SetO365UserPasswordNeverExpireUsingObjectId => new Uri(_baseUri, "MicrosoftOnlineServices/SetO365UserPasswordNeverExpireUsingObjectId");
        public Uri SetO365UserPrincipalName => new Uri(_baseUri, "MicrosoftOnlineServices/SetO365UserPrincipalName");
        public Uri SynchronizeO365Users => new Uri(_baseUri, "MicrosoftOnlineServices/SynchronizeO365Users");
        public Uri VerifyServiceSettings => new Uri(_baseUri, "MicrosoftOnlineServices/VerifyServiceSettings");
        public Uri VerifyRefreshToken => new Uri(_baseUri, "MicrosoftOnlineServices/VerifyRefreshToken");
        public Uri GetO365AllTenantDomains => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365AllTenantDomains");
        public Uri GetResellerContracts => new Uri(_baseUri, "MicrosoftOnlineServices/GetResellerContracts");
        public Uri GetMosSubscriptions => new Uri(_baseUri, "MicrosoftOnlineServices/GetMosSubscriptions");
        /// <summary>
        /// The route segment is spelled exactly as `CreatMosOrder`. The member name matches it, so
        /// both would have to change together.
        /// </summary>
        public Uri CreatMosOrder => new Uri(_baseUri, "MicrosoftOnlineServices/CreatMosOrder");
        public Uri AssignLicenseToUser => new Uri(_baseUri, "MicrosoftOnlineServices/AssignLicenseToUser");
        public Uri AssignLicenseToUsers => new Uri(_baseUri, "MicrosoftOnlineServices/AssignLicenseToUsers");
        public Uri GetADUsersFromAADUsers => new Uri(_baseUri, "MicrosoftOnlineServices/GetADUsersFromAADUsers");
        public Uri SyncUserAttributes => new Uri(_baseUri, "MicrosoftOnlineServices/SyncUserAttributes");
        public Uri SyncUserAttributesFromOrgUser => new Uri(_baseUri, "MicrosoftOnlineServices/SyncUserAttributesFromOrgUser");
        public Uri SyncUserEmptyAttributesFromOrgUser => new Uri(_baseUri, "MicrosoftOnlineServices/SyncUserEmptyAttributesFromOrgUser");
        public Uri SyncUserMobilePhone => new Uri(_baseUri, "MicrosoftOnlineServices/SyncUserMobilePhone");
        public Uri SyncUserAttributesRemoteEmptyOnly => new Uri(_baseUri, "MicrosoftOnlineServices/SyncUserAttributesRemoteEmptyOnly");
        public Uri ChangeUserLicense => new Uri(_baseUri, "MicrosoftOnlineServices/ChangeUserLicense");
        public Uri RemoveLicenseFromUser => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveLicenseFromUser");
        public Uri GetUserO365Licenses => new Uri(_baseUri, "MicrosoftOnlineServices/GetUserO365Licenses");
        public Uri GetUsersO365Licenses => new Uri(_baseUri, "MicrosoftOnlineServices/GetUsersO365Licenses");
        public Uri GetO365Entitlements => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365Entitlements");
        public Uri GetO365DomainDnsRecords => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365DomainDnsRecords");
        public Uri GetUserO365ServicePlans => new Uri(_baseUri, "MicrosoftOnlineServices/GetUserO365ServicePlans");
        public Uri UpdateUserLicensesServicePlans => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateUserLicensesServicePlans");
        public Uri UpdateOfferLicenseQuantity => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateOfferLicenseQuantity");
        public Uri UpdateSubscriptionQuantity => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateSubscriptionQuantity");
        /// <summary>
        /// This is one of the few argument-taking routes in this group. The offer id goes through
        /// `PrepareParam`, while the plural `GetO365OffersDetail` below takes no path argument.
        /// </summary>
        public Uri GetO365OfferDetail(string offerId) => new Uri(_baseUri, $"MicrosoftOnlineServices/GetO365OfferDetail/{PrepareParam(offerId)}/");
        public Uri GetO365OffersDetail => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365OffersDetail");
        public Uri GetO365UserRoles => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365UserRoles");
        public Uri GetO365UsersRoles => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365UsersRoles");
        public Uri SetO365UserRoles => new Uri(_baseUri, "MicrosoftOnlineServices/SetO365UserRoles");
        public Uri GetAllO365Users => new Uri(_baseUri, "MicrosoftOnlineServices/GetAllO365Users");
        public Uri GetAllO365OrgUsers => new Uri(_baseUri, "MicrosoftOnlineServices/GetAllO365OrgUsers");
        public Uri SyncGroupWithO365 => new Uri(_baseUri, "MicrosoftOnlineServices/SyncGroupWithO365");
        public Uri UnSyncGroupWithO365 => new Uri(_baseUri, "MicrosoftOnlineServices/UnSyncGroupWithO365");
        public Uri GetAllO365Groups => new Uri(_baseUri, "MicrosoftOnlineServices/GetAllO365Groups");
        public Uri GetO365SecurityGroups => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365SecurityGroups");
        public Uri GetO365GroupMembers => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365GroupMembers");
        public Uri GetO365DistributionListGroups => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365DistributionListGroups");
        public Uri RemoveUserFromO365Group => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveUserFromO365Group");
        public Uri AddUserToO365Group => new Uri(_baseUri, "MicrosoftOnlineServices/AddUserToO365Group");
        public Uri GetAllAssignedLicenses => new Uri(_baseUri, "MicrosoftOnlineServices/GetAllAssignedLicenses");
        /// <summary>
        /// The member is `MosCheckAccountCredentials`, but the route segment is
        /// `CheckAccountCredentials`, following the `Mos` naming convention noted earlier.
        /// </summary>
        public Uri MosCheckAccountCredentials => new Uri(_baseUri, "MicrosoftOnlineServices/CheckAccountCredentials");
        public Uri GetExchangeOnlineMailBoxes => new Uri(_baseUri, "MicrosoftOnlineServices/GetExchangeOnlineMailBoxes");
        public Uri GetExchangeOnlinePublicFolders => new Uri(_baseUri, "MicrosoftOnlineServices/GetExchangeOnlinePublicFolders");
        public Uri GetMailboxGeneralInformation => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxGeneralInformation");
        public Uri CreateMailbox => new Uri(_baseUri, "MicrosoftOnlineServices/CreateMailbox");
        public Uri SetMailboxGeneralInformation => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailboxGeneralInformation");
        public Uri GetMailBoxContactInformation => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailBoxContactInformation");
        public Uri SetMailBoxContactInformation => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailBoxContactInformation");
        public Uri SetMailBoxCustomAttributes => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailBoxCustomAttributes");
        public Uri GetMailBoxMailTip => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailBoxMailTip");
        public Uri SetMailBoxMailTip => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailBoxMailTip");
        /// <summary>
        /// The route segment `SetMailboxType` carries no `Mos` prefix, even though the member name
        /// does.
        /// </summary>
        public Uri MosSetMailboxType => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailboxType");
        public Uri SetForwardingAddress => new Uri(_baseUri, "MicrosoftOnlineServices/SetForwardingAddress");
        public Uri GetMailboxEmailAddress => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxEmailAddress");
        public Uri SetMailBoxAddresses => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailBoxAddresses");
        public Uri GetOutboundConnectorList => new Uri(_baseUri, "MicrosoftOnlineServices/GetOutboundConnectorList");
        public Uri AddMailBoxAddress => new Uri(_baseUri, "MicrosoftOnlineServices/AddMailBoxAddress");
        public Uri GetMailboxOrganization => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxOrganization");
        public Uri SetMailboxOrganization => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailboxOrganization");
        public Uri GetMailboxUsage => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxUsage");
        public Uri GetMailboxesUsage => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxesUsage");
        public Uri GetMailboxDelegation => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxDelegation");
        public Uri SetMailboxDelegation => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailboxDelegation");
        public Uri GetExchangeOnlineDistributionGroups => new Uri(_baseUri, "MicrosoftOnlineServices/GetExchangeOnlineDistributionGroups");
        public Uri GetMailboxMemberOf => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxMemberOf");
        public Uri SetMailboxMemberOf => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailboxMemberOf");
        public Uri GetMailboxFeatures => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxFeatures");
        public Uri SetMailboxFeatures => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailboxFeatures");
        public Uri CreateDistributionGroup => new Uri(_baseUri, "MicrosoftOnlineServices/CreateDistributionGroup");
        public Uri DeleteDistributionGroup => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteDistributionGroup");
        public Uri GetDistributionGroupGeneralSettings => new Uri(_baseUri, "MicrosoftOnlineServices/GetDistributionGroupGeneralSettings");
        public Uri SetDistributionGroupGeneralSettings => new Uri(_baseUri, "MicrosoftOnlineServices/SetDistributionGroupGeneralSettings");
        public Uri GetExchangeOnlineMailbox => new Uri(_baseUri, "MicrosoftOnlineServices/GetExchangeOnlineMailbox");
        public Uri GetDistributionGroupEmailAdresses => new Uri(_baseUri, "MicrosoftOnlineServices/GetDistributionGroupEmailAdresses");
        public Uri SetDistributionGroupEmailAdresses => new Uri(_baseUri, "MicrosoftOnlineServices/SetDistributionGroupEmailAdresses");
        public Uri CheckEmailAdressesAvailability => new Uri(_baseUri, "MicrosoftOnlineServices/CheckEmailAdressesAvailability");
        public Uri GetExchangeOnlineDistributionGroup => new Uri(_baseUri, "MicrosoftOnlineServices/GetExchangeOnlineDistributionGroup");
        public Uri UpdateDistributionGroupMemberOf => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateDistributionGroupMemberOf");
        public Uri GetDistributionGroupPermissions => new Uri(_baseUri, "MicrosoftOnlineServices/GetDistributionGroupPermissions");
        public Uri SetDistributionGroupPermissions => new Uri(_baseUri, "MicrosoftOnlineServices/SetDistributionGroupPermissions");
        public Uri TestConnection => new Uri(_baseUri, "MicrosoftOnlineServices/TestConnection");
        public Uri EnableMailbox => new Uri(_baseUri, "MicrosoftOnlineServices/EnableMailbox");
        /// <summary>
        /// Paired with `EnableMailbox` above. Only this side carries the `Mos` prefix in its member
        /// name, and both routes omit it.
        /// </summary>
        public Uri MosDisableMailbox => new Uri(_baseUri, "MicrosoftOnlineServices/DisableMailbox");
        public Uri GetMailboxOofSettings => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxOofSettings");
        public Uri SetMailboxOofSettings => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailboxOofSettings");
        public Uri GetDistributionGroupMailFlow => new Uri(_baseUri, "MicrosoftOnlineServices/GetDistributionGroupMailFlow");
        public Uri SetDistributionGroupMailFlow => new Uri(_baseUri, "MicrosoftOnlineServices/SetDistributionGroupMailFlow");
        /// <summary>
        /// Resolves to `MicrosoftOnlineServices/GetAccount`, which is distinct from the
        /// `MailServer/GetAccount/{name}/` route built by `GetMailAccount`.
        /// </summary>
        public Uri MosGetAccount => new Uri(_baseUri, "MicrosoftOnlineServices/GetAccount");
        public Uri ContactExistWithEmail => new Uri(_baseUri, "MicrosoftOnlineServices/ContactExistWithEmail");
        public Uri GetMailContacts => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailContacts");
        public Uri RemoveContact => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveContact");
        /// <summary>
        /// The member carries a `Mos` prefix, while the route is `CreateContact`. It sits alongside
        /// the other contact routes, which use plain names.
        /// </summary>
        public Uri MosCreateContact => new Uri(_baseUri, "MicrosoftOnlineServices/CreateContact");
        public Uri GetContact => new Uri(_baseUri, "MicrosoftOnlineServices/GetContact");
        public Uri SetContact => new Uri(_baseUri, "MicrosoftOnlineServices/SetContact");
        public Uri GetContactMailFlow => new Uri(_baseUri, "MicrosoftOnlineServices/GetContactMailFlow");
        public Uri SetContactMailFlow => new Uri(_baseUri, "MicrosoftOnlineServices/SetContactMailFlow");
        public Uri GetMailboxMailFlow => new Uri(_baseUri, "MicrosoftOnlineServices/GetMailboxMailFlow");
        public Uri SetMailboxMailFlow => new Uri(_baseUri, "MicrosoftOnlineServices/SetMailboxMailFlow");
        public Uri GetRetentionPolicyTags => new Uri(_baseUri, "MicrosoftOnlineServices/GetRetentionPolicyTags");
        public Uri GetRetentionPolicyTag => new Uri(_baseUri, "MicrosoftOnlineServices/GetRetentionPolicyTag");
        /// <summary>
        /// This is the last route, following the same fixed-string, argument-free pattern as the
        /// retention-tag reads before it.
        /// </summary>
        public Uri CreateRetentionPolicyTag => new Uri(_baseUri, "MicrosoftOnlineServices/CreateRetentionPolicyTag");
    }
}
