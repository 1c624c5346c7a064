/*
 * Declares one broad contract through which the rest of the program reaches Microsoft cloud
 * tenants. It covers partner customers, subscriptions and offers; Entra ID users, groups, apps,
 * roles and authentication methods; Intune devices, apps and update profiles; Azure resource
 * inventory, monitoring, cost and backup; security signals; PST file handling; and Teams channel
 * documents. Most members name the target tenant through an OrganizationO365Settings value. Others
 * take a tenant id as a Guid or string, and some, such as offers, reseller contracts, invoices and
 * delegated admin relationships, take no tenant and act at partner level. Synchronous and
 * Task-returning members are mixed, and the only order between calls is where one member's output,
 * such as a query id or page token, feeds another.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Assignments;
using TalleRex.Providers.Base.Intune.Configs;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.SharePointOnlineServices;
using O365Profile = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Profile;
using CreateO365UserResult = TalleRex.Providers.HostedSolution.CreateO365UserResult;
using MosSubscription = TalleRex.Providers.MicrosoftOnlineServices.MosSubscription;
using MsolUserPasswordExpiryInfo = TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo;
using O365CreateCustomer = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CreateCustomer;
using O365DomainInfo = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo;
using User = TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User;
using UtilizationRecordAzurePlan = TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecordAzurePlan;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Network;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Compute;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Copilot;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Sql;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderForCloud;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Databases;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ActivityLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.RecoveryServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ResourceManagement;
using TalleRex.Providers.Base.MicrosoftOnlineServices.KeyVault;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Web;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ServicesHealth;
using TalleRex.Providers.Base.MicrosoftOnlineServices.VerifiedId;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport;
using TalleRex.Providers.Base.MicrosoftOnlineServices.LogAnalytics;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// Inherits three other service contracts, so every implementation must also provide all the
    /// SharePoint Online, Exchange Online and Teams members those interfaces declare. A caller
    /// holding this one reference can reach all of them without casting.
    /// </summary>
    public interface IMicrosoftOnlineServices : SharePointOnlineServices.ISharePointOnlineService, ExchangeOnlineServices.IExchangeOnlineServer, Teams.ITeamsService
    {
        // Customer service methods.
        Task<BoolResult> CustomerExist(System.Guid tenantId);

        /// <summary>
        /// Takes only the tenant Guid and yields a BoolResult inside a Task, so the answer exists
        /// only after awaiting. Like the other customer members in this group, it is keyed by Guid
        /// rather than by the OrganizationO365Settings used further down.
        /// </summary>
        Task<BoolResult> IsAllowedDelegateAccessForCustomer(System.Guid tenantId);

        /// <summary>
        /// Returns the O365Profile type aliased at the top of the file, the same type UpdateProfile
        /// accepts. A read-modify-write of a customer profile can therefore go through these two
        /// members with the same tenant Guid.
        /// </summary>
        Task<O365Profile> GetProfileByTenantId(System.Guid tenantId);

        /// <summary>
        /// No tenant id is passed in, so a tenant id needed by later customer members cannot come
        /// from this call's arguments. The input type is aliased from the non-Base namespace, while
        /// the result type comes from this namespace.
        /// </summary>
        Task<O365CustomerCreateResult> CreateCustomer(O365CreateCustomer profile);

        /// <summary>
        /// Returns a bare Task with no value, so the only way to learn of a failure is through the
        /// awaited task. It is a separate call from DeletePartnerCustomerRelationship below, even
        /// though both take the same tenant Guid.
        /// </summary>
        Task DeleteCustomer(System.Guid tenantId);
        Task DeletePartnerCustomerRelationship(System.Guid tenantId);

        /// <summary>
        /// The budget is a decimal, so an amount such as 1234.56 keeps its exact base-10 digits
        /// instead of a binary floating-point approximation. The value written here is the one
        /// GetCustomerBudget reads back for the same tenant Guid.
        /// </summary>
        Task SetCustomerBudget(Guid tenantId, decimal budget);

        Task<decimal> GetCustomerBudget(Guid tenantId);

        /// <summary>
        /// Asynchronous and Guid-keyed. UpdateProfileForIndirectPartner further down takes the same
        /// two arguments but runs synchronously, so the two are separate entry points and are not
        /// overloads.
        /// </summary>
        Task<ResultObject> UpdateProfile(System.Guid tenantId, O365Profile profile);

        // Organization methods.
        O365Profile GetOrganizationDetails(Guid tenantId);
        /// <summary>
        /// Synchronous sibling of GetProfileByTenantId under the indirect-partner name. Both return
        /// the same O365Profile alias, so code that only reads the profile can handle either result
        /// the same way.
        /// </summary>
        O365Profile GetProfileByTenantIdForInDirectPartner(Guid tenantId);

        /// <summary>
        /// Tenant-wide check keyed by Guid. IsUserOnPremiseSyncEnabled near the end of the
        /// interface asks the per-user question through OrganizationO365Settings and is awaited
        /// instead.
        /// </summary>
        bool IsTenantOnPremiseSyncEnabled(Guid tenantId);
        /// <summary>
        /// Takes the same tenant Guid and O365Profile pair as UpdateProfile. The result is returned
        /// directly as a ResultObject rather than inside a Task.
        /// </summary>
        ResultObject UpdateProfileForIndirectPartner(Guid tenantId, O365Profile profile);

        /// <summary>
        /// Every domain member from here to VerifyO365Domain takes the tenant's
        /// OrganizationO365Settings plus a plain domain name string. Between them they add,
        /// inspect, read, fetch verification DNS data for, verify and remove a domain. The
        /// interface itself imposes no order among these steps.
        /// </summary>
        O365DomainInfoResult AddO365Domain(
            OrganizationO365Settings settings, string domainName);

        /// <summary>
        /// Returns a ResultObject and not a bool or exception-only signal.
        /// GetO365DomainDependencies below is the member that lists what still refers to the
        /// domain, and it is a separate call.
        /// </summary>
        ResultObject RemoveO365Domain(OrganizationO365Settings settings, string domainName);

        /// <summary>
        /// The only awaited member of the domain group. It returns an IList of dependency records
        /// for one domain name.
        /// </summary>
        Task<IList<O365DomainDependencyInfo>> GetO365DomainDependencies(
            OrganizationO365Settings settings, string domainName);

        /// <summary>
        /// Returns the O365DomainInfo alias from the non-Base Office365 namespace. The same type
        /// fills the list returned by GetO365AllTenantDomains further down.
        /// </summary>
        O365DomainInfo GetO365Domain(
            OrganizationO365Settings settings, string domainName);

        /// <summary>
        /// Returns the DNS data used to prove ownership of the domain. VerifyO365Domain below takes
        /// the same settings and domain name and reports the outcome as a ResultObject.
        /// </summary>
        O365DomainVerificationDns GetO365DomainVerificationDns(
            OrganizationO365Settings settings, string domainName);

        /// <summary>
        /// Takes the same settings and domain name pair as the other domain members. Its result is
        /// a ResultObject.
        /// </summary>
        ResultObject VerifyO365Domain(OrganizationO365Settings settings, string domainName);

        // User service methods.
        CreateO365UserResult CreateO365User(OrganizationO365Settings settings,
            string userPrincipalName,
            string azureObjectId,
            string orgDistinguishedName,
            string managerPrincipalName,
            string managerAzureObjectId,
            bool passwordNeverExpired,
            OrganizationUser organizationUser
        );

        /// <summary>
        /// Keyed by both UPN and Azure object id. RestoreO365UserFromRecycleBin below takes the
        /// same three arguments and returns the same CreateO365UserResult type as CreateO365User,
        /// so a caller can treat a restore as an alternative path that yields a creation result.
        /// </summary>
        bool IsUserStillInRecycleBin(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId);
        /// <summary>
        /// Shares its result type with CreateO365User. Code that consumes a creation result can
        /// handle a restored user without a separate branch.
        /// </summary>
        CreateO365UserResult RestoreO365UserFromRecycleBin(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId);

        /// <summary>
        /// Takes an array of addresses and returns an array of holders, so one call can resolve
        /// several addresses. Nothing in the signature ties the output length to the input length.
        /// </summary>
        O365AddressHolder[] FindO365AddressHolders(OrganizationO365Settings settings, string[] addresses);

        /// <summary>
        /// A narrower creation path than CreateO365User. It takes only UPN, country and the
        /// never-expire flag, with no manager, distinguished name or OrganizationUser, and it
        /// reports through CreateUserInAADResult.
        /// </summary>
        CreateUserInAADResult CreateUserInAAD(OrganizationO365Settings settings,
            string userPrincipalName,
            string country,
            bool passwordNeverExpired
        );

        // List of methods, used for AD sync
        UsersResponse GetAADUsers(Guid tenantId, string deltaUrl);
        /// <summary>
        /// GetAADUsers just above takes a deltaUrl and returns a UsersResponse. This member takes
        /// only the tenant Guid and returns a flat array of User, where User is the AzureAD alias
        /// at the top of the file.
        /// </summary>
        User[] GetAADUsersFullData(Guid tenantId);

        /// <summary>
        /// Takes one userIdentifier string instead of the UPN and object id pair used by most user
        /// members here. SetAADUserDateProperty below uses the same single-identifier form.
        /// </summary>
        User GetAADUser(OrganizationO365Settings o365Settings, string userIdentifier);

        /// <summary>
        /// The property is named by a string, so a misspelled propertyName compiles and can only
        /// fail at run time. Only DateTime values can be written through this member.
        /// </summary>
        void SetAADUserDateProperty(OrganizationO365Settings o365Settings, string userIdentifier, string propertyName,
            DateTime value);

        /// <summary>
        /// Tenant-wide form that returns one model synchronously.
        /// GetAADUserStrongAuthenticationData below is the per-user form, keyed by Azure object id
        /// and awaited.
        /// </summary>
        UsersStrongAuthenticationModel GetAADUsersStrongAuthenticationData(OrganizationO365Settings settings);

        /// <summary>
        /// The single-user counterpart of the bulk member above. It identifies the user only by
        /// azureObjectId, with no UPN.
        /// </summary>
        Task<UserStrongAuthentication> GetAADUserStrongAuthenticationData(OrganizationO365Settings settings, string azureObjectId);

        /// <summary>
        /// Reports through an IntResult rather than a ResultObject, so the outcome is an
        /// integer-carrying result whose meaning comes from the implementation.
        /// </summary>
        IntResult RemoveO365User(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId);

        // Service principal methods
        void AssignRolesForTenantApplication(Guid tenantId);

        /// <summary>
        /// One of two DeleteRolesForTenantApplication overloads. This one takes only the tenant
        /// Guid, and the other also takes tenantAdminRefreshToken. Together they mirror the
        /// AssignRolesForTenantApplication and AssignRolesForTenantApplicationOnBehalfOfTenantAdmin
        /// pair above.
        /// </summary>
        void DeleteRolesForTenantApplication(Guid tenantId);

        /// <summary>
        /// Given its own name instead of being an overload of AssignRolesForTenantApplication. The
        /// delete side, by contrast, relies on overloading, so the two directions are called
        /// differently.
        /// </summary>
        void AssignRolesForTenantApplicationOnBehalfOfTenantAdmin(Guid tenantId, string tenantAdminRefreshToken);

        /// <summary>
        /// Compile-time overload choice depends on whether a refresh token string is passed. A null
        /// literal still selects this overload because it has two parameters.
        /// </summary>
        void DeleteRolesForTenantApplication(Guid tenantId, string tenantAdminRefreshToken);

        /// <summary>
        /// tenantId is a string here, while the customer members above use Guid, so a caller
        /// holding a Guid must format it. The credentials are both an input and the return value,
        /// and callers should keep the returned one.
        /// </summary>
        TenantAppCredentials CreateOrUpdateApplication(String tenantId, TenantAppCredentials tenantAppCredentials, string[] webRedirectUris);

        /// <summary>
        /// Takes the same string tenant id and credentials as CreateOrUpdateApplication. It answers
        /// with a plain bool.
        /// </summary>
        bool CheckApplicationExists(String tenantId, TenantAppCredentials tenantAppCredentials);

        /// <summary>
        /// AddApplicationApiPermissions, RemoveApplicationApiPermissions and GetApiPermissionsScope
        /// each come in two overloads. The second overload of each adds tenantAdminRefreshToken as
        /// the last argument, matching the admin-token pattern used for the role members above.
        /// </summary>
        void AddApplicationApiPermissions(string tenantId, TenantAppCredentials tenantAppCredentials,
            TenantAppPermissionsScope permissionsScope);
        
        /// <summary>
        /// Same arguments as the overload above plus the admin refresh token. C# picks between them
        /// by argument count.
        /// </summary>
        void AddApplicationApiPermissions(string tenantId, TenantAppCredentials tenantAppCredentials,
            TenantAppPermissionsScope permissionsScope, string tenantAdminRefreshToken);

        /// <summary>
        /// Returns a bool and takes no scope. The caller does not say which permissions to remove,
        /// unlike the add members, which take a TenantAppPermissionsScope.
        /// </summary>
        bool RemoveApplicationApiPermissions(string tenantId, TenantAppCredentials tenantAppCredentials);
        
        /// <summary>
        /// Token-taking overload of the member above, with the same bool result.
        /// </summary>
        bool RemoveApplicationApiPermissions(string tenantId, TenantAppCredentials tenantAppCredentials, string tenantAdminRefreshToken);

        /// <summary>
        /// Returns the same TenantAppPermissionsScope type the add members accept, so a scope read
        /// here can be passed straight back to AddApplicationApiPermissions.
        /// </summary>
        TenantAppPermissionsScope GetApiPermissionsScope(string tenantId,
            TenantAppCredentials tenantAppCredentials);
        
        /// <summary>
        /// Admin-token overload of GetApiPermissionsScope.
        /// </summary>
        TenantAppPermissionsScope GetApiPermissionsScope(string tenantId,
            TenantAppCredentials tenantAppCredentials, string tenantAdminRefreshToken);

        /// <summary>
        /// Takes the same parameters as CreateOrUpdateApplication, but with tenantAdminRefreshToken
        /// inserted before the redirect URIs. A caller moving between the two must reorder
        /// arguments, not just append one.
        /// </summary>
        TenantAppCredentials CreateOrUpdateApplicationByAdminCredentials(string tenantId, TenantAppCredentials tenantAppCredentials,
            string tenantAdminRefreshToken, string[] webRedirectUris);

        /// <summary>
        /// Returns the granted roles as a string array rather than a TenantAppPermissionsScope.
        /// Callers comparing against a scope must map between the two forms themselves.
        /// </summary>
        string[] GetTenantApplicationGrantedGraphRoles(string tenantId, TenantAppCredentials tenantAppCredentials);

        /// <summary>
        /// Returns a TenantAppCredentials value. A caller that keeps using the credentials it
        /// passed in instead of the returned ones may hold values that no longer match the
        /// application.
        /// </summary>
        TenantAppCredentials RegenerateApplicationCredentials(string tenantId, TenantAppCredentials tenantAppCredentials);

        /// <summary>
        /// The Teams presence app members share TeamsPresenceAppInfo as their result. Create is
        /// keyed by a display name, while validate, get and rotate identify the app by clientId,
        /// and only validate also takes a clientSecret.
        /// </summary>
        TeamsPresenceAppInfo CreateTeamsPresenceApp(string tenantId, string displayName);

        /// <summary>
        /// The only presence member that receives a secret from the caller. It returns the same
        /// info type as create, get and rotate.
        /// </summary>
        TeamsPresenceAppInfo ValidateTeamsPresenceApp(string tenantId, string clientId, string clientSecret);

        /// <summary>
        /// Read-only lookup by tenant and clientId.
        /// </summary>
        TeamsPresenceAppInfo GetTeamsPresenceApp(string tenantId, string clientId);

        /// <summary>
        /// Returns TenantsPresenceAppInfo after the rotation, so the caller receives the app state
        /// in the same form as from create. Key ids that DeleteTeamsPresenceAppPasswords below
        /// accepts are plain strings.
        /// </summary>
        TeamsPresenceAppInfo RotateTeamsPresenceAppSecret(string tenantId, string clientId);

        /// <summary>
        /// Takes an array of key ids, so several passwords can be removed in one call. It returns
        /// nothing, so there is no per-key outcome.
        /// </summary>
        void DeleteTeamsPresenceAppPasswords(string tenantId, string clientId, string[] keyIds);

        /// <summary>
        /// Takes the secret as an ordinary string and returns a string. The signature does not say
        /// what the returned string holds.
        /// </summary>
        string AddOrUpdateMfaClientPassword(string tenantId, string secret);
        
        /// <summary>
        /// Same parameter shape as CreateOrUpdateApplication, including the redirect URI array. The
        /// name restricts it to the update path.
        /// </summary>
        TenantAppCredentials UpdateApplicationByTenantAppCredentials(String tenantId, TenantAppCredentials tenantAppCredentials, string[] webRedirectUris);

        /// <summary>
        /// Both identifiers are strings, and the answer is a plain bool.
        /// </summary>
        bool IsExchangeOnlinePrincipalExists(string tenantId, string tenantAppId);

        /// <summary>
        /// Gets the expiration date status for all app registrations in the tenant.
        /// Results should be cached externally as each Graph call is slow.
        /// </summary>
        ApplicationExpiration[] GetApplicationsExpirations(string tenantId);

        /// <summary>
        /// Gets app registration hygiene fields (sign-in audience, publisher domain, branding, redirect URIs)
        /// for all applications in the tenant. Results should be cached externally.
        /// </summary>
        AppRegistrationHygieneItem[] GetAppRegistrationsHygiene(string tenantId);

        /// <summary>
        /// The app consent members from here to GetServicePrincipalSignInActivitiesPage each take
        /// only a string tenant id and return an array of report items, with no
        /// OrganizationO365Settings.
        /// </summary>
        ConsentedAppReportItem[] GetConsentedAppsReport(string tenantId);

        /// <summary>
        /// Separate from GetConsentedAppsReport above. It returns AppConsentAuditItem values and
        /// not report items, so callers needing both make two calls.
        /// </summary>
        AppConsentAuditItem[] GetConsentedAppsAudit(string tenantId);

        /// <summary>
        /// Returns consent state per service principal rather than per application registration.
        /// </summary>
        ServicePrincipalConsentItem[] GetServicePrincipalsConsentState(string tenantId);

        /// <summary>
        /// Same tenant-only shape as the other consent reports.
        /// </summary>
        AppConsentSignalItem[] GetAppConsentSignals(string tenantId);

        /// <summary>
        /// The only write member in this consent group. It takes a string appId and returns
        /// nothing.
        /// </summary>
        void GrantAdminConsent(string tenantId, string appId);

        /// <summary>
        /// Returns the full set in one array. The paged form below is the alternative when one
        /// array is too large.
        /// </summary>
        AppSignInActivityItem[] GetServicePrincipalSignInActivities(string tenantId);

        /// <summary>
        /// Paged form of the member above. It takes a page size and an opaque string token rather
        /// than a numeric index, the same pattern used by GetOAuth2PermissionGrantsReportPage,
        /// GetAuditLogRecordsPage and GetTenantSignInLogsPage, whereas GetAzureResourcesPage uses
        /// an int pageIndex.
        /// </summary>
        AppSignInActivitiesPage GetServicePrincipalSignInActivitiesPage(string tenantId, int pageSize, string pageToken);

        /// <summary>
        /// Takes the application by appId string and returns nothing.
        /// </summary>
        void DeleteTenantApplication(string tenantId, string appId);

        /// <summary>
        /// The password travels as a plain string parameter, and the user is identified by both UPN
        /// and Azure object id.
        /// </summary>
        ResultObject SetO365UserPassword(OrganizationO365Settings settings,
            string userPrincipalName,
            string password,
            string azureObjectId
        );

        /// <summary>
        /// A single bool, isEnable, both enables and disables the account, so one member covers
        /// both directions.
        /// </summary>
        ResultObject SetO365UserEnabling(OrganizationO365Settings settings,
            string userPrincipalName,
            string azureObjectId,
            bool isEnable
        );

        /// <summary>
        /// Puts domainName before the settings, unlike most members here, which take settings
        /// first. Positional calls must follow this order.
        /// </summary>
        ResultObject SetO365PasswordPolicy(string domainName,
            OrganizationO365Settings o365Settings,
            OrganizationPasswordSettings pswSettings);

        /// <summary>
        /// Identifies the user only by UPN. SetO365UserPasswordNeverExpireUsingObjectId below adds
        /// the Azure object id, and both return a ResultObject.
        /// </summary>
        ResultObject SetO365UserPasswordNeverExpire(string userPrincipalName,
            OrganizationO365Settings o365Settings, bool value);

        /// <summary>
        /// Awaited and returns no value. The parameter order is UPN first, then settings, the same
        /// as DisableUsersDevices below.
        /// </summary>
        Task RevokeSignInSessions(string userPrincipalName, OrganizationO365Settings o365Settings);

        /// <summary>
        /// Shares its parameter order with RevokeSignInSessions. The two can be awaited one after
        /// the other for the same user and settings.
        /// </summary>
        Task DisableUsersDevices(string userPrincipalName, OrganizationO365Settings o365Settings);

        /// <summary>
        /// Object-id variant of SetO365UserPasswordNeverExpire. It keeps the same trailing bool
        /// value.
        /// </summary>
        ResultObject SetO365UserPasswordNeverExpireUsingObjectId(string userPrincipalName, string azureObjectId,
            OrganizationO365Settings o365Settings, bool value);

        /// <summary>
        /// Takes the whole OrganizationUser rather than separate UPN and object id, plus the new
        /// UPN as a string.
        /// </summary>
        ResultObject SetO365UserPrincipalName(OrganizationUser user, string newUserPrincipalName, OrganizationO365Settings o365Settings);

        /// <summary>
        /// deleteUnmatchedUsers decides whether tenant users absent from the o365DbUsers array are
        /// part of the change. Passing false limits the call to the users supplied.
        /// </summary>
        SynchronizeO365UsersResult SynchronizeO365Users(OrganizationO365Settings settings, OrganizationUser[] o365DbUsers, bool deleteUnmatchedUsers);

        /// <summary>
        /// Takes no arguments and so checks the service-wide configuration rather than a tenant.
        /// The result is an IntResult.
        /// </summary>
        IntResult VerifyServiceSettings();

        /// <summary>
        /// VerifyRefreshToken checks the token without a tenant. VerifyTenantRefreshToken below
        /// takes a string tenant id for the per-tenant check.
        /// </summary>
        bool VerifyRefreshToken();
        bool VerifyTenantRefreshToken(string tenantId);
        
        /// <summary>
        /// Returns a List of the same O365DomainInfo alias that GetO365Domain returns for one
        /// domain.
        /// </summary>
        List<O365DomainInfo> GetO365AllTenantDomains(OrganizationO365Settings settings);
        
        /// <summary>
        /// Takes no arguments, so it works at partner level rather than for one customer.
        /// </summary>
        Task<O365ContractsResult> GetResellerContracts();

        /// <summary>
        /// Three subscription listings follow. This one filters by O365Offer, the Simplify form by
        /// an activeSubscriptionsOnly flag, and the Extra form takes only settings and returns the
        /// richer MosSubscriptionExtra type.
        /// </summary>
        Task<List<MosSubscription>> GetMosSubscriptions(OrganizationO365Settings settings, O365Offer offer);

        Task<List<MosSubscription>> GetMosSubscriptionsSimplify(OrganizationO365Settings settings, bool activeSubscriptionsOnly);

        Task<List<MosSubscriptionExtra>> GetMosSubscriptionsExtra(OrganizationO365Settings settings);

        /// <summary>
        /// The quantity is a plain int, so the signature does not exclude zero or negative values;
        /// any range check belongs to the implementation.
        /// </summary>
        Task CreatMosOrder(OrganizationO365Settings settings, O365Offer offer, int quantity);

        /// <summary>
        /// Takes the tenant as a string, unlike SuspendSubscription below, which uses a Guid.
        /// CancelOrder targets one order id, while this one takes no order id.
        /// </summary>
        Task CancelPendingOrders(string tenantId);

        Task CancelOrder(string tenantId, string orderId);

        /// <summary>
        /// Suspend and unsuspend form a pair taking the same Guid tenant and string subscription
        /// id.
        /// </summary>
        Task SuspendSubscription(Guid tenantId, string subscriptionId);
        Task UnsuspendSubscription(Guid tenantId, string subscriptionId);

        /// <summary>
        /// Returns a Guid rather than a result object, so a single assignment reports one
        /// identifier back.
        /// </summary>
        Guid AssignLicenseToUser(OrganizationUser user, OrganizationO365Settings settings, O365Offer offer);

        /// <summary>
        /// Bulk form of AssignLicenseToUser. It takes a List of users and one offer and returns a
        /// BulkAssignResult instead of one Guid per user.
        /// </summary>
        BulkAssignResult AssignLicenseToUsers(List<OrganizationUser> users, OrganizationO365Settings settings,
            O365Offer offer);

        /// <summary>
        /// Array in, array out. Each element is an OrganizationUser on both sides.
        /// </summary>
        OrganizationUser[] GetADUsersFromAADUsers(OrganizationO365Settings settings, OrganizationUser[] users);

        /// <summary>
        /// Receives two OrganizationUser values, the org user and the AD user, and syncImmutableId
        /// controls whether that one attribute is included in the sync.
        /// </summary>
        Task SyncUserAttributesFromOrgUser(OrganizationUser orgUser, OrganizationUser adUser, string userPrincipalName,
            string azureObjectId, string managerPrincipalName, string managerAzureObjectId,
            OrganizationO365Settings settings, bool syncImmutableId);

        /// <summary>
        /// Photos are raw byte arrays both here and in GetUserThumbnailPhoto below, so the bytes
        /// read can be written back to another user unchanged.
        /// </summary>
        void UpdateUserThumbnailPhoto(OrganizationO365Settings settings, string objectId, string userPrincipalName,
            byte[] photo);

        /// <summary>
        /// Returns the whole photo as one byte array held in memory.
        /// </summary>
        byte[] GetUserThumbnailPhoto(OrganizationO365Settings settings, string objectId, string userPrincipalName);

        /// <summary>
        /// SyncUserMobilePhone and SyncUserOffice share one shape: settings, UPN, object id, then
        /// the single string value to write.
        /// </summary>
        void SyncUserMobilePhone(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId,
            string mobilePhone);

        void SyncUserOffice(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId,
            string office);

        /// <summary>
        /// Takes the AD user as the source of location data and returns a string.
        /// </summary>
        string SetAadUserLocationAttributes(string userPrincipalName, string azureObjectId,
            OrganizationO365Settings settings, OrganizationUser adUser);

        /// <summary>
        /// Adds one offer and removes another in a single awaited call, returning a Guid.
        /// ChangeUserLicenseBySkuId below does the same with raw SKU Guids synchronously.
        /// </summary>
        Task<Guid> ChangeUserLicense(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings,
            O365Offer offerToAdd, O365Offer offerToRemove);

        /// <summary>
        /// SKU-based counterpart of ChangeUserLicense. Both SKU ids are Guids, so there is no null
        /// form to say 'nothing to remove'.
        /// </summary>
        Guid ChangeUserLicenseBySkuId(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings,
            Guid skuIdToAdd, Guid skuIdToRemove);

        /// <summary>
        /// Returns the SKU id as a string, while the SKU members here take Guid. A caller must
        /// parse the string, for example with Guid.Parse, before passing it on.
        /// </summary>
        Task<string> GetProductSkuId(OrganizationO365Settings o365Settings, O365Offer offer);

        /// <summary>
        /// Removes by SKU Guid and returns nothing.
        /// </summary>
        void RemoveLicenseFromUserBySkuId(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings,
            Guid skuId);

        /// <summary>
        /// Four license readers follow: an awaited per-user Extra form, a synchronous per-user
        /// Simple form, an awaited single-SKU form taking skuId as a string, and an awaited batch
        /// form over an OrganizationUser array.
        /// </summary>
        Task<List<O365UserLicense>> GetUserO365LicensesExtra(string userPrincipalName, string azureObjectId,
            OrganizationO365Settings settings);

        List<O365UserLicense> GetUserO365LicensesSimple(string userPrincipalName, string azureObjectId,
            OrganizationO365Settings settings);

        /// <summary>
        /// skuId is a string here but a Guid in the service-plan and change-license members.
        /// </summary>
        Task<O365UserLicense> GetUserO365LicenseExtra(string userPrincipalName, string azureObjectId, string skuId,
            OrganizationO365Settings settings);

        /// <summary>
        /// Returns one flat list for all users in the array.
        /// </summary>
        Task<List<O365UserLicense>> GetUsersO365LicensesExtra(OrganizationUser[] users,
            OrganizationO365Settings settings);

        /// <summary>
        /// Unlike the other domain members, takes the domain name first and the settings second,
        /// and returns DNS records in the DNS namespace.
        /// </summary>
        List<DNS.DnsRecord> GetO365DomainDnsRecords(string domain, OrganizationO365Settings settings);

        /// <summary>
        /// Two sources for a user's service plans under one SKU Guid: this synchronous one and the
        /// awaited ByPartnerAPI form below, which takes the same arguments.
        /// </summary>
        List<O365LicenseServicePlan> GetUserO365ServicePlans(string userPrincipalName, string azureObjectId,
            OrganizationO365Settings settings, Guid skuId);

        Task<List<O365LicenseServicePlan>> GetUserO365ServicePlansByPartnerAPI(string userPrincipalName, string azureObjectId,
           OrganizationO365Settings settings, Guid skuId);

        /// <summary>
        /// Takes the full list of licenses with their plans, so one call can update several SKUs.
        /// </summary>
        Task UpdateUserLicensesServicePlans(string userPrincipalName, string azureObjectId,
            OrganizationO365Settings settings, List<O365UserLicense> licenses);
        
        /// <summary>
        /// Returns Guid? inside a Task, so the awaited value can be null, and callers must check
        /// HasValue before using it.
        /// </summary>
        Task<Guid?> UpdateOfferSubscriptionsQuantity(OrganizationO365Settings settings, O365Offer offer, int quantity,
            SubscriptionStateAction subscriptionAction);

        /// <summary>
        /// maxAllowedValue is passed alongside quantity, so the upper bound comes from the caller
        /// rather than being fixed in the signature.
        /// </summary>
        Task UpdateSubscriptionQuantity(OrganizationO365Settings settings, string subscriptionId, int quantity,
            SubscriptionStateAction subscriptionAction, int maxAllowedValue);

        /// <summary>
        /// Single-offer and all-offers lookups. Neither takes a tenant, so they read the partner
        /// catalog.
        /// </summary>
        Task<O365Offer> GetO365OfferDetail(string offerId);
        Task<O365Offer[]> GetO365OffersDetail();
        /// <summary>
        /// Year and month are separate ints rather than a DateTime. The caller supplies both, and
        /// the signature does not check that month lies between 1 and 12.
        /// </summary>
        NewCommerceOffer[] GetNewCommerceOffers(int year, int month);
        /// <summary>
        /// Keyed by a market string with no tenant.
        /// </summary>
        NewCommercePrice[] GetNewCommercePriceList(string market);

        /// <summary>
        /// The period is a M365AppUsagePeriod enum value rather than the free-form period string
        /// used by the usage report members further down.
        /// </summary>
        M365AppUserDetail[] GetM365AppUsages(OrganizationO365Settings settings, M365AppUsagePeriod period);

        /// <summary>
        /// Read and write of a user's roles share the O365UserRoles type. SetO365UserRoles below
        /// takes the same identifiers plus the new roles.
        /// </summary>
        O365UserRoles GetO365UserRoles(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId);

        /// <summary>
        /// Takes ExchangeAccount values and returns OrganizationUser values carrying the roles.
        /// </summary>
        OrganizationUser[] GetO365UsersRoles(OrganizationO365Settings settings, ExchangeAccount[] accounts);

        void SetO365UserRoles(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, O365UserRoles newRoles);

        /// <summary>
        /// Retrieves the list of all entra ID (O365) users of the tenant
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        List<ExchangeAccount> GetAllO365Users(OrganizationO365Settings settings);
        /// <summary>
        /// Takes only a string tenant id and returns a list of strings rather than account objects.
        /// </summary>
        Task<List<string>> GetAllTenantUsers(string tenantId);

        /// <summary>
        /// The plain and Extra forms both return a List of OrganizationUser. The Extra form also
        /// takes an array of license SKU ids as strings.
        /// </summary>
        List<OrganizationUser> GetAllO365OrgUsers(OrganizationO365Settings settings);

        List<OrganizationUser> GetAllO365OrgUsersExtra(OrganizationO365Settings settings, string[] entraIdLicenseSkuIds);

        /// <summary>
        /// members is the desired set and oldMembers the previous one. deleteUnmatchedUsers widens
        /// the change to users outside the supplied lists, and onlyChecking asks for a result
        /// without the caller committing to the change.
        /// </summary>
        SyncGroupWithO365Result SyncGroupWithO365(OrganizationO365Settings settings,
            OrganizationSecurityGroup groupToSync, List<ExchangeAccount> members, List<ExchangeAccount> oldMembers, bool deleteUnmatchedUsers, bool onlyChecking);

        /// <summary>
        /// Takes the same settings and group as SyncGroupWithO365 but no member lists, and returns
        /// nothing.
        /// </summary>
        void UnSyncGroupWithO365(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync);

        /// <summary>
        /// The group listings differ by method and return shape: a List of all groups here, and
        /// arrays of security groups and distribution-list groups below.
        /// </summary>
        List<OrganizationSecurityGroup> GetAllO365Groups(OrganizationO365Settings settings);

        OrganizationSecurityGroup[] GetO365SecurityGroups(OrganizationO365Settings settings);

        /// <summary>
        /// Gets all distribution lists from partner
        /// </summary>
        OrganizationSecurityGroup[] GetPartnerSecurityGroups();

        /// <summary>
        /// Gets all o365 distribution  lists
        /// </summary>
        OrganizationSecurityGroup[] GetO365DistributionListGroups(OrganizationO365Settings settings);

        /// <summary>
        /// groupDisplayNameOrId accepts either a display name or an id in the same string.
        /// GetO365GroupTransitiveMemberIds below returns only id strings rather than accounts.
        /// </summary>
        ExchangeAccount[] GetO365GroupMembers(OrganizationO365Settings settings, string groupDisplayNameOrId);
        string[] GetO365GroupTransitiveMemberIds(OrganizationO365Settings settings, string groupDisplayNameOrId);

        /// <summary>
        /// Both Azure role readers take settings plus a subscription id string, so each call covers
        /// one subscription.
        /// </summary>
        AzureRoleDefinition[] GetAzureRoleDefinitions(OrganizationO365Settings o365Settings, string subscriptionId);

        AzureUserRoleAssignment[] GetAzureUserRoleAssignments(OrganizationO365Settings o365Settings, string subscriptionId);

        /// <summary>
        /// Remove and add take the group and one ExchangeAccount. AddUserToO365GroupMember further
        /// down does a similar add keyed by a group name string instead.
        /// </summary>
        void RemoveUserFromO365Group(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync, ExchangeAccount account);

        void AddUserToO365Group(OrganizationO365Settings settings, OrganizationSecurityGroup groupToSync,
            ExchangeAccount user);

        /// <summary>
        /// Awaited tenant-wide listing of assigned licenses.
        /// </summary>
        Task<MsolAccountLicense[]> GetAllAssignedLicenses(OrganizationO365Settings settings);

        /// <summary>
        /// Returns an array of ServiceHealth records for the tenant.
        /// </summary>
        ServiceHealth[] GetHealthOverviews(OrganizationO365Settings settings);

        /// <summary>
        /// Takes an array of UPNs so one call covers several OneDrives.
        /// GetO365OneDrivesInfoWithItemsNumber further down uses the same inputs and returns the
        /// same list type.
        /// </summary>
        List<O365OneDriveInfo> GetO365OneDrivesInfo(
            OrganizationO365Settings o365Settings, string[] usersPrincipalNames);

        /// <summary>
        /// The OneDrive owner members take the drive's user UPN first and the other owner's UPN
        /// second. GetSiteCollectionAdmins reads the current admins of that same drive.
        /// </summary>
        void SetOneDriveNewOwner(
            OrganizationO365Settings o365Settings, string userPrincipalName, string newOwnerPrincipalName);

        SiteUser[] GetSiteCollectionAdmins(OrganizationO365Settings settings, string userPrincipalName);

        void RemoveOneDriveOwner(
            OrganizationO365Settings o365Settings, string userPrincipalName, string ownerPrincipalName);

        /// <summary>
        /// The only awaited member among the OneDrive members. Its name ends in Async, unlike most
        /// awaited members here.
        /// </summary>
        Task RemoveOneDriveSharedLinksAsync(OrganizationO365Settings o365Settings, string userPrincipalName);

        /// <summary>
        /// Retention is a whole number of days in both the getter and the setter, so fractional
        /// days cannot be expressed.
        /// </summary>
        int GetSharePointOneDriveRetentionDays(OrganizationO365Settings o365Settings);

        void SetSharePointOneDriveRetentionDays(OrganizationO365Settings o365Settings, int retentionDays);

        /// <summary>
        /// The SharePoint list members key a site by URL string. They then identify a list by Guid,
        /// except GetListUserPermissions, which takes a list name.
        /// </summary>
        List<SiteList> GetSiteContexts(OrganizationO365Settings o365Settings, string siteUrl);

        string GetSharePointListNameById(OrganizationO365Settings o365Settings, string siteUrl, Guid id);

        /// <summary>
        /// Takes a upn, a site URL and the list Guid, and returns the user's mapped drive for that
        /// list.
        /// </summary>
        ListUserMappedDrive GetSharePointListUserMappedDrive(OrganizationO365Settings o365Settings, string upn, string siteUrl, Guid id);

        /// <summary>
        /// Name-based form. GetListUserPermissionsById below is the Guid-based form with the same
        /// return type, and both wrap results in ExternalLogResult.
        /// </summary>
        ExternalLogResult<List<LibraryUserPermission>> GetListUserPermissions(
            OrganizationO365Settings o365Settings, string siteUrl, ExchangeAccount[] accounts, string listName);

        ExternalLogResult<List<LibraryUserPermission>> GetListUserPermissionsById(
            OrganizationO365Settings o365Settings, string siteUrl, ExchangeAccount[] accounts, Guid listId);

        /// <summary>
        /// Single-account form of the permission readers. It returns one LibraryUserPermission
        /// rather than a list.
        /// </summary>
        ExternalLogResult<LibraryUserPermission> GetListOneUserPermissions(
            OrganizationO365Settings o365Settings, string siteUrl, ExchangeAccount account, Guid listId);

        /// <summary>
        /// Adding and removing a permission level take the same five arguments, so an add can be
        /// undone by passing identical values to RemoveListUserPermissionLevel.
        /// </summary>
        void AddListUserPermissionLevel(
            OrganizationO365Settings o365Settings, string siteUrl,
            string userPrincipalName, Guid listId, RoleDefinition roleDefinition);

        void RemoveListUserPermissionLevel(
            OrganizationO365Settings o365Settings, string siteUrl, string userPrincipalName,
            Guid listId, RoleDefinition roleDefinition);

        /// <summary>
        /// Returns a string. The delete and rename members below identify a shortcut by a
        /// driveItemId string.
        /// </summary>
        string AddOneDriveSharepointShortcut(
            OrganizationO365Settings o365Settings, string userPrincipalName, string shortcutName,
            string siteUrl, Guid listId);

        void DeleteOneDriveSharepointShortcut(
            OrganizationO365Settings o365Settings, string userPrincipalName, string driveItemId);

        void RenameOneDriveSharepointShortcut(
            OrganizationO365Settings o365Settings, string userPrincipalName, string driveItemId, string shortcutName);

        List<O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber(OrganizationO365Settings o365Settings, string[] usersPrincipalNames);

        /// <summary>
        /// Looks up password expiry by UPN only and returns the aliased MsolUserPasswordExpiryInfo
        /// type.
        /// </summary>
        MsolUserPasswordExpiryInfo GetUserPasswordExpiryInfo(OrganizationO365Settings o365Settings, string userPrincipalName);

        /// <summary>
        /// Returns a bool. The name says the assignment happens only if it is not yet present, so
        /// repeated calls are meant to be harmless.
        /// </summary>
        bool OrgAdminImpersonationAssignmentIfNotYet(OrganizationO365Settings o365Settings);

        #region Azure Plan

        /// <summary>
        /// The currency is a string and the period an AzurePlanInvoicePeriod, and no tenant is
        /// passed, so the records span the partner's customers.
        /// </summary>
        Task<UtilizationRecordAzurePlan[]> GetAzurePlanUtilizationRecordsV2(string currency, AzurePlanInvoicePeriod period);

        /// <summary>
        /// daysBefore is an int count of days back from the time of the call, for example 30 for
        /// roughly the last month.
        /// </summary>
        Task<PartnerInvoice[]> GetPartnerInvoicesAsync(int daysBefore);

        /// <summary>
        /// Returns only subscription ids as strings. GetAzurePlanSubscriptionsFullInfo below takes
        /// the same kind of arguments but returns full PartnerSubscription records.
        /// </summary>
        string[] GetAzurePlanSubscriptions(string customerId, string subscriptionId);

        PartnerSubscription[] GetAzurePlanSubscriptionsFullInfo(string customerId, string azurePlanSubscriptionId);

        /// <summary>
        /// Cancel and reactivate take the same three ids and both return the affected
        /// PartnerSubscription after awaiting.
        /// </summary>
        Task<PartnerSubscription> CancelAzurePlanEntitlement(string customerId, string azurePlanSubscriptionId, string entitlementId);

        Task<PartnerSubscription> ReactivateAzurePlanEntitlement(string customerId, string azurePlanSubscriptionId, string entitlementId);

        Task<PartnerSubscription> GetCustomerSubscription(string customerId, string subscriptionId);

        /// <summary>
        /// Synchronous and returns nothing, unlike the awaited subscription members around it.
        /// </summary>
        void UpdateSubscriptionFriendlyName(string customerId, string subscriptionId, string newFriendlyName);

        Task<PartnerBillingProfile> GetPartnerBillingProfile();

        #endregion

        #region Azure security center

        /// <summary>
        /// Takes a UPN and returns whether it is available in the tenant, as a plain bool.
        /// </summary>
        bool CheckO365UserAvailability(OrganizationO365Settings o365Settings, string userPrincipalName);

        /// <summary>
        /// The policy is read per subscription id. The update below takes the SecurityPolicy alone,
        /// so the subscription must be carried inside that object.
        /// </summary>
        SecurityPolicy GetSecurityPolicy(OrganizationO365Settings orgSettings, string subscriptionId);

        void UpdateSubscriptionSecurityPolicy(OrganizationO365Settings orgSettings, SecurityPolicy securityPolicy);

        /// <summary>
        /// The role is named by a string, so the check is only as exact as the role name passed in.
        /// </summary>
        bool IsAssignApiAppWithRoleToSubscription(OrganizationO365Settings orgSettings, string role);

        /// <summary>
        /// https://partner.microsoft.com/en-us/dashboard/commerce/offers
        /// This catalog item helps identify that the Azure Plan offer is with subscription
        /// </summary>
        Task<string> GetAzurePlanCatalogItemId();
        #endregion

        #region Microsoft 365 Backup

        /// <summary>
        /// The two package readers take only settings and return the same AzureBackupPackage type.
        /// </summary>
        Task<AzureBackupPackage> GetAzureBackupPackage(OrganizationO365Settings o365Settings);

        Task<AzureBackupPackage> GetMicrosoft365BackupPackage(OrganizationO365Settings o365Settings);

        /// <summary>
        /// The backup service app members that follow take an authCode and redirectUri from an
        /// authorization step. Register takes a confirmTakeover flag, and cancel-takeover takes the
        /// serviceAppId of the app involved.
        /// </summary>
        Task<M365BackupServiceAppStatus> GetM365BackupServiceAppStatus(OrganizationO365Settings o365Settings);

        Task<M365BackupServiceAppStatus> RegisterAndActivateM365BackupServiceApp(
            OrganizationO365Settings o365Settings,
            string authCode,
            string redirectUri,
            bool confirmTakeover);

        Task<M365BackupServiceAppStatus> CancelM365BackupServiceAppTakeover(
            OrganizationO365Settings o365Settings,
            string authCode,
            string redirectUri,
            string serviceAppId);

        /// <summary>
        /// Enrols one email address per call, using the same authCode and redirectUri pair as the
        /// service app members.
        /// </summary>
        Task<M365BackupNotificationEnrolmentResult> EnrolM365BackupNotificationRecipient(
            OrganizationO365Settings o365Settings,
            string authCode,
            string redirectUri,
            string email);

        /// <summary>
        /// Unlike register and cancel, removal needs only the serviceAppId and no authorization
        /// code.
        /// </summary>
        Task<M365BackupServiceAppStatus> RemoveM365BackupServiceApp(
            OrganizationO365Settings o365Settings,
            string serviceAppId);

        M365BackupBillingPolicyResult GetM365BackupBillingPolicies(OrganizationO365Settings o365Settings);

        /// <summary>
        /// Takes the subscription, resource group and region where the billing policy should live.
        /// GetM365BackupBillingPolicies above reads without those inputs.
        /// </summary>
        M365BackupBillingPolicyResult EnsureM365BackupBillingPolicy(
            OrganizationO365Settings o365Settings,
            string subscriptionId,
            string resourceGroup,
            string region);

        Task<M365BackupProtectionOverview> GetM365BackupProtectionOverview(OrganizationO365Settings o365Settings);

        /// <summary>
        /// Same input as GetM365BackupProtectionOverview. The WithUnits name marks the variant that
        /// also carries protection units.
        /// </summary>
        Task<M365BackupProtectionOverview> GetM365BackupProtectionOverviewWithUnits(OrganizationO365Settings o365Settings);

        Task<M365BackupSiteListResult> GetM365BackupSites(OrganizationO365Settings o365Settings);

        Task<M365BackupOnboardingResult> EnableM365BackupBilling(OrganizationO365Settings o365Settings);

        Task<M365BackupOnboardingResult> ReactivateM365BackupPolicies(OrganizationO365Settings o365Settings);

        /// <summary>
        /// Policy members are keyed by a workloadName string plus, after creation, a policyId.
        /// Create takes the initial resource ids and display name.
        /// </summary>
        Task<M365BackupPolicyChangeResult> CreateM365BackupPolicy(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string displayName,
            string[] resourceIds);

        /// <summary>
        /// Adds and removes in one call. Additions are resource ids while removals are unit ids, so
        /// the two arrays hold different kinds of identifier.
        /// </summary>
        Task<M365BackupPolicyChangeResult> UpdateM365BackupPolicyUnits(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId,
            string[] addResourceIds,
            string[] removeUnitIds);

        /// <summary>
        /// Returns a policy change result. GetM365BackupBulkJobStatus below takes a jobId together
        /// with the same workload and policy.
        /// </summary>
        Task<M365BackupPolicyChangeResult> BulkProtectM365BackupUnits(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId,
            string displayName,
            string[] resourceIds);

        Task<M365BackupPolicyChangeResult> GetM365BackupBulkJobStatus(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId,
            string jobId);

        /// <summary>
        /// The inclusion rule is given as an expression string. Update and delete address it by
        /// ruleId.
        /// </summary>
        Task<M365BackupRuleResult> CreateM365BackupInclusionRule(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId,
            string expression);

        Task<M365BackupPolicyChangeResult> DeactivateM365BackupPolicy(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId);

        Task<M365BackupRuleResult> UpdateM365BackupInclusionRule(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId,
            string ruleId,
            string expression);

        /// <summary>
        /// Deletion needs both unprotectEnrolledItems and confirmDeletion. A caller must pass
        /// confirmDeletion explicitly, as there is no default value.
        /// </summary>
        Task<M365BackupRuleResult> DeleteM365BackupInclusionRule(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId,
            string ruleId,
            bool unprotectEnrolledItems,
            bool confirmDeletion);

        /// <summary>
        /// Rename, delete, activate and deactivate all take workloadName and policyId and return
        /// M365BackupPolicyChangeResult.
        /// </summary>
        Task<M365BackupPolicyChangeResult> RenameM365BackupPolicy(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId,
            string displayName);

        Task<M365BackupPolicyChangeResult> DeleteM365BackupPolicy(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId,
            bool confirmDeletion);

        Task<M365BackupPolicyChangeResult> ActivateM365BackupPolicy(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId);

        /// <summary>
        /// Returns a preflight result from settings alone.
        /// </summary>
        Task<M365BackupPreflightResult> CheckM365BackupPreflight(OrganizationO365Settings o365Settings);

        Task<M365BackupProtectionUnitList> GetM365BackupProtectionUnits(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string policyId);

        /// <summary>
        /// Searches across several protection unit ids within one start and end DateTime window.
        /// The preference string further shapes the search.
        /// </summary>
        Task<M365BackupRestorePointSearch> SearchM365BackupRestorePoints(
            OrganizationO365Settings o365Settings,
            string[] protectionUnitIds,
            DateTime startDateTime,
            DateTime endDateTime,
            string preference);

        /// <summary>
        /// Browses a single protection unit. The queryExpression string narrows the items.
        /// </summary>
        Task<M365BackupRestorePointSearch> BrowseM365BackupRestorePoints(
            OrganizationO365Settings o365Settings,
            string protectionUnitId,
            DateTime startDateTime,
            DateTime endDateTime,
            string queryExpression);

        /// <summary>
        /// Restores from an array of restore point ids. activate chooses whether the session starts
        /// active, and destinationType is a free-form string.
        /// </summary>
        Task<M365BackupRestoreSession> StartM365BackupRestore(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string[] restorePointIds,
            string destinationType,
            bool activate);

        /// <summary>
        /// Granular form that takes one restore point plus the searchResponseId from an earlier
        /// search. GetM365BackupRestoreSession below reads the session by its id.
        /// </summary>
        Task<M365BackupRestoreSession> StartM365BackupGranularRestore(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string restorePointId,
            string searchResponseId,
            string destinationType,
            bool activate);

        Task<M365BackupRestoreSession> GetM365BackupRestoreSession(
            OrganizationO365Settings o365Settings,
            string workloadName,
            string restoreSessionId);

        /// <summary>
        /// Lists restore sessions across workloads, as it takes no workloadName.
        /// </summary>
        Task<M365BackupRestoreSessionList> GetM365BackupRestoreSessions(
            OrganizationO365Settings o365Settings);

        /// <summary>
        /// Generate a BPRT (Backup and Point-in-Time Restore) token using the BPRT-enrolled admin's user token.
        /// The token is generated via the Service Token Service which requires a user context with BPRT enrollment.
        /// </summary>
        /// <param name="o365Settings">Organization O365 settings</param>
        /// <param name="authCode">Authorization code from BPRT enrollment</param>
        /// <param name="redirectUri">Redirect URI used during authorization</param>
        /// <param name="expirationDays">Token expiration in days</param>
        /// <returns>BPRT token result</returns>
        Task<BprtTokenResult> GenerateBprtToken(
            OrganizationO365Settings o365Settings,
            string authCode,
            string redirectUri,
            int expirationDays);

        #endregion

        #region  Azure Verified Id

        /// <summary>
        /// State, callback key and PIN are plain strings, and the claims come from
        /// VerifiedIdClaims.
        /// </summary>
        Task<VerifiedIdIssuanceResult> CreateVerifiedIdIssuanceRequest(VerifiedId.VerifiedIdIssuerConfig cfg, VerifiedId.VerifiedIdClaims claims, string state, string callbackApiKey, string pinCode);
        /// <summary>
        /// The optional threshold defaults to 70 when omitted. C# compiles default values into each
        /// caller, so changing the 70 here affects existing callers only once they are rebuilt.
        /// </summary>
        Task<VerifiedIdPresentationResult> CreateVerifiedIdPresentationRequest(VerifiedId.VerifiedIdIssuerConfig cfg, string state, string callbackApiKey, int matchConfidenceThreshold = 70);

        #endregion

        #region  Azure Advisor

        /// <summary>
        /// An overload of GetAdvisorRecommendations keyed by tenant and subscription strings. The
        /// later overload takes settings and a category and returns a different item type, and C#
        /// tells the two apart by their parameter lists.
        /// </summary>
        AzureAdvisor.Recommendation[] GetAdvisorRecommendations(string tenantId, string subscriptionId);

        #endregion

        #region  Azure OMS workspaces

        /// <summary>
        /// The OMS members address a workspace by resource group name and workspace name.
        /// </summary>
        AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName);

        /// <summary>
        /// The single bool on switches collection of the named event log on or off.
        /// </summary>
        void SetupAzureOmsWorkspaceEventLog(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string eventLog, bool on);

        /// <summary>
        /// Takes the location, managed domain, resource group, virtual network, two subnets and
        /// their address ranges as separate strings, so every network detail comes from the caller.
        /// RemoveAzureADDomainService has a flag to also remove the network and group.
        /// </summary>
        void CreateAzureADDomainService(OrganizationO365Settings o365Settings, 
            string azureLocation, string managedDomain, 
            string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string workloadSubnetName,
            string domainServiceSubnetAddressRange, string workloadSubnetAddressRange);

        /// <summary>
        /// retentionInDays is a plain int, and the event log names are an array, so several logs
        /// can be configured in one call.
        /// </summary>
        AzureOMSWorkspace CreateOrUpdateAzureOMSWorkspace(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, 
            string azureLocation, int retentionInDays,
            string[] windowsEventLogNames, SkuNameEnum skuName);

        void RemoveAzureOMSWorkspace(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName);

        AzureOMSWorkspace[] GetAzureOMSWorkspaces(OrganizationO365Settings o365Settings);

        /// <summary>
        /// Reads activity alerts from the named workspace.
        /// </summary>
        AzureActivityItem[] QueryAzureActivityAlerts(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName);
        
        #endregion

        #region Azure ADDomain

        AzureResource GetAzureADDomainService(OrganizationO365Settings o365Settings);
        
        /// <summary>
        /// removeVirtualNetworkAndResourceGroup widens the removal beyond the domain service
        /// itself.
        /// </summary>
        void RemoveAzureADDomainService(OrganizationO365Settings o365Settings, bool removeVirtualNetworkAndResourceGroup);
        
        AzureLocation[] GetAzureDomainServiceLocations(OrganizationO365Settings o365Settings);

        /// <summary>
        /// The location filter is expressed as a provider namespace plus resource type name, both
        /// strings.
        /// </summary>
        AzureLocation[] GetAzureLocationsForResourceType(OrganizationO365Settings o365Settings, string providerNameSpace, string resourceTypeName);

        AzureResourceGroup[] GetAzureResourceGroups(OrganizationO365Settings o365Settings);

        AzureVirtualNetwork[] GetAzureVirtualNetworks(OrganizationO365Settings o365Settings, string resourceGroupName);

        #endregion

        #region Azure roles

        /// <summary>
        /// Takes only settings. The name says roles are assigned only if absent, so repeat calls
        /// are meant to be harmless.
        /// </summary>
        void AssignRequiredAzureSubscriptionsRolesIfNotExists(OrganizationO365Settings o365Settings);

        /// <summary>
        /// Assign and delete take the same five arguments, so a role can be removed by repeating
        /// the assignment's values. Both name the role by string.
        /// </summary>
        void AssignAzureRoleToUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName, string subscriptionId);

        void DeleteAzureRoleFromUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName, string subscriptionId);

        /// <summary>
        /// Takes only a UPN with no settings or tenant.
        /// </summary>
        bool IsMfaEnabled(string userPrincipalName);

        #endregion

        #region Devices

        /// <summary>
        /// Device listing, registration policy and quota all take only the tenant settings.
        /// </summary>
        AadDevice[] GetAllDevices(OrganizationO365Settings settings);

        DeviceRegistrationServicePolicy GetADDDeviceRegistrationServicePolicy(OrganizationO365Settings settings);

        /// <summary>
        /// The quota is an int, and the signature sets no bounds on it.
        /// </summary>
        void SetDeviceRegistrationQuota(OrganizationO365Settings settings, int quota);

        #endregion

        #region Entra ID

        EnterpriseStateRoaming GetEnterpriseStateRoamingModel(OrganizationO365Settings settings);

        /// <summary>
        /// These Entra ID readers each take settings and return a model type. Update members return
        /// a bool or nothing.
        /// </summary>
        IntuneAndroidManagedStoreSettings GetIntuneAndroidManagedStoreSettings(OrganizationO365Settings settings);

        IntuneApplePushNotificationCertificate GetIntuneApplePushNotificationCertificate(OrganizationO365Settings settings);

        PasswordResetPoliciesModel GetPasswordResetPoliciesModel(OrganizationO365Settings settings);

        /// <summary>
        /// Returns a bool, so the outcome arrives as a flag rather than a result object.
        /// </summary>
        bool UpdatePasswordResetPolicy(OrganizationO365Settings settings, PasswordResetPoliciesUpdateModel updateModel);

        UserSettingsModel GetUserSettingsModel(OrganizationO365Settings settings);

        bool UpdateDirectoriesProperties(OrganizationO365Settings settings, DirectoriesPropertiesUpdateModel updateModel);

        AuthorizationPolicy GetAuthorizationPolicy(OrganizationO365Settings settings);

        /// <summary>
        /// Writes only the user-consent part of the authorization policy read by
        /// GetAuthorizationPolicy above.
        /// </summary>
        void UpdateAuthorizationPolicyUserConsent(OrganizationO365Settings settings, AuthorizationPolicyUserConsent userConsent);

        LoginTenantBrandings GetLoginTenantBrandingsDefault(OrganizationO365Settings settings);

        OrganizationBranding GetOrganizationBrandingDefault(OrganizationO365Settings o365Settings);

        TenantSkuInfoModel GetTenantSkuInfo(OrganizationO365Settings settings);

        MfaExpandedTenantModel GetMfaExpandedTenantModel(OrganizationO365Settings settings);

        SecurityDefaultsPolicy GetSecurityDefaultsPolicy(OrganizationO365Settings settings);

        /// <summary>
        /// Takes back the same SecurityDefaultsPolicy type that the getter returns, so a
        /// read-modify-write uses the one type.
        /// </summary>
        void UpdateSecurityDefaultsPolicy(OrganizationO365Settings settings, SecurityDefaultsPolicy policy);

        AzureResource[] GetAzureResources(OrganizationO365Settings o365Settings);

        /// <summary>
        /// Looking for azure resources with optional pagination attributes. If pageSize = 0 - returns all azure resources.
        /// </summary>
        AzureResourcesPage GetAzureResourcesPage(OrganizationO365Settings o365Settings, int pageSize, int pageIndex);

        #endregion

        #region Azure monitor

        /// <summary>
        /// The monitor create-or-update members take a resource group plus a location used when the
        /// resource group is new.
        /// </summary>
        ActionGroupObject CreateOrUpdateAzureEmailActionGroup(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, ActionGroupObject actionGroupEntity);

        /// <summary>
        /// Takes the alert's filters as arrays of event levels and statuses plus caller, operation
        /// name and saved search strings. The actionGroupId links it to an action group created by
        /// the member above.
        /// </summary>
        ActivityLogAlertTemplate CreateOrUpdateAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId,
            AlertCategory category,
            string operationName, string savedSearchName, string savedSearchQuery,
            AlertEventLevel[] eventLevels, AlertStatus[] statuses, string caller, string actionGroupId, bool enabled);
        /// <summary>
        /// Deletes by template name plus resource type string.
        /// </summary>
        void DeleteAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType);

        /// <summary>
        /// evaluationFrequency and windowSize are strings, and severity an int. MetricCriteria is
        /// an array, so several conditions can be set in one alert.
        /// </summary>
        MetricAlertTemplate CreateOrUpdateAzureMetricAlert(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId,
            string actionGroupId, bool enabled, int severity, string savedSearchName, string savedSearchQuery,
            string evaluationFrequency, string windowSize, MetricCriteria[] metricCriterias);
        void DeleteAzureMetrisAlert(OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType);

        /// <summary>
        /// Reads one activity log alert by resource group and name.
        /// </summary>
        ActivityLogAlertTemplate GetAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string name);
        AlertTemplate[] GetAzureAlertRules(OrganizationO365Settings o365Settings);
        /// <summary>
        /// Richer form of GetAzureAlertRules, returning detail objects in place of templates.
        /// </summary>
        AzureAlertRuleDetails[] GetAzureAlertRulesWithDetails(OrganizationO365Settings o365Settings);
        ActivityLogOperation[] GetAzureActivityLogOperations(OrganizationO365Settings o365Settings, string resourceType);
        MetricDefinition[] GetAzureMetricDefinitions(OrganizationO365Settings o365Settings, string resourceType);
        SavedSearch[] GetAzureSavedSearches(OrganizationO365Settings o365Settings, string workspaceResourceId);

        /// <summary>
        /// Create-or-update for log alert actions takes one request object. Deletion below takes
        /// only the template name.
        /// </summary>
        LogAlertActionTemplate CreateOrUpdateAzureLogAlertAction(OrganizationO365Settings o365Settings, LogAlertRuleRequest request);
        void DeleteAzureAzureLogAlertAction(OrganizationO365Settings o365Settings, string templateName);

        #endregion

        #region Partner Customer Agreements

        /// <summary>
        /// Returns a bool inside a Task, keyed by customer id.
        /// </summary>
        Task<bool> CheckCustomerAgreementsExistanse(string customerId);

        /// <summary>
        /// attestationId defaults to null. A caller can link an attestation by passing the Guid
        /// returned from CreateEnhancedAttestation below.
        /// </summary>
        Task CreateCustomerAgreement(string customerId, string firstName, string lastName, string email, string phoneNumber, DateTime dateAgreedUtc, Guid? attestationId = null);

        Task<MSCloudAgreement[]> GetCustomerAgreements(string customerId);

        /// <summary>
        /// Returns a Guid that GetEnhancedAttestationStatus takes back to read the status as a
        /// string.
        /// </summary>
        Task<Guid> CreateEnhancedAttestation(string country, string language, string companyName,
            string firstName, string lastName, string email, string phoneNumber);

        Task<string> GetEnhancedAttestationStatus(Guid attestationId);

        #endregion

        #region PST Export/Archiving API

        /// <summary>
        /// FileExists takes a FileNameContainer, while FilesExists takes a folder and a search
        /// pattern, so the two check different things despite their similar names.
        /// </summary>
        bool FileExists(FileNameContainer filePath);

        bool FilesExists(string folderName, string pattern);

        void FileCreate(FileNameContainer filePath);

        void FileDelete(FileNameContainer filePath);

        /// <summary>
        /// Takes a folder and pattern and returns matching names as strings.
        /// </summary>
        string[] GetFiles(string folderName, string pattern);

        /// <summary>
        /// PersonalStorageTryOpen and PersonalStorageCreate both take a FileNameContainer, while
        /// the later PST members take the PST file name as a plain string.
        /// </summary>
        void PersonalStorageTryOpen(FileNameContainer pstFile);

        void CheckAsposeEmailLicense();

        /// <summary>
        /// processState is an int, and the result is a HashSet of strings, so duplicate entries
        /// collapse and lookups by item id are quick.
        /// </summary>
        HashSet<string> GetExportMailboxProcessStateHash(string processInfoFileName, int processState);

        void PersonalStorageCreate(FileNameContainer pstFile);

        /// <summary>
        /// Adds one named subfolder under the root of the named PST file.
        /// </summary>
        void PersonalStorageRootFolderAddSubFolder(string pstFileName, string folderName);

        /// <summary>
        /// Takes the mailbox folders, their change list and the primary mailbox folder name.
        /// GetFolderIdFromPst below takes the same context to resolve one folder.
        /// </summary>
        void CreateFoldersInPst(string pstFileName, EwsFolder[] folders, EwsFolderChange[] foldersChanges, string primaryPstMailboxFolder);

        /// <summary>
        /// Returns a string folder id. The Add*ToPstFolder members take this id as folderIdFromPst.
        /// </summary>
        string GetFolderIdFromPst(string pstFileName, string primaryPstMailboxFolder, EwsFolderChange[] foldersChanges, EwsFolder fcFolder);

        /// <summary>
        /// The four single-item add members share one shape: PST file, folder id, folder class,
        /// then the item as a byte array.
        /// </summary>
        void AddMessageToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] mapiMessage);

        void AddCalendarToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] calendar);

        void AddContactToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] contact);

        void AddTaskToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] task);

        /// <summary>
        /// Batch form of the single-item adds. It takes an array of MessageForSavingToPst instead
        /// of separate byte arrays.
        /// </summary>
        void AddItemsToPst(string pstFileName, MessageForSavingToPst[] mapiMessages);

        /// <summary>
        /// Records one item id in the process info file. GetExportMailboxProcessStateHash reads
        /// such entries back as a set.
        /// </summary>
        void WriteExportMailboxProcessItem(FileNameContainer processInfoFile, string itemId);

        /// <summary>
        /// Changes the folder class of an existing PST folder by its id.
        /// </summary>
        void ChangePstFolderClass(string pstFileName, string folderIdFromPst, string folderClass);

        /// <summary>
        /// Returns the item count of one folder as an int.
        /// </summary>
        int GetPstFolderItemsCount(string pstFileName, string folderIdFromPst);

        #endregion

        #region Adding new methods

        #region Guest users

        /// <summary>
        /// The Ext form returns the same GuestUser array type. Single-user members take the guest's
        /// objectId.
        /// </summary>
        GuestUser[] GetGuestUsers(OrganizationO365Settings settings);

        GuestUser[] GetGuestUsersExt(OrganizationO365Settings settings);

        GuestUser GetGuestUser(OrganizationO365Settings settings, string objectId);

        void RemoveGuestUser(OrganizationO365Settings settings, string objectId);

        /// <summary>
        /// Returns a string from the invitation. The message, redirect URL and display name are all
        /// plain strings.
        /// </summary>
        string InviteGuestUser(OrganizationO365Settings settings, string email, string inviteMessage, string redirectUrl,
            string displayName);

        /// <summary>
        /// Awaited, and takes the guest by objectId.
        /// </summary>
        Task SetGuestUserDisplayName(OrganizationO365Settings settings, string objectId, string displayName);
        #endregion

        #region Role management

        /// <summary>
        /// The role is named by a Guid object id, and members come back as a List of
        /// MsolRoleMember.
        /// </summary>
        List<MsolRoleMember> GetAADRoleMembersById(OrganizationO365Settings settings, Guid roleObjectId);

        #endregion

        #region Privileged Identity Management API

        /// <summary>
        /// The PIM members take a userPrincipalId and a roleDefinitionId as strings. The Simple
        /// form returns the same array type as the full form.
        /// </summary>
        EntraRoleAssignment[] GetRoleAssignmentInstances(OrganizationO365Settings settings, string userPrincipalId);
        EntraRoleAssignment[] GetRoleAssignmentInstancesSimple(OrganizationO365Settings settings, string userPrincipalId);

        /// <summary>
        /// simpleVersion selects the lighter result. The other reader uses a separate Simple method
        /// for the same choice.
        /// </summary>
        EntraRoleAssignment[] GetRoleEligibilityInstances(OrganizationO365Settings settings, string userPrincipalId, bool simpleVersion);

        void RemoveRoleEligibility(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId);

        /// <summary>
        /// endDateTime is nullable, so a caller can leave the end open. How a null end is handled
        /// is up to the implementation.
        /// </summary>
        void CreateRoleEligibility(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

        void RemoveRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId);

        /// <summary>
        /// Same arguments as CreateRoleEligibility.
        /// </summary>
        void ActivateEligibleRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

        DirectoryRole[] GetDirectoryRoleTemplates(OrganizationO365Settings settings);

        /// <summary>
        /// Returns expired assignments for one principal.
        /// </summary>
        EntraRoleAssignment[] GetExpiredRoleAssignments(OrganizationO365Settings settings, string userPrincipalId);

        void CreateRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

        void UpdateRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

        /// <summary>
        /// Overload of UpdateRoleAssignment that takes a duration in minutes instead of start and
        /// end times. For example, 90 gives a ninety-minute window starting from whenever the
        /// implementation begins it.
        /// </summary>
        void UpdateRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, int durationInMinutes);

        void UpdateRoleEligibility(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

        /// <summary>
        /// Takes only a nullable end time, with no start, so the existing start stays as is.
        /// </summary>
        void ExtendRoleAssignment(OrganizationO365Settings settings, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset? endDateTime);

        #endregion

        #region Powershell modules


        /// <summary>
        /// Checks and installs modules by name only. Neither member takes a version.
        /// </summary>
        bool IsPowershellModuleInstalled(string name);

        void InstallPowershellModule(string name);

        #endregion

        #region Azure Active Directory Identity Protection

        /// <summary>
        /// Takes an array of user ids. GetUsersAccountEnabled below uses the same input for a
        /// different answer.
        /// </summary>
        RiskyUsersModel GetRiskyUsers(OrganizationO365Settings settings, string[] userIds);

        UserAccountEnabled[] GetUsersAccountEnabled(OrganizationO365Settings settings, string[] userIds);

        /// <summary>
        /// Awaited, and dismisses several users at once.
        /// </summary>
        Task DismissRiskyUsers(OrganizationO365Settings settings, string[] userIds);
        
        /// <summary>
        /// startWithinLastXDays is nullable, so null means no time bound. Each filter is a string
        /// array of accepted values.
        /// </summary>
        RiskDetectionsModel GetRiskDetections(OrganizationO365Settings settings, int? startWithinLastXDays, string[] userIds, string[] riskDetails, string[] riskEventTypes, string[] riskLevels, string[] riskStates);

        /// <summary>
        /// Filters by RiskySignInRiskState values and user ids within the optional day window.
        /// </summary>
        RiskySignInsModel GetRiskySignIns(OrganizationO365Settings settings, int? startWithinLastXDays,
            RiskySignInRiskState[] riskStates, string[] userIds);

        #region Defender powered by MSGraph

        /// <summary>
        /// Unlike the risk members above, these take an item id and a string tenant id instead of
        /// settings.
        /// </summary>
        Task<RiskySignIn> GetRiskySignIn(string id, string tenantId);

        Task<RiskDetection> GetRiskyDetection(string id, string tenantId);
        
        RiskyUserModel GetRiskyUser(string id, string tenantId);

        #endregion

        #endregion

        #region Azure Active Directory

        /// <summary>
        /// The administrative unit members use a string tenant id and not settings. Membership
        /// changes identify the user by both UPN and object id.
        /// </summary>
        List<AadAdministrativeUnit> GetAllAdministrativeUnits(string tenantId);
        
        /// <summary>
        /// Returns the AadAdministrativeUnit passed in or created, while UpdateAdministrativeUnit
        /// returns nothing.
        /// </summary>
        AadAdministrativeUnit CreateAdministrativeUnit(string tenantId, AadAdministrativeUnit administrativeUnit);
        
        void UpdateAdministrativeUnit(string tenantId, AadAdministrativeUnit administrativeUnit);

        void DeleteAdministrativeUnit(string tenantId, string administrativeUnitId);

        string[] GetAdministrativeUnitUsers(string tenantId, string administrativeUnitId);

        void AddAdministrativeUnitMember(string tenantId, string administrativeUnitId, string userPrincipalName, string azureObjectId);

        void RemoveMemberFromAdministrativeUnit(string tenantId, string administrativeUnitId, string userPrincipalName, string azureObjectId);

        /// <summary>
        /// Conditional access members take settings. The add takes a whole policy object, and
        /// exclusion takes a policy id and one user object id.
        /// </summary>
        List<AadConditionalAccessPolicy> GetAllConditionalAccessPolicies(OrganizationO365Settings settings);
        
        void AddConditionalAccessPolicy(OrganizationO365Settings settings, AadConditionalAccessPolicy policy);

        void DeleteConditionalAccessPolicy(OrganizationO365Settings settings, string policyId);

        void ExcludeUserFromConditionalAccessPolicy(OrganizationO365Settings settings, string policyId, string userObjectId);

        /// <summary>
        /// Returns a plain bool for the named appId.
        /// </summary>
        bool IsServicePrincipalConsented(OrganizationO365Settings settings, string appId);

        void ProvisionWcdBulkEnrollmentConsent(OrganizationO365Settings settings);

        /// <summary>
        /// Returns a string from the create-if-absent call. The mail nickname is passed separately
        /// from the display name.
        /// </summary>
        string CreateO365SecurityGroupIfNotExists(OrganizationO365Settings settings, string displayName, string description, string mailNickName);

        /// <summary>
        /// Creates a Microsoft 365 group using POST /groups with groupTypes ['Unified'].
        /// This makes the group appear in Slack M365 Groups integration.
        /// </summary>
        string CreateMicrosoft365Group(OrganizationO365Settings settings, string displayName, string description, string mailNickName, string[] ownersUserPrincipalNames);

        /// <summary>
        /// Three lookups return Microsoft365Group values: all, one by id, and a list by display
        /// name, since one name can match several groups.
        /// </summary>
        List<Microsoft365Group> GetAllMicrosoft365Groups(OrganizationO365Settings settings);

        Microsoft365Group GetMicrosoft365Group(OrganizationO365Settings settings, string groupId);

        List<Microsoft365Group> GetMicrosoft365GroupsByDisplayName(OrganizationO365Settings settings, string displayName);

        /// <summary>
        /// Update takes new display name, mail nickname, description and owner UPNs in one call.
        /// Delete needs only the group id.
        /// </summary>
        void DeleteMicrosoft365Group(OrganizationO365Settings settings, string groupId);

        void UpdateMicrosoft365Group(OrganizationO365Settings settings, string groupId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames);

        /// <summary>
        /// Sync and async forms share the same arguments. throwOnNotFoundUser chooses whether an
        /// unknown member stops the call.
        /// </summary>
        void SetO365GroupUsers(OrganizationO365Settings settings, string groupNameOrId, List<ExchangeAccount> members, bool throwOnNotFoundUser);
        Task SetO365GroupUsersAsync(OrganizationO365Settings settings, string groupNameOrId, List<ExchangeAccount> members, bool throwOnNotFoundUser);

        /// <summary>
        /// Adds and removes one member by group name, unlike AddMemberToGroup below, which uses
        /// ids.
        /// </summary>
        void AddUserToO365GroupMember(OrganizationO365Settings settings, string groupName, ExchangeAccount member);

        void RemoveMemberFromO365Group(OrganizationO365Settings settings, string groupName, ExchangeAccount member);

        /// <summary>
        /// Adds a user by UPN to a group by id.
        /// </summary>
        void AddUserToMicrosoft365Group(OrganizationO365Settings settings, string groupId, string userPrincipalName);

        /// <summary>
        /// Adds any M365 principal (users and/or groups) as a member of a Microsoft 365 group
        /// using POST /groups/{id}/members/$ref.
        /// </summary>
        void AddMemberToGroup(OrganizationO365Settings settings, string groupId, string memberId);
        /// <summary>
        /// Id-based removal matching AddMemberToGroup above.
        /// </summary>
        void RemoveMemberFromGroup(OrganizationO365Settings settings, string groupId, string memberId);

        /// <summary>
        /// Reads group PIM assignments for a group. The singular form adds a userPrincipalId.
        /// </summary>
        GroupAssignment[] GetGroupAssignmentInstances(OrganizationO365Settings settings, string groupId);

        GroupAssignment GetGroupAssignmentInstance(OrganizationO365Settings settings, string groupId, string userPrincipalId);

        GroupAssignment[] GetGroupEligibilityInstances(OrganizationO365Settings settings, string groupId);

        /// <summary>
        /// Keyed by a user's azureObjectId rather than a group id, so it lists eligibilities across
        /// groups for one user.
        /// </summary>
        GroupAssignment[] GetUserGroupEligibilityInstances(OrganizationO365Settings settings, string azureObjectId);

        /// <summary>
        /// The group PIM writers mirror the role PIM writers with groupId in place of
        /// roleDefinitionId, including the minutes-based update overload.
        /// </summary>
        void CreateGroupAssignment(OrganizationO365Settings settings, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

        void UpdateGroupAssignment(OrganizationO365Settings settings, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

        void UpdateGroupAssignment(OrganizationO365Settings settings, string userPrincipalId, string groupId, string justification, int durationInMinutes);

        void CreateGroupEligibility(OrganizationO365Settings settings, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

        void RemoveGroupEligibility(OrganizationO365Settings settings, string userPrincipalId, string groupId);

        void RemoveGroupAssignment(OrganizationO365Settings settings, string userPrincipalId, string groupId);

        #endregion

        #region Azure API Permissions

        /// <summary>
        /// Check, create and delete for the same permission keyed by tenant Guid, all awaited.
        /// </summary>
        Task<bool> IsAzureReservationPurchasePermissionExists(Guid tenantId);
        Task CreateAzureReservationPurchasePermission(Guid tenantId);
        Task DeleteAzureReservationPurchasePermission(Guid tenantId);

        #endregion

        #region Diagnostic settings

        /// <summary>
        /// Get Diagnostic Settings
        /// </summary>
        DiagnosticSettingsModel[] GetDiagnosticSettings(OrganizationO365Settings o365Settings, string workspaceId);

        /// <summary>
        /// Reads one setting by workspace and name. Create-or-update takes a request object, and
        /// delete takes workspace and name.
        /// </summary>
        DiagnosticSettingsModel GetDiagnosticSettingsByName(OrganizationO365Settings o365Settings, string workspaceId, string name);

        DiagnosticSettingsModel CreateOrUpdateDiagnosticSettings(OrganizationO365Settings o365Settings, CreateOrUpdateDiagnosticSettingsRequest request);

        void DeleteDiagnosticSettings(OrganizationO365Settings o365Settings, string workspaceId, string name);

        #endregion

        #region Network

        /// <summary>
        /// The network readers take only settings and return arrays across the tenant.
        /// GetDnsZoneRecordSets narrows to one zone.
        /// </summary>
        AzureNetworkSecurityGroupItem[] GetNetworkSecurityGroups(OrganizationO365Settings o365Settings);

        AzurePublicIpAddressItem[] GetPublicIpAddresses(OrganizationO365Settings o365Settings);

        AzureNetworkInterfaceItem[] GetNetworkInterfaces(OrganizationO365Settings o365Settings);

        AzureApplicationGatewayItem[] GetApplicationGateways(OrganizationO365Settings o365Settings);

        AzureVpnGatewayItem[] GetVpnGateways(OrganizationO365Settings o365Settings);

        AzureBastionHostItem[] GetBastionHosts(OrganizationO365Settings o365Settings);

        AzureDnsZoneItem[] GetDnsZones(OrganizationO365Settings o365Settings);

        /// <summary>
        /// Takes the resource group and zone name of a zone listed by GetDnsZones.
        /// </summary>
        AzureDnsRecordSetItem[] GetDnsZoneRecordSets(OrganizationO365Settings o365Settings, string resourceGroupName, string zoneName);

        #endregion

        #region Compute

        /// <summary>
        /// Returns machines across the tenant. Extensions are then read per resource group and VM
        /// name.
        /// </summary>
        AzureVirtualMachineItem[] GetVirtualMachines(OrganizationO365Settings o365Settings);

        AzureVmExtensionItem[] GetVirtualMachineExtensions(OrganizationO365Settings o365Settings, string resourceGroupName, string vmName);

        AzureManagedDiskItem[] GetManagedDisks(OrganizationO365Settings o365Settings);

        #endregion

        #region Copilot

        /// <summary>
        /// The period is a free-form string in all three Copilot members. Two of them return raw
        /// strings rather than item arrays.
        /// </summary>
        CopilotUsageUserDetailItem[] GetCopilotUsageUserDetail(OrganizationO365Settings o365Settings, string period);

        string GetCopilotUserCountSummary(OrganizationO365Settings o365Settings, string period);
        string GetCopilotUserCountTrend(OrganizationO365Settings o365Settings, string period);

        #endregion

        #region Entra ID OAuth2 Permission Grants

        /// <summary>
        /// Full and paged forms. The paged one uses the pageSize and string token pattern.
        /// </summary>
        OAuth2PermissionGrantReportItem[] GetOAuth2PermissionGrantsReport(OrganizationO365Settings o365Settings);

        OAuth2PermissionGrantsPage GetOAuth2PermissionGrantsReportPage(OrganizationO365Settings o365Settings, int pageSize, string pageToken);

        #endregion

        #region Azure AI Services
        /// <summary>
        /// Accounts are listed tenant-wide, and deployments are read per resource group and
        /// account.
        /// </summary>
        AzureCognitiveServicesAccountItem[] GetCognitiveServicesAccounts(OrganizationO365Settings o365Settings);

        AzureCognitiveServicesDeploymentItem[] GetCognitiveServicesDeployments(OrganizationO365Settings o365Settings, string resourceGroupName, string accountName);

        AzureMachineLearningWorkspaceItem[] GetMachineLearningWorkspaces(OrganizationO365Settings o365Settings);

        #endregion

        #region SharePoint online service

        /// <summary>
        /// Each usage report member returns CSV as one string and takes a period string.
        /// </summary>
        string GetSharePointSiteUsageDetailCsv(OrganizationO365Settings o365Settings, string period);

        SharePointTenantSettingsModel GetSharePointTenantSettings(OrganizationO365Settings o365Settings);

        string GetOffice365ActiveUserDetailCsv(OrganizationO365Settings o365Settings, string period);

        string GetEmailActivityUserDetailCsv(OrganizationO365Settings o365Settings, string period);

        string GetTeamsUserActivityUserDetailCsv(OrganizationO365Settings o365Settings, string period);

        string GetOneDriveActivityUserDetailCsv(OrganizationO365Settings o365Settings, string period);

        string GetSharePointActivityUserDetailCsv(OrganizationO365Settings o365Settings, string period);

        string GetOffice365ServicesUserCountsCsv(OrganizationO365Settings o365Settings, string period);

        string GetMailboxUsageDetailCsv(OrganizationO365Settings o365Settings, string period);

        /// <summary>
        /// Returns a bool for the tenant's report setting.
        /// </summary>
        bool GetReportNamesConcealed(OrganizationO365Settings o365Settings);

        #endregion

        #region Azure Storage Account
        /// <summary>
        /// Storage members list accounts tenant-wide, then read containers and data protection per
        /// resource group and account.
        /// </summary>
        AzureStorageAccountsItem[] GetStorageAccounts(OrganizationO365Settings o365Settings);

        AzureStorageContainerItem[] GetStorageContainers(OrganizationO365Settings o365Settings, string resourceGroupName, string accountName);

        AzureStorageDataProtection GetStorageDataProtection(OrganizationO365Settings o365Settings, string resourceGroupName, string accountName);

        #endregion

        #region Azure SQL
        /// <summary>
        /// Firewall rules are read per server found by GetSqlServers.
        /// </summary>
        AzureSqlServerItem[] GetSqlServers(OrganizationO365Settings o365Settings);

        AzureSqlFirewallRuleItem[] GetSqlServerFirewallRules(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName);
        #endregion

        #region Defender for Cloud
        /// <summary>
        /// All Defender for Cloud readers take only settings.
        /// </summary>
        AzureDefenderPlanItem[] GetDefenderPlans(OrganizationO365Settings o365Settings);

        AzureDefenderSecureScore GetDefenderSecureScore(OrganizationO365Settings o365Settings);

        AzureDefenderSecurityContactItem[] GetDefenderSecurityContacts(OrganizationO365Settings o365Settings);
        #endregion

        #region Azure Databases (MySQL / PostgreSQL / Cosmos DB)
        /// <summary>
        /// MySQL and PostgreSQL rule readers share the AzureDbFirewallRuleItem type.
        /// </summary>
        AzureMySqlServerItem[] GetMySqlFlexibleServers(OrganizationO365Settings o365Settings);

        AzureDbFirewallRuleItem[] GetMySqlFlexibleServerFirewallRules(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName);

        AzurePostgreSqlServerItem[] GetPostgreSqlFlexibleServers(OrganizationO365Settings o365Settings);

        AzureDbFirewallRuleItem[] GetPostgreSqlFlexibleServerFirewallRules(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName);

        AzureCosmosDbAccountItem[] GetCosmosDbAccounts(OrganizationO365Settings o365Settings);
        #endregion

        #region Azure SQL Security
        /// <summary>
        /// The three SQL security readers each take a resource group and server name.
        /// </summary>
        AzureSqlDatabaseSecurityItem[] GetSqlDatabaseSecurity(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName);

        AzureSqlDatabaseBackupPolicy[] GetSqlDatabaseBackupPolicies(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName);

        AzureSqlServerAuditingSettings GetSqlServerAuditingSettings(OrganizationO365Settings o365Settings, string resourceGroupName, string serverName);
        #endregion

        #region Azure Activity Log Events
        /// <summary>
        /// Takes a from and to DateTime pair. Nothing in the signature requires UTC values, though
        /// the parameter names say UTC.
        /// </summary>
        AzureActivityLogEvent[] GetActivityLog(OrganizationO365Settings o365Settings, DateTime fromUtc, DateTime toUtc);
        #endregion

        #region Azure Backup / Recovery Services vaults
        /// <summary>
        /// Vault config and jobs are read per resource group and vault name.
        /// </summary>
        AzureRecoveryServicesVaultItem[] GetRecoveryServicesVaults(OrganizationO365Settings o365Settings);

        AzureRecoveryServicesVaultConfig GetRecoveryServicesVaultBackupConfig(OrganizationO365Settings o365Settings, string resourceGroupName, string vaultName);

        AzureBackupJobItem[] GetRecoveryServicesBackupJobs(OrganizationO365Settings o365Settings, string resourceGroupName, string vaultName);
        #endregion

        #region Azure Data Protection (Backup Vaults)
        /// <summary>
        /// Config is read per vault found by GetBackupVaults.
        /// </summary>
        AzureBackupVaultItem[] GetBackupVaults(OrganizationO365Settings o365Settings);

        AzureBackupVaultConfig GetBackupVaultConfig(OrganizationO365Settings o365Settings, string resourceGroupName, string vaultName);
        #endregion

        #region Azure Resource Locks
        AzureResourceLockItem[] GetResourceLocks(OrganizationO365Settings o365Settings);
        #endregion

        #region Azure Key Vault
        /// <summary>
        /// Secret and key readers return metadata items only, keyed by resource group and vault
        /// name.
        /// </summary>
        AzureKeyVaultItem[] GetKeyVaults(OrganizationO365Settings o365Settings);

        AzureKeyVaultObjectItem[] GetKeyVaultSecretsMetadata(OrganizationO365Settings o365Settings, string resourceGroupName, string vaultName);

        AzureKeyVaultObjectItem[] GetKeyVaultKeysMetadata(OrganizationO365Settings o365Settings, string resourceGroupName, string vaultName);
        #endregion

        #region Azure Web Apps
        /// <summary>
        /// Backups are read per resource group and site name.
        /// </summary>
        AzureAppServiceCertificateItem[] GetAppServiceCertificates(OrganizationO365Settings o365Settings);

        AzureAppServiceItem[] GetAppServices(OrganizationO365Settings o365Settings);

        AzureAppServiceBackupItem[] GetAppServiceBackups(OrganizationO365Settings o365Settings, string resourceGroupName, string siteName);
        #endregion

        #region Azure Storage Account Name
        /// <summary>
        /// A method named the same as its return type. The create member takes a request object.
        /// </summary>
        StorageAccountNameAvailability StorageAccountNameAvailability(OrganizationO365Settings o365Settings, string name);
        AzureStorageAccountsItem CreateStorageAccount(OrganizationO365Settings o365Settings, CreateStorageAccountRequest request);
        #endregion

        #region Azure Cost & Advisor
        /// <summary>
        /// Second GetAdvisorRecommendations overload, taking settings and a category and returning
        /// AzureAdvisorRecommendationItem.
        /// </summary>
        AzureAdvisorRecommendationItem[] GetAdvisorRecommendations(OrganizationO365Settings o365Settings, string category);

        /// <summary>
        /// daily chooses the granularity and amortized the cost view. groupDimension and
        /// groupTagKey are strings describing the grouping.
        /// </summary>
        AzureCostQueryResult GetAzureCosts(OrganizationO365Settings o365Settings, DateTime from, DateTime to, string groupDimension, string groupTagKey, bool daily, bool amortized);

        /// <summary>
        /// Metric names, aggregation, interval, filter and orderBy are strings, and top is an int.
        /// </summary>
        AzureMetricQueryResult GetAzureResourceMetrics(OrganizationO365Settings o365Settings, string resourceId, string metricNames, string aggregation, DateTime from, DateTime to, string interval, string filter, int top, string orderBy);

        AzureStorageTierUsage GetStorageTierUsage(OrganizationO365Settings o365Settings, string resourceGroupName, string accountName);
        /// <summary>
        /// The look-back period is a string.
        /// </summary>
        AzureReservationRecommendationItem[] GetReservationRecommendations(OrganizationO365Settings o365Settings, string lookBackPeriod);

        AzureReservationItem[] GetPartnerReservations(OrganizationO365Settings o365Settings);

        /// <summary>
        /// Reads utilization for one reservation between from and to, daily or not.
        /// </summary>
        AzureReservationUtilizationItem[] GetPartnerReservationUtilization(OrganizationO365Settings o365Settings, string reservationOrderId, string reservationId, bool daily, DateTime from, DateTime to);
        #endregion

        #region Entra ID (Azure AD / MSOnline replacement)

        /// <summary>
        /// Returns the object id as a string from a UPN.
        /// </summary>
        string GetO365UserAzureObjectId(OrganizationO365Settings settings, string userPrincipalName);

        #endregion

        #region Backup/Restore to Azure Storage
        /// <summary>
        /// Reads PST archives in a storage account by tenant. The SAS member below takes a key
        /// instead of a tenant.
        /// </summary>
        FileProperties[] GetPstArchivesProperties(String tenantId, String storageAccountName);

        byte[] GetPstArchiveContent(String tenantId, String fileName, String storageAccountName);

        /// <summary>
        /// Takes file name, account name and key, and returns a Uri.
        /// </summary>
        Uri GetPstArchiveSasUri(String fileName, String storageAccountName, String key);
        #endregion

        #region Microsoft Sentinel watchlists

        /// <summary>
        /// Each watchlist member takes a request object. Items are read and deleted through their
        /// own request types.
        /// </summary>
        List<SentinelWatchlist> GetSentinelWatchLists(OrganizationO365Settings o365Settings, GetSentinelWatchlistsRequest request);

        SentinelWatchlist CreateOrUpdateSentinelWatchList(OrganizationO365Settings o365Settings, CreateOrUpdateSentinelWatchlistRequest request);

        void DeleteSentinelWatchList(OrganizationO365Settings o365Settings, DeleteSentinelWatchlistRequest request);

        List<SentinelWatchlistItem> GetSentinelWatchListItems(OrganizationO365Settings o365Settings, GetSentinelWatchlistItemsRequest request);

        void DeleteSentinelWatchListItem(OrganizationO365Settings o365Settings, DeleteSentinelWatchlistItemRequest request);

        #endregion

        #region Azure subscriptions
        /// <summary>
        /// Workspaces are listed per subscription id, and the subscriptions themselves tenant-wide.
        /// </summary>
        List<AzureSubscriptionModel> GetAzureSubscriptions(OrganizationO365Settings o365Settings);
        List<AzureOMSWorkspace> GetAzureWorkspacesSimplify(OrganizationO365Settings o365Settings, string subscriptionId);
        #endregion

        #region Microsoft Entra

        #region Managed Devices

        /// <summary>
        /// Two managed device listings return different types: AadManagedDevice and
        /// ManagedDeviceInfo.
        /// </summary>
        AadManagedDevice[] GetAllManagedDevices(OrganizationO365Settings settings);

        ManagedDeviceInfo[] GetManagedDevices(OrganizationO365Settings settings);

        /// <summary>
        /// Deletion is split by device source: directory device by deviceId and objectId, Intune
        /// device by Azure AD device id, and Autopilot device by deviceId.
        /// </summary>
        Task DeleteManagedDevice(OrganizationO365Settings settings, string deviceId, string objectId);

        Task DeleteIntuneManagedDevice(OrganizationO365Settings settings, string azureAdDeviceId);

        Task DeleteAutopilotDevice(OrganizationO365Settings settings, string deviceId);

        /// <summary>
        /// Both checks take an Azure AD device id and return an awaited bool.
        /// </summary>
        Task<bool> IsAzureAdDeviceExists(OrganizationO365Settings settings, string azureAdDeviceId);

        Task<bool> IsDeviceAutopilotRegistered(OrganizationO365Settings settings, string azureAdDeviceId);

        /// <summary>
        /// The owner type is an AadManagedDeviceOwnerType enum, so only its defined values compile.
        /// </summary>
        void UpdateManagedDeviceOwnerType(OrganizationO365Settings settings, string id, AadManagedDeviceOwnerType ownerType);

        #region Autopilot

        /// <summary>
        /// Imported devices are listed, added as a whole object, or read by id.
        /// </summary>
        AutopilotImportedDevice[] GetAutopilotImportedDevices(OrganizationO365Settings settings);

        AutopilotImportedDevice AddAutopilotImportedDevice(OrganizationO365Settings settings, AutopilotImportedDevice device);

        AutopilotImportedDevice GetAutopilotImportedDevice(OrganizationO365Settings settings, string id);

        #endregion
        #endregion

        #region Managed Devices Primary User

        /// <summary>
        /// Returns a string that the two primary user members below take as managedDeviceId, so it
        /// converts an Azure AD device id into the id those members need.
        /// </summary>
        Task<string> FindManagedDeviceIdByAzureAdDeviceId(OrganizationO365Settings settings, string azureAdDeviceId);

        Task SetManagedDevicePrimaryUser(OrganizationO365Settings settings, string managedDeviceId, string azureObjectId);

        Task<ManagedDevicePrimaryUser> GetManagedDevicePrimaryUser(OrganizationO365Settings settings, string managedDeviceId);

        /// <summary>
        /// Sets a group's devices from an array of ids. The other device group members work on one
        /// device by group name.
        /// </summary>
        DeviceGroupOperationResult SetGroupDevices(OrganizationO365Settings settings, string groupName, string[] devicesIds);

        List<string> GetGroupDevicesIds(OrganizationO365Settings settings, string groupName);

        void AddDeviceToGroup(OrganizationO365Settings settings, string groupName, string deviceId);

        void RemoveDeviceFromGroup(OrganizationO365Settings settings, string groupName, string deviceId);

        /// <summary>
        /// Rename by old name or by group id.
        /// </summary>
        void RenameGroup(OrganizationO365Settings settings, string oldGroupName, string newGroupName);

        void RenameGroupById(OrganizationO365Settings settings, string groupId, string newGroupName);
        #endregion

        #region Devices Configuration profiles

        /// <summary>
        /// Profiles are written as whole objects and then assigned and unassigned by profile name
        /// and group name.
        /// </summary>
        IntuneConfigurationSettingDefinition[] GetDeviceConfigurationSettingsDefinitions(OrganizationO365Settings settings);

        void SetIntuneDevicesProfile(OrganizationO365Settings settings, IntuneDevicesProfile profile);

        void DeleteIntuneDevicesProfile(OrganizationO365Settings settings, string profileName);

        void AssignIntuneDevicesProfile(OrganizationO365Settings settings, string profileName, string groupName);

        void RemoveIntuneDevicesProfileAssignment(OrganizationO365Settings settings, string profileName, string groupName);

        IntuneDevicesProfile[] GetIntuneDevicesProfiles(OrganizationO365Settings settings);

        #endregion

        #region Intune MobileApps

        /// <summary>
        /// The app is looked up by a string appId.
        /// </summary>
        MdmApplicationModel GetMdmApplication(OrganizationO365Settings o365Settings, string appId);

        /// <summary>
        /// top is nullable, so null lets the implementation choose how many scores to return.
        /// </summary>
        SecureScoresModel GetSecureScores(OrganizationO365Settings o365Settings, int? top);

        #region Microsoft Defender XDR incidents

        /// <summary>
        /// Incident ids are long. Status updates take a MicrosoftDefenderIncidentStatusEnum.
        /// </summary>
        MicrosoftDefenderIncidentsCountModel GetMicrosoftDefenderUnresolvedIncidentsCount(OrganizationO365Settings o365Settings);
        /// <summary>
        /// startWithinLastXDays is nullable, so null leaves the window open.
        /// </summary>
        MicrosoftDefenderIncidents GetMicrosoftDefenderIncidents(OrganizationO365Settings o365Settings, int? startWithinLastXDays);

        MicrosoftDefenderIncidents GetMicrosoftDefenderUnresolvedIncidents(OrganizationO365Settings o365Settings);

        MicrosoftDefenderIncidents GetMicrosoftDefenderResolvedIncidents(OrganizationO365Settings o365Settings);

        MicrosoftDefenderIncident GetMicrosoftDefenderIncidentById(OrganizationO365Settings o365Settings, long incidentId);

        void AddMicrosoftDefenderIncidentComment(OrganizationO365Settings o365Settings, long incidentId, string comment);

        void UpdateMicrosoftDefenderIncidentStatus(OrganizationO365Settings o365Settings, long incidentId, MicrosoftDefenderIncidentStatusEnum status);

        #endregion

        #region Windows Defender ATP

        /// <summary>
        /// status is nullable, so null reads recommendations of every status.
        /// </summary>
        WindowsDefenderRecommendations GetWindowsDefenderRecommendations(OrganizationO365Settings o365Settings, WindowsDefenderRecommendationStatusEnum? status);

        /// <summary>
        /// Awaited and takes only settings.
        /// </summary>
        Task<DefenderDevicePackageCollection> GetDefenderDevicePackages(OrganizationO365Settings o365Settings);

        /// <summary>
        /// Returns an awaited bool for the given Azure AD device id.
        /// </summary>
        Task<bool> OffboardMdeDevice(OrganizationO365Settings o365Settings, string aadDeviceId);

        /// <summary>
        /// Gets a recommendation vulnerabilities using MDE Vulnerability Management.
        /// </summary>
        /// <param name="o365Settings">Settings object.</param>
        /// <param name="recomendationId">Vulnerability Managment recommendation id.</param>
        /// <returns>Result object.</returns>
        Task<ExternalLogResult<WindowsDefenderVulnerability[]>> GetDefenderRecommendationVulnerabilities(OrganizationO365Settings o365Settings, string recomendationId);

        #endregion

        #endregion

        #region Granular delegated admin privileges

        /// <summary>
        /// Two overloads: without arguments for all relationships, and with a tenant id for one
        /// customer.
        /// </summary>
        Task<DelegatedAdminRelationship[]> GetDelegatedAdminRelationships();

        Task<DelegatedAdminRelationship[]> GetDelegatedAdminRelationships(string tenantId);

        /// <summary>
        /// Returns the created relationship. Deletion takes the whole relationship object.
        /// </summary>
        Task<DelegatedAdminRelationship> CreateDelegatedAdminRelationship(DelegatedAdminRelationship delegatedAdminRelationship);

        Task DeleteDelegatedAdminRelationship(DelegatedAdminRelationship delegatedAdminRelationship);

        /// <summary>
        /// Assignments are read, created and deleted by adminRelationshipId.
        /// </summary>
        AccessAssignment[] GetAccessAssignments(string adminRelationshipId);

        AccessAssignment CreateAccessAssignment(string adminRelationshipId, AccessAssignment accessAssignment);

        Task DeleteAccessAssignments(string adminRelationshipId);

        /// <summary>
        /// The action is an AdminRelationshipRequestAction enum.
        /// </summary>
        Task CreateDelegatedAdminRelationshipRequest(string adminRelationshipId, AdminRelationshipRequestAction action);

        /// <summary>
        /// Takes no tenant, so it returns roles at partner level.
        /// </summary>
        DirectoryRole[] GetDirectoryRoles();

        #endregion

        #region System preferred MFA

        /// <summary>
        /// Read and write use the same SystemPreferredMfaPolicy type.
        /// </summary>
        SystemPreferredMfaPolicy GetSystemPreferredMfaPolicy(OrganizationO365Settings settings);

        void UpdateSystemPreferredMfaPolicy(OrganizationO365Settings settings, SystemPreferredMfaPolicy policy);

        #endregion

        #region Data collection rules

        /// <summary>
        /// The plural remove works per resource group, and the singular one per objectId. Both take
        /// the subscription id.
        /// </summary>
        void RemoveDataCollectionRuleAssociations(OrganizationO365Settings o365Settings, string resourceGroupName, string subscriptionId);

        void RemoveDataCollectionRuleAssociation(OrganizationO365Settings o365Settings, string objectId, string subscriptionId);

        /// <summary>
        /// Associates a rule through a request object and returns a response.
        /// </summary>
        AssociateDataCollectionRuleResponse AssociateDataCollectionRule(OrganizationO365Settings o365Settings, AssociateDataCollectionRuleRequest request, string subscriptionId);

        /// <summary>
        /// Returns a string from the update.
        /// </summary>
        string UpdateDataCollectionRule(OrganizationO365Settings o365Settings, UpdateDataCollectionRuleRequest request, string subscriptionId);

        DataCollectionRuleModel[] GetDataCollectionRules(OrganizationO365Settings o365Settings, string resourceGroup, string subscriptionId);

        AzureDataCollectionEndpointItem[] GetDataCollectionEndpoints(OrganizationO365Settings o365Settings);

        AzureLogAnalyticsTableItem[] GetLogAnalyticsWorkspaceTables(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName);

        /// <summary>
        /// Reads associations per resource group.
        /// </summary>
        DataCollectionRuleAssociationModel[] GetDataCollectionRuleAssociations(OrganizationO365Settings o365Settings, string resourceGroupName);

        void RemoveDataCollectionRule(OrganizationO365Settings o365Settings, string ruleName, string resourceGroupName, string subscriptionId);

        #endregion

        #region Entra ID Alerts
        /// <summary>
        /// startWithinLastXDays and status are nullable, and vendorProvider is a string.
        /// </summary>
        SecurityAlertsModel GetSecurityAlerts(OrganizationO365Settings settings, int? startWithinLastXDays, string vendorProvider, SecurityAlertStatus? status);

        SecurityAlert GetSecurityAlertById(OrganizationO365Settings settings, string alertId);

        /// <summary>
        /// Takes one update model carrying the alert and its new status.
        /// </summary>
        void UpdateSecurityAlertStatus(OrganizationO365Settings settings, SecurityAlertUpdateStatusModel securityAlertUpdateStatusModel);

        #endregion

        #region Microsoft Customer Snapshot Report
        /// <summary>
        /// Awaited and takes only settings.
        /// </summary>
        Task<CustomerSnapshotReportScoresModel> GetCustomerSnapshotReportData(OrganizationO365Settings o365Settings);
        #endregion

        #region Entra ID Authentication methods
        /// <summary>
        /// The authentication method members key the user by UPN. Method-specific deletes take a
        /// method id string.
        /// </summary>
        Task<AuthMethod[]> GetUserAuthMethodsAsync(OrganizationO365Settings settings, string userPrincipalName);
        
        Task<EmailAuthMethod> CreateEmailAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string emailAddress);
        Task DeleteEmailAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string emailMethodId);

        /// <summary>
        /// phoneType is an AuthPhoneType enum. SMS sign-in is toggled by separate enable and
        /// disable members.
        /// </summary>
        Task<PhoneAuthMethod> CreatePhoneAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string phoneNumber, AuthPhoneType phoneType);
        Task DeletePhoneAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string phoneMethodId);
        Task PhoneAuthMethodEnableSmsSignInAsync(OrganizationO365Settings settings, string userPrincipalName, string phoneMethodId);
        Task PhoneAuthMethodDisableSmsSignInAsync(OrganizationO365Settings settings, string userPrincipalName, string phoneMethodId);

        /// <summary>
        /// Lifetime, single-use flag and start time are all nullable, so any of them may be left
        /// for the service to decide.
        /// </summary>
        Task<TemporaryAccessPassAuthMethod> CreateTemporaryAccessPassAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, int? lifeTimeMinutes, bool? isUsableOnce, DateTimeOffset? startDateTime);
        Task DeleteTemporaryAccessPassAuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string temporaryAccessPassMethodId);

        Task DeleteFido2AuthMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string methodId);
        Task DeleteMicrosoftAuthenticatorMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string methodId);
        Task DeleteSoftwareOathMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string methodId);
        Task DeleteWindowsHelloForBusinessMethodAsync(OrganizationO365Settings settings, string userPrincipalName, string methodId);
        #endregion

        #region Azure plan
        /// <summary>
        /// Takes a friendly name and an alias for the new subscription.
        /// </summary>
        Task<NewCreatedSubscription> CreateSubscriptionInAzurePlan(OrganizationO365Settings settings, string subscriptionFriendlyName, string aliasForNewSubscription);

        #endregion Azure plan

        #region Microsoft Entra ID
        /// <summary>
        /// Returns a nullable enum inside a Task, so the awaited state can be absent. The setter
        /// takes a definite UserMfaStateEnum.
        /// </summary>
        Task<UserMfaStateEnum?> GetUserMfaState(OrganizationO365Settings settings, string azureObjectId);

        Task UpdateUserMfaState(OrganizationO365Settings settings, string azureObjectId, UserMfaStateEnum mfaState);

        /// <summary>
        /// The start and end times are nullable DateTime values here, while GetSignInLogsBeta below
        /// uses DateTimeOffset.
        /// </summary>
        Task<System.Collections.Generic.List<SignInLogModel>> GetSignInLogs(string userPrincipalName, OrganizationO365Settings o365Settings, DateTime? startDateTime, DateTime? endDateTime);

        /// <summary>
        /// Per-user check that returns a Task of bool. The tenant-wide check near the top is
        /// synchronous and keyed by Guid.
        /// </summary>
        Task<bool> IsUserOnPremiseSyncEnabled(OrganizationO365Settings o365Settings, string userIdentity);
        #endregion

        #region Entra Intune Vpp Tokens
        /// <summary>
        /// Returns the VPP token model for the tenant.
        /// </summary>
        IntuneAppleVppTokensModel GetIntuneAppleVppTokens(OrganizationO365Settings settings);
        #endregion

        #region Audit log
        /// <summary>
        /// CreateAuditLogQuery returns an AuditLogQuery. Its query id is what the get, records,
        /// paged records and delete members take.
        /// </summary>
        Task<AuditLogQuery> CreateAuditLogQuery(string tenantId, AuditLogQuery auditLogQuery);

        Task<AuditLogQuery> GetAuditLogQuery(string tenantId, string queryId);

        /// <summary>
        /// Returns all records at once. GetAuditLogRecordsPage below uses the page size and string
        /// token pattern.
        /// </summary>
        Task<AuditLogRecord[]> GetAuditLogRecords(string tenantId, string queryId);

        Task<AuditLogRecordsPage> GetAuditLogRecordsPage(string tenantId, string queryId, int pageSize, string pageToken);

        /// <summary>
        /// Deletes the query by id.
        /// </summary>
        Task DeleteAuditLogQuery(string tenantId, string queryId);
        #endregion

        #region Azure Monitor / Log Analytics

        /// <summary>
        /// Retrieves Microsoft Entra legacy authentication events from Log Analytics for a tenant.
        /// Executes a KQL query against the SigninLogs table in the customer's central Log Analytics workspace.
        /// </summary>
        /// <param name="tenantId">Tenant identifier</param>
        /// <param name="days">Number of days to look back</param>
        /// <returns>Array of legacy authentication events, or empty array if workspace table not found</returns>
        LegacyAuthSignInSummaryItem[] GetLegacyAuthSignInSummary(string tenantId, int days);

        #endregion

        #region WCD Microsoft Entra ID Authentication methods
        /// <summary>
        /// Keyed by string tenant id and UPN with DateTimeOffset bounds.
        /// </summary>
        Task<List<SignInLogModel>> GetSignInLogsBeta(string tenantId, string userPrincipalName, DateTimeOffset? startDateTime, DateTimeOffset? endDateTime);

        /// <summary>
        /// Gets sign-in logs for an entire tenant via Microsoft Graph beta.
        /// Returns a single page with results and an optional continuation token for the next page.
        /// Use <paramref name="pageToken"/> to retrieve subsequent pages.
        /// </summary>
        /// <param name="tenantId">Tenant identifier.</param>
        /// <param name="query">Optional filters such as UPN, date range, and sort direction.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="pageToken">Continuation token from the previous page. Null for the first page.</param>
        Task<SignInLogsPage> GetTenantSignInLogsPage(
            string tenantId,
            TenantSignInLogQuery query,
            int pageSize,
            string pageToken);

        #endregion

        #region Autopilot
        /// <summary>
        /// Returns a count model, separate from the profile listing below.
        /// </summary>
        WindowsAutopilotProfilesCountModel GetWindowsAutopilotProfilesCount(OrganizationO365Settings settings);

        /// <summary>
        /// includeAssignments chooses whether assignments come with each profile.
        /// </summary>
        IntuneWindowsAutopilotProfile[] GetWindowsAutopilotProfiles(OrganizationO365Settings settings, bool includeAssignments);

        IntuneWindowsAutopilotProfile GetWindowsAutopilotProfileById(OrganizationO365Settings settings, string profileId);

        /// <summary>
        /// Takes and returns a profile object.
        /// </summary>
        IntuneWindowsAutopilotProfile CreateWindowsAutopilotProfile(OrganizationO365Settings settings, IntuneWindowsAutopilotProfile profile);

        void DeleteWindowsAutopilotProfile(OrganizationO365Settings settings, string windowsAutopilotProfileId);

        /// <summary>
        /// Assignments are read, created and deleted under the profile id.
        /// </summary>
        IntuneWindowsAutopilotProfileAssignment[] GetWindowsAutopilotProfileAssignments(OrganizationO365Settings settings, string windowsAutopilotProfileId);

        IntuneWindowsAutopilotProfileAssignment CreateWindowsAutopilotProfileAssignment(OrganizationO365Settings settings, string windowsAutopilotProfileId, IntuneWindowsAutopilotProfileAssignment assignment);

        void DeleteWindowsAutopilotProfileAssignment(OrganizationO365Settings settings, string windowsAutopilotProfileId, string windowsAutopilotProfileAssignmentId);

        /// <summary>
        /// Enrollment status pages follow the same shape as Autopilot profiles, with an added
        /// update member.
        /// </summary>
        IntuneEnrollmentStatusPage[] GetEnrollmentStatusPages(OrganizationO365Settings settings);

        IntuneEnrollmentStatusPage GetEnrollmentStatusPageById(OrganizationO365Settings settings, string profileId);

        IntuneEnrollmentStatusPage CreateEnrollmentStatusPage(OrganizationO365Settings settings, IntuneEnrollmentStatusPage profile);

        IntuneEnrollmentStatusPage UpdateEnrollmentStatusPage(OrganizationO365Settings settings, IntuneEnrollmentStatusPage profile);

        void DeleteEnrollmentStatusPage(OrganizationO365Settings settings, string profileId);

        /// <summary>
        /// Assignments are read, created and deleted under the page's profile id.
        /// </summary>
        IntuneEnrollmentStatusPageAssignment[] GetEnrollmentStatusPageAssignments(OrganizationO365Settings settings, string profileId);

        IntuneEnrollmentStatusPageAssignment CreateEnrollmentStatusPageAssignment(OrganizationO365Settings settings, string profileId, IntuneEnrollmentStatusPageAssignment assignment);

        void DeleteEnrollmentStatusPageAssignment(OrganizationO365Settings settings, string profileId, string assignmentId);

        #endregion

        #region Two-Way Authentication

        /// <summary>
        /// Begin two-way authentication by sending a request to Azure MFA Server.
        /// Uses the MFA Client App in the tenant with client credentials to look up the user by email.
        /// Returns the SecurityToken to be used for polling the authentication result.
        /// </summary>
        /// <param name="tenantId">The tenant ID where the MFA Client App is registered.</param>
        /// <param name="azureMfaClientSecret">The secret (password) of the MFA Client App.</param>
        /// <param name="userPrincipalName">The user's email/UPN to authenticate.</param>
        /// <returns>The SecurityToken for polling the authentication result.</returns>
        Task<string> BeginTwoWayAuthentication(string tenantId, string azureMfaClientSecret, string userPrincipalName);

        #endregion

        #region Microsoft Defender Triage

        /// <summary>
        /// Executes an advanced hunting query against Microsoft Defender XDR.
        /// Uses the /security/runHuntingQuery endpoint.
        /// </summary>
        /// <param name="o365Settings">Tenant settings.</param>
        /// <param name="query">KQL hunting query to execute.</param>
        /// <returns>JSON string containing the hunting query response.</returns>
        string ExecuteDefenderHuntingQuery(OrganizationO365Settings o365Settings, string query);

        /// <summary>
        /// Calls a Microsoft Defender Graph API endpoint via Security Graph API.
        /// Endpoint: graph.microsoft.com/v1.0/security/{relativePath}
        /// Returns the raw JSON response.
        /// </summary>
        DefenderApiResponse GetGraphSecurityResource(OrganizationO365Settings o365Settings, string relativePath);

        /// <summary>
        /// Calls a Microsoft Defender for Endpoint API endpoint via OAuth2 Bearer token.
        /// Endpoint: api.securitycenter.microsoft.com/{relativePath}
        /// Returns the raw JSON response.
        /// </summary>
        DefenderApiResponse GetDefenderEndpointResource(OrganizationO365Settings o365Settings, string relativePath);

        #endregion

        #region Intune apps

        /// <summary>
        /// List Intune mobile apps with version info from CommittingContentVersion.
        /// </summary>
        Task<List<IntuneAppInfo>> GetIntuneApps(OrganizationO365Settings settings);

        /// <summary>
        /// Create Win32LobApp and upload .intunewin file via Azure Blob staging.
        /// </summary>
        Task<Guid> CreateIntuneWinApp(OrganizationO365Settings settings, IntuneAppInfo appInfo, IntuneWinAppConfig appConfig);

        /// <summary>
        /// Update existing Win32LobApp package: create new content version + upload.
        /// Returns updated app id.
        /// </summary>
        Task<string> UpdateIntuneWinApp(OrganizationO365Settings settings, IntuneAppInfo appInfo, IntuneWinAppConfig appConfig);

        /// <summary>
        /// Create a Microsoft 365 Apps (Office Suite) app in Intune.
        /// Must be used instead of CreateIntuneWinApp for M365 Apps — Graph rejects Win32LobApp creation for these.
        /// </summary>
        Task<Guid> CreateIntuneMicrosoft365App(OrganizationO365Settings settings, IntuneAppInfo appInfo, IntuneMicrosoft365AppConfig appConfig);

        /// <summary>
        /// Update returns a bare Task, while CreateIntuneMicrosoft365App returns the new Guid.
        /// </summary>
        Task UpdateIntuneMicrosoft365App(OrganizationO365Settings settings, IntuneAppInfo appInfo, IntuneMicrosoft365AppConfig appConfig);

        /// <summary>
        /// App ids are Guids here, while UpdateIntuneWinApp returns the id as a string.
        /// </summary>
        Task DeleteIntuneApp(OrganizationO365Settings settings, Guid appId);

        /// <summary>
        /// Returns one AppAssignment object for the app.
        /// </summary>
        Task<AppAssignment> GetAppAssignments(OrganizationO365Settings settings, Guid appId);

        /// <summary>
        /// Required and available groups are Guid lists. allDevices and allUsers default to false
        /// when omitted.
        /// </summary>
        Task SetAppAssignments(
            OrganizationO365Settings settings,
            Guid appId,
            List<Guid> requiredGroups,
            List<Guid> availableGroups,
            bool allDevices = false,
            bool allUsers = false);

        /// <summary>
        /// The logo is a raw byte array.
        /// </summary>
        Task SetIntuneAppLogo(OrganizationO365Settings settings, Guid appId, byte[] logo);

        #endregion Intune apps
        #endregion
        #endregion Adding new methods

        #region Compliance
        /// <summary>
        /// Profiles are written as a whole object, then assigned, unassigned and deleted by profile
        /// name.
        /// </summary>
        void SetIntuneComplianceProfile(OrganizationO365Settings settings, IntuneComplianceProfile profile);

        void AssignIntuneComplianceProfile(OrganizationO365Settings settings, string profileName, string groupName);

        void RemoveIntuneComplianceProfileAssignment(OrganizationO365Settings settings, string profileName, string groupName);

        void DeleteIntuneComplianceProfile(OrganizationO365Settings settings, string profileName);
        #endregion

        #region Update Ring Profiles

        // Windows Update Settings (Software Updates) – Intune
        /// <summary>
        /// Creates or updates a Windows Update Ring. Always creates a new one (old rings are deleted per Microsoft guidance).
        /// After creating, deletes all previously existing rings.
        /// Returns the new ring ID.
        /// </summary>
        string SetWindowsUpdateRing(OrganizationO365Settings settings, WindowsUpdateRing ring);

        /// <summary>
        /// Assigns a Windows Update Ring to a device group by creating an assignment target.
        /// The API requires a POST to create the assignment (not PATCH of the parent ring).
        /// </summary>
        void AssignWindowsUpdateRing(OrganizationO365Settings settings, string ringId, string groupId);
        /// <summary>
        /// Deletes a ring by the id that SetWindowsUpdateRing returns.
        /// </summary>
        void DeleteWindowsUpdateRing(OrganizationO365Settings settings, string ringId);

        /// <summary>
        /// Queries applicable updates for a single Windows device and returns per-update-policy state.
        /// The parent applicableContent rollup alone is unreliable (returns 'upToDate' even when ring
        /// is paused), so this method also inspects each applicable update entry and resolves the
        /// authoritative state for its update policy.
        /// </summary>
        Task<DeviceUpdateRingState[]> GetDeviceUpdateRingStates(OrganizationO365Settings settings, string azureAdDeviceId);

        #endregion

        #region Feature Update Profiles

        /// <summary>
        /// Creates or updates a Windows feature update profile. Always creates a new one (old ones are deleted per Microsoft guidance).
        /// After creating, deletes all previously existing profiles.
        /// Returns the new profile ID.
        /// </summary>
        string SetWindowsFeatureUpdateProfile(OrganizationO365Settings settings, WindowsFeatureUpdateProfile profile);

        /// <summary>
        /// Assigns a Windows feature update profile to a device group by creating an assignment target.
        /// </summary>
        void AssignWindowsFeatureUpdateProfile(OrganizationO365Settings settings, string profileId, string groupId);
        /// <summary>
        /// Deletes a profile by the id that SetWindowsFeatureUpdateProfile returns.
        /// </summary>
        void DeleteWindowsFeatureUpdateProfile(OrganizationO365Settings settings, string profileId);

        #endregion

        #region Global administrator features

        /// <summary>
        /// Takes only a token string and returns the package as a byte array.
        /// </summary>
        byte[] GenerateJoinAadProvisioningPackage(string token);

        #endregion

        #region eDiscovery

        /// <summary>
        /// Opens a PST archive, runs the Purview-filter search over its folder tree, and appends
        /// matching items into the result PST via copy-on-hit, ensuring the checkpoint file is
        /// updated after every completed source folder. Returns the per-source-folder statistics
        /// for the chunk processed.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery.PstSearchChunkResult SearchPstArchiveChunk(
            FileNameContainer sourcePstPath,
            FileNameContainer resultPstPath,
            FileNameContainer checkpointFilePath,
            TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery.PstSearchFilters filters,
            int timeBudgetSeconds);

        /// <summary>
        /// Appends a byte chunk to a local file. Used to reassemble uploaded file chunks
        /// before invoking SearchPstArchiveChunk.
        /// </summary>
        void WriteLocalFileChunk(FileNameContainer path, byte[] data, bool append);

        #endregion

        #region Email Remediation (Microsoft Defender for Office 365)

        /// <summary>
        /// Searches MDO for analyzed emails sharing the supplied network message id inside the
        /// given time range. Returns one entry per recipient delivery, with MDO post-delivery
        /// verdict metadata.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation.AnalyzedEmailsResult GetAnalyzedEmails(
            OrganizationO365Settings settings,
            string networkMessageId,
            DateTime startUtc,
            DateTime endUtc);

        /// <summary>
        /// Executes the resolved remediation action against analyzed emails. Returns per-request
        /// outcome plus best-effort details.AnalysisResults aggregated from GetAnalyzedEmailsDetail.
        /// The caller refetches GetAnalyzedEmails afterwards to compute post-purge verifyStatus.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation.EmailRemediationOutcome RemediateAnalyzedEmails(
            OrganizationO365Settings settings,
            TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation.EmailRemediationRequest request);

        #endregion

        #region Email Submission

        /// <summary>
        /// Submits an email threat to Microsoft Defender for Office 365 for human review.
        /// Used when automated analysis under-detects a clear phish.
        /// The caller-supplied requestType determines whether submission is for clean (false-negative)
        /// or spam (false-positive) review.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission.EmailThreatSubmissionOutcome
            SubmitEmailThreat(
                OrganizationO365Settings settings,
                TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission.EmailThreatSubmissionRequest request);

        #endregion

        #region Entra ID access groups

        /// <summary>
        /// Lists the Entra ID security groups a partner can assign as product access.
        /// Wraps Microsoft Graph GET /groups?$filter=securityEnabled eq true and
        /// mailEnabled eq false.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupInfo[] GetEntraSecurityGroupsForAccess(
            OrganizationO365Settings settings);

        /// <summary>
        /// Returns info for a single Entra ID security group.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupInfo GetEntraGroupInfo(
            OrganizationO365Settings settings,
            string groupId);

        /// <summary>
        /// Lists every direct member of an Entra ID security group.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMember[] GetEntraGroupDirectMembers(
            OrganizationO365Settings settings,
            string groupId);

        /// <summary>
        /// Adds a single user to an Entra ID security group via POST /groups/{id}/members/$ref.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMembershipChange AddEntraGroupMember(
            OrganizationO365Settings settings,
            string groupId,
            string memberId);

        /// <summary>
        /// Removes a single user from an Entra ID security group via DELETE /groups/{id}/members/{id}/$ref.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMembershipChange RemoveEntraGroupMember(
            OrganizationO365Settings settings,
            string groupId,
            string memberId);

        #endregion Entra ID access groups

        #region Sensitivity labels, DLP rules & retention labels

        /// <summary>
        /// Reads the labels present in the tenant.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.TenantSensitivityLabel[] GetTenantSensitivityLabels(
            OrganizationO365Settings settings);

        /// <summary>
        /// Takes the tenant domain, the label definitions and a policy name, and returns a
        /// deployment result.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.SensitivityLabelDeploymentResult DeployDefaultSensitivityLabels(
            OrganizationO365Settings settings,
            string tenantDomain,
            TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.SensitivityLabelDefinition[] labels,
            string policyName);

        /// <summary>
        /// Compares the tenant against the label names given in expectedLabelNames.
        /// </summary>
        TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels.SensitivityLabelComplianceStatus CheckSensitivityLabelCompliance(
            OrganizationO365Settings settings,
            string[] expectedLabelNames);

        #endregion

        #region Teams Channels Documents

        /// <summary>
        /// Takes the team id, a DocumentsPolicy and owner UPNs, and returns channel settings.
        /// </summary>
        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelSettings> AttachTeam(
            OrganizationO365Settings settings,
            string teamId,
            TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.DocumentsPolicy documentsPolicy,
            string[] teamOwnerUserPrincipalNames);

        /// <summary>
        /// Returns one TeamOwnerActionResult per owner action in a list.
        /// </summary>
        Task<List<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamOwnerActionResult>> SyncTeamOwners(
            OrganizationO365Settings settings,
            string teamId,
            string[] teamOwnerUserPrincipalNames);

        /// <summary>
        /// Returns a named tuple, so callers can read baseGroupId and ownerResults by name.
        /// CreateTeamAndChannel below takes the baseGroupId.
        /// </summary>
        Task<(string baseGroupId, List<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamOwnerActionResult> ownerResults)> CreateTeamBaseGroup(
            OrganizationO365Settings settings,
            string teamBaseName,
            TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.DocumentsPolicy documentsPolicy,
            string[] teamOwnerUserPrincipalNames);

        /// <summary>
        /// Takes only the group id.
        /// </summary>
        Task HideGroupFromAddressLists(
            OrganizationO365Settings settings,
            string groupId);

        /// <summary>
        /// Takes the baseGroupId from CreateTeamBaseGroup plus a channel name.
        /// </summary>
        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelSettings> CreateTeamAndChannel(
            OrganizationO365Settings settings,
            string baseGroupId,
            string channelDisplayName);

        /// <summary>
        /// The document readers take a drive id. They then take a folder id, a flat list of item
        /// ids, or item ids grouped by parent.
        /// </summary>
        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelDocument[]> GetTeamsChannelDocuments(
            OrganizationO365Settings settings,
            string driveId,
            string folderId);

        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelDocument[]> GetTeamsChannelDocumentsByDriveItemIds(
            OrganizationO365Settings settings,
            string driveId,
            string[] driveItemIds);

        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelDocument[]> GetTeamsChannelDocumentsByGroupedDriveItemIds(
            OrganizationO365Settings settings,
            string driveId,
            TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.DriveItemParentGroup[] groupedDriveItemIds);

        /// <summary>
        /// Reads from a root folder down, returning a flat array.
        /// </summary>
        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelDocument[]> GetTeamsChannelDocumentsTree(
            OrganizationO365Settings settings,
            string driveId,
            string rootFolderId);

        /// <summary>
        /// The filter object carries paging and filtering. The result is a paged type rather than
        /// an array.
        /// </summary>
        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelDocumentsPaged> GetTeamsChannelDocumentsTablePaged(
            OrganizationO365Settings settings,
            string driveId,
            string folderId,
            TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.DocumentsTablePagedFilter filter);

        /// <summary>
        /// The whole file is passed as one byte array. conflictBehavior chooses what happens when
        /// the name already exists.
        /// </summary>
        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelDocument> UploadTeamsChannelDocument(
            OrganizationO365Settings settings,
            string driveId,
            string folderId,
            string fileName,
            byte[] buffer,
            TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.DriveItemConflictBehavior conflictBehavior);

        /// <summary>
        /// Returns the whole file as one byte array, so memory use grows with file size.
        /// </summary>
        Task<byte[]> DownloadTeamsChannelDocument(
            OrganizationO365Settings settings,
            string driveId,
            string fileId);

        /// <summary>
        /// Deletes by drive id and file id.
        /// </summary>
        Task DeleteTeamsChannelDocument(
            OrganizationO365Settings settings,
            string driveId,
            string fileId);

        /// <summary>
        /// Takes the parent folder id as well as the file id.
        /// </summary>
        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelDocument> RenameTeamsChannelDocument(
            OrganizationO365Settings settings,
            string driveId,
            string parentFolderId,
            string fileId,
            string newFileName);

        /// <summary>
        /// CreateFolder and GetFolder take the same arguments: drive, parent folder and folder
        /// name.
        /// </summary>
        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelDocument> CreateFolder(
            OrganizationO365Settings settings,
            string driveId,
            string parentFolderId,
            string folderName);

        Task<TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments.TeamChannelDocument> GetFolder(
            OrganizationO365Settings settings,
            string driveId,
            string parentFolderId,
            string folderName);

        #endregion
    }
}
