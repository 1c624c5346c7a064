/*
 * Declares the IMicrosoftOnlineServicesController contract, made only of method signatures with no
 * fields, state or bodies, so the implementing class supplies all behavior, validation, error
 * handling and call order. Many members take an int named itemId or orgItemId first and return a
 * result object, a provider model reached through one of the namespace aliases below, or a Task
 * for the asynchronous members. Several names are overloaded. One form of an overload often takes
 * extra context, such as a tenant admin refresh token, an explicit proxy and settings, or a
 * caller-owned cache dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving;
using TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport;
using ActivityLogServices = TalleRex.Providers.Base.MicrosoftOnlineServices.ActivityLog;
using AiServices = TalleRex.Providers.Base.MicrosoftOnlineServices.AiServices;
using AzureAD = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using AzureBackups = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using AzureCost = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;
using AzureRM = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using AzureStorageAccounts = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;
using Computer = TalleRex.Providers.Base.MicrosoftOnlineServices.Compute;
using Connectors = TalleRex.EnterpriseServer.Base.Connectors;
using Copilot = TalleRex.Providers.Base.MicrosoftOnlineServices.Copilot;
using DataCollectionRules = TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules;
using Databases = TalleRex.Providers.Base.MicrosoftOnlineServices.Databases;
using DataProtection = TalleRex.Providers.Base.MicrosoftOnlineServices.DataProtection;
using DefenderForCloud = TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderForCloud;
using DefenderTriage = TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage;
using EDiscovery = TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery;
using EmailRemediation = TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation;
using EmailSubmission = TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission;
using HostedSolutionServices = TalleRex.Providers.Base.HostedSolution;
using KeyVault = TalleRex.Providers.Base.MicrosoftOnlineServices.KeyVault;
using LogAnalytics = TalleRex.Providers.Base.MicrosoftOnlineServices.LogAnalytics;
using MicrosoftThreatProtectionApi = TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using NetworkService = TalleRex.Providers.Base.MicrosoftOnlineServices.Network;
using Office365 = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using PartnerCenter = TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using RecoveryServices = TalleRex.Providers.Base.MicrosoftOnlineServices.RecoveryServices;
using ResourceManagement = TalleRex.Providers.Base.MicrosoftOnlineServices.ResourceManagement;
using SensitivityLabels = TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels;
using ServicesHealth = TalleRex.Providers.Base.MicrosoftOnlineServices.ServicesHealth;
using SharePointOnline = TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using Sql = TalleRex.Providers.Base.MicrosoftOnlineServices.Sql;
using Teams = TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using WebApps = TalleRex.Providers.Base.MicrosoftOnlineServices.Web;
using WindowsDefenderATP = TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	/// <summary>
	/// A type that implements this interface must supply every member. Overloads share a name and
	/// differ only by parameter list, so the compile-time types of the arguments pick the overload.
	/// Optional parameters with defaults, such as suppressErrorLog = false, let callers leave out
	/// trailing flags. Any named argument must match the parameter name spelled in this
	/// declaration.
	/// </summary>
	public interface IMicrosoftOnlineServicesController
	{
		CloudSolutionPartnerType GetCloudSolutionPartnerType(int userId);

		/// <summary>
		/// The tenant is passed here as a Guid. GetO365AllTenantDomainsByTenantId and GetO365Users
		/// take tenantId as a string, so a caller moving between these members must convert the
		/// value.
		/// </summary>
		BoolResult O365CustomerExist(int itemId, Guid tenantId);

		BoolResult IsAllowedDelegateAccessForCustomer(int itemId, Guid tenantId);

		/// <summary>
		/// Providers.Base is only partly qualified. C# resolves it by searching outward through the
		/// enclosing namespaces, from TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices up to
		/// TalleRex, where it finds TalleRex.Providers.
		/// </summary>
		Providers.Base.MicrosoftOnlineServices.Office365.ProfileResult O365GetProfileByTenantId(int itemId, Guid tenantId);

		/// <summary>
		/// The parameter type comes from TalleRex.Providers.MicrosoftOnlineServices.Office365, a
		/// namespace without the Base segment and separate from the Office365 alias. The return
		/// type, however, does go through the alias.
		/// </summary>
		Office365.O365CustomerCreateResult O365CreateCustomer(int itemId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CreateCustomer profile);

		/// <summary>
		/// Unlike most members, this one receives an organization item id named orgItemId together
		/// with a userId and a portal address string, and it returns nothing. Any failure reaches
		/// the caller only as an exception.
		/// </summary>
		void CreateCustomerPostProcessing(string emailForSendCustomerAgreement, int orgItemId, string portalAddress, int userId);

		void SendPartnerInvitationLetter(int itemId);

		bool IsTenantOnPremiseSyncEnabled(int itemId);

		/// <summary>
		/// Some members spell the return type fully as Providers.Base.ResultObjects.ResultObject,
		/// while others write plain ResultObject. The plain form is resolved through the using
		/// directives at the top of the file.
		/// </summary>
		Providers.Base.ResultObjects.ResultObject O365UpdateProfile(int itemId, Guid tenantId, Providers.Base.MicrosoftOnlineServices.Office365.O365Profile profile);

		/// <summary>
		/// isNewCustomer is optional and defaults to true. A call that passes only itemId, upn,
		/// password and azureObjectId binds as if true had been supplied. A caller with a different
		/// intent must pass false explicitly.
		/// </summary>
		Providers.Base.ResultObjects.ResultObject SetO365CustomerPassword(int itemId, string upn, string password, string azureObjectId, bool isNewCustomer = true);

		Providers.Base.ResultObjects.ResultObject SetO365CustomerPasswordNeverExpires(int itemId, bool passwordNeverExpires);

		CreateUserInAADResult CreateUserInAAD(int itemId, string userPrincipalName, bool passwordNeverExpired);

		Providers.Base.ResultObjects.ResultObject SetO365UserPrincipalName(int itemId, OrganizationUser user, string newUserPrincipalName);

		/// <summary>
		/// This method returns a Task, so callers must await it or block on it.
		/// GetO365OneDrivesInfoWithItemsNumber below takes the same arguments but is synchronous
		/// and returns the list directly.
		/// </summary>
		Task<List<Office365.O365OneDriveInfo>> GetO365OneDrivesInfo(int itemId, string[] usersPrincipalNames);

		List<Office365.M365AppUserDetail> GetM365AppUsage(int itemId);

		/// <summary>
		/// The first parameter here is named organizationItemId, while neighboring members call it
		/// itemId. A call that passes it by name must use this exact spelling.
		/// </summary>
		Task<OneDriveInfo> GetOneDriveInfo(int organizationItemId, string userPrincipalName);

		List<Office365.O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber(int itemId, string[] usersPrincipalNames);

		void SetOneDriveNewOwner(int itemId, string userPrincipalName, string newOwnerIdentity);

		void RemoveOneDriveOwner(int itemId, string userPrincipalName, string ownerIdentity);

		/// <summary>
		/// global:: starts name lookup at the root namespace. This stops any namespace called
		/// TalleRex that is nested inside the enclosing namespaces from capturing the name.
		/// </summary>
		global::TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline.SiteUser[] GetOneDriveOwners(int itemId, string userPrincipalName);

		void RemoveOneDriveSharedLinks(int itemId, string userPrincipalName);

		/// <summary>
		/// This method takes seven positional arguments, several of them ints and strings in a row:
		/// userId, deletedBy and itemId are ints, and the rest are strings. The compiler will not
		/// catch swapped arguments of the same type, so named arguments make these calls easier to
		/// check.
		/// </summary>
		void SendNewOneDriveOwnerMessage(int userId, int deletedBy, string organizationName, string deletedAccountDisplayName, string newOwnerUpn, int itemId, string deletedAccountPrincipalName);

		string GetLinkToOneDrive(int itemId, string userPrincipalName);

		/// <summary>
		/// These three members take no arguments at all, so whatever they check cannot depend on a
		/// particular organization item.
		/// </summary>
		bool IsMsolServiceConfigured();

		bool VerifyRefreshToken();

		PartnerCenter.PartnerBillingProfile GetPartnerBillingProfile(int packageId);

		PartnerCenter.PartnerBillingProfile GetPartnerBillingProfileFromServiceSettings(int packageId);

		bool IsIndirectPartner();

		/// <summary>
		/// These three mailbox-archive members are keyed by itemId and mailbox details.
		/// FindCompletedMailboxArchive and RemoveCompletedMailboxArchiveMarkers both take the SMTP
		/// address and ExchangeOnlineMailboxType, while MarkMailboxArchiveCompleted takes only a
		/// store file path string. FindCompletedMailboxArchive returns a string, and the type
		/// system does not say whether that string is a path the other members accept.
		/// </summary>
		string FindCompletedMailboxArchive(int itemId, string mailboxSmtpAddress, ExchangeOnlineMailboxType mailboxType);

		void MarkMailboxArchiveCompleted(int itemId, string storeFilePath);

		void RemoveCompletedMailboxArchiveMarkers(int itemId, string mailboxSmtpAddress, ExchangeOnlineMailboxType mailboxType);

		/// <summary>
		/// badItemsNumber is an out parameter, so the implementation must assign it on every path
		/// that returns normally, and the caller can read it after the call. logAction is a
		/// caller-supplied callback that takes a message string and a LogActionSeverity. A caller
		/// that passes null must be sure the implementation tolerates it.
		/// </summary>
		ResultObject ExportExchangeOnlineMailbox(int itemId, string mailboxSmtpAddress, out int badItemsNumber, Action<string, LogActionSeverity> logAction, ExchangeOnlineMailboxType mailboxType, string storeFilePath, bool archivingFromScratch);

		bool O365UserHasMailbox(int itemId, string userPrincipalName);

		Providers.Base.ResultObjects.ResultObject SetO365PasswordPolicy(int itemId, OrganizationPasswordSettings pswSettings);

		/// <summary>
		/// The domain members from here to AutoVerifyO365Domain take the pair (itemId, domainId) as
		/// ints. GetO365AllTenantDomainsByTenantId is the exception: it is keyed only by a string
		/// tenantId, with no item id.
		/// </summary>
		O365DomainInfoResult AddO365Domain(int itemId, int domainId);

		ResultObject ChangeO365DomainType(int itemId, int domainId, MosDomainTypes type);

		ResultObject RemoveO365Domain(int itemId, int domainId);

		IList<O365DomainDependencyInfo> GetO365DomainDependencies(int itemId, int domainId);

		O365DomainInfo GetO365Domain(int itemId, int domainId);

		List<O365DomainInfo> GetO365AllTenantDomains(int itemId);

		O365DomainInfo GetO365DefaultDomain(int itemId);

		List<O365DomainInfo> GetO365AllTenantDomainsByTenantId(string tenantId);

		List<DnsRecord> GetO365DomainDnsRecords(int itemId, int domainId);

		O365DomainVerificationDns GetO365DomainVerificationDns(int itemId, int domainId);

		ResultObject VerifyO365Domain(int itemId, int domainId);

		ResultObject AutoVerifyO365Domain(int itemId, int domainId);

		ResultObject SyncOrgDomainsWithO365Domains(int itemId);

		/// <summary>
		/// RemoveUserFromGroup and AddUserToGroup each come in two overloads. One names the group
		/// by a string, the other by an int id, and both take an int accountId last. A string
		/// argument binds to the first overload and an int to the second. A literal null for the
		/// group also binds to the string overload, because null cannot convert to int.
		/// </summary>
		ResultObject RemoveUserFromGroup(int itemId, string groupAccountName, int accountId);

		Microsoft365Group[] GetAllMicrosoft365Groups(int itemId);

		Microsoft365Group[] GetAllMicrosoft365GroupsFromAzure(int itemId);

		Microsoft365Group GetMicrosoft365Group(int itemId, string groupDisplayNameOrId);

		/// <summary>
		/// Unlike GetMicrosoft365Group, which takes a name-or-id string, this variant takes only a
		/// groupId. The group it returns has the same type that RefreshMicrosoft365GroupAccount
		/// accepts.
		/// </summary>
		Microsoft365Group GetMicrosoft365GroupAndRefreshAccount(int itemId, string groupId);

		bool RefreshMicrosoft365GroupAccount(Microsoft365Group group);

		ExchangeAccount[] GetGroupMembers(int itemId, string groupId);

		void SetGroupMembers(int itemId, string groupId, ExchangeAccount[] members);

		OrganizationSecurityGroup[] GetPartnerSecurityGroups();

		void DeleteMicrosoft365Group(int itemId, string groupId);

		void UpdateMicrosoft365Group(int itemId, string groupId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames);

		/// <summary>
		/// This method returns a string, while Update and Delete take a string groupId. The
		/// signatures alone do not tie the returned string to that identifier.
		/// </summary>
		string CreateMicrosoft365Group(int itemId, string displayName, string mailNickname, string description, string[] ownersUserPrincipalNames);

		ResultObject RemoveUserFromGroup(int itemId, int groupAccountId, int accountId);

		ResultObject AddUserToGroup(int itemId, string groupAccountName, int accountId);

		ResultObject AddUserToGroup(int itemId, int groupAccountId, int accountId);

		/// <summary>
		/// onlyChecking defaults to false and memberAccountIdentitiesOverride defaults to null, so
		/// a call with four arguments gets both defaults. usersToDelete is a List, which the
		/// implementation may read or change. guestUsers is an array of the same ExchangeAccount
		/// type.
		/// </summary>
		ResultObject SyncGroupWithO365(int itemId, int accountId, List<ExchangeAccount> usersToDelete, ExchangeAccount[] guestUsers, bool onlyChecking = false, string[] memberAccountIdentitiesOverride = null);

		ResultObject SyncEntraIdGroupMembersWithAd(int itemId, int groupAccountId);

		ResultObject UnSyncGroupWithO365(int itemId, int accountId);

		ResultObject DeleteUnmatchedO365Groups(int itemId);

		List<Office365.Office365OfferReference> GetOfferReferences(string parentOfferId);

		ResultObject AddOfferReferences(string ParentOfferId, List<string> references);

		List<Office365.Office365OfferReference> GetServiceLevelOfferUpgrades(string parentOfferId);

		ResultObject AddServiceLevelOfferUpgrades(string parentOfferId, List<string> references);

		/// <summary>
		/// IntResult wraps an int outcome. Unlike the ResultObject members around it, this one
		/// returns a value along with the result.
		/// </summary>
		IntResult RecreateO365Account(int itemId, int accountId);

		ResultObject SetO365UserPassword(int itemId, int accountId, string password);

		ResultObject RegenerateO365ApiClientCredential(int itemId);

		ResultObject UpdateO365ApiClientCredential(int itemId);

		O365RegisterNewApiClientResult O365RegisterNewApiClient(int itemId);

		bool IsExchangeOnlineServiceAvailable(int itemId);

		ResultObject AdjustTenantApplication(int itemId, string tenantAdminRefreshToken);

		/// <summary>
		/// This method is asynchronous and returns Task&lt;bool&gt;. GetTenantAdminRefreshToken
		/// below returns Task&lt;string&gt;, and that string has the type the
		/// tenantAdminRefreshToken overloads further down accept.
		/// </summary>
		Task<bool> CompletePartnerCenterAuthorization(int userId, string authorizationCode, string redirectUri);

		Task<string> GetTenantAdminRefreshToken(int itemId, string tenantId, string authorizationCode, string redirectUri);

		bool CheckApplicationExistence(int itemId);

		/// <summary>
		/// Each pair from here to DeleteRolesForTenantApplication follows the same pattern. One
		/// form takes only itemId, plus a scope where relevant, and the other adds a trailing
		/// string tenantAdminRefreshToken. Passing null for the token still binds to the longer
		/// overload, because null converts to string.
		/// </summary>
		void AddApplicationApiPermissions(int itemId, AzureAD.TenantAppPermissionsScope permissionsScope);

		void AddApplicationApiPermissions(int itemId, AzureAD.TenantAppPermissionsScope permissionsScope, string tenantAdminRefreshToken);

		bool RemoveApplicationApiPermissions(int itemId);

		bool RemoveApplicationApiPermissions(int itemId, string tenantAdminRefreshToken);

		void RegenerateApplicationCredentials(int itemId);

		/// <summary>
		/// GetMissingMailboxArchiveExportPermissions returns string names, as do the email
		/// remediation and submission permission checks further down. An empty array and null are
		/// distinct values, so callers must handle both.
		/// </summary>
		string[] GetMissingMailboxArchiveExportPermissions(int itemId);

		AzureAD.TenantAppPermissionsScope GetApiPermissionsScope(int itemId);

		AzureAD.TenantAppPermissionsScope GetApiPermissionsScope(int itemId, string tenantAdminRefreshToken);

		void EnsureGraphWritePermissionsForWufb(int itemId);

		void AssignRolesForTenantApplication(int itemId);

		void AssignRolesForTenantApplication(int itemId, string tenantAdminRefreshToken);

		void DeleteRolesForTenantApplication(int itemId);

		void DeleteRolesForTenantApplication(int itemId, string tenantAdminRefreshToken);

		/// <summary>
		/// This variant takes no token, in contrast to AdjustTenantApplication above, which
		/// requires the token string.
		/// </summary>
		ResultObject AdjustTenantApplicationWithUsingAppCredentials(int itemId);

		int GetOrganizationO365DomainsCount(int itemId);

		int GetOrganizationO365UsersCount(int itemId);

		int GetOrganizationO365GroupsCount(int itemId);

		/// <summary>
		/// The two bool flags have no defaults, so every caller must state both leaveUsersInO365
		/// and removePartnerRelationship. CleanUpO365LocalOnly takes only itemId.
		/// </summary>
		ResultObject CleanUpO365(int itemId, bool leaveUsersInO365, bool removePartnerRelationship);

		ResultObject RemoveCustomersPartnerRelationship();

		ResultObject CleanUpO365LocalOnly(int itemId);

		/// <summary>
		/// IsO365Domain and IsAccountUseO365DomainCode return int codes. IsAccountUseO365Domain,
		/// further down, takes the same (itemId, userPrincipalName) pair as
		/// IsAccountUseO365DomainCode but returns bool.
		/// </summary>
		int IsO365Domain(int itemId, int domainId);

		int IsAccountUseO365DomainCode(int itemId, string userPrincipalName);

		Providers.Base.ResultObjects.ResultObject SynchronizeAzureUsersRoles(int itemId);

		/// <summary>
		/// aadUsersPriority defaults to true and isTestMode to false. A call with only itemId
		/// therefore binds as (itemId, true, false).
		/// </summary>
		ResultObject SynchronizeAzureUsersAttributes(int itemId, bool aadUsersPriority = true, bool isTestMode = false);

		/// <summary>
		/// This pair is asynchronous and keyed by orgItemId. CheckDeltaLinkFailedAsync yields a
		/// bool, and ResetDeltaLink completes with no value.
		/// </summary>
		Task<bool> CheckDeltaLinkFailedAsync(int orgItemId);
		Task ResetDeltaLink(int orgItemId);

		bool IsO365AccountWithOnPremiseSyncDisabled(int itemId, int accountId);

		/// <summary>
		/// accountId defaults to 0, so SynchronizeAadUsersAdditionalAttributes(itemId) passes 0.
		/// SynchronizeAdUserAttributesFromAad, by contrast, requires an explicit accountId.
		/// </summary>
		ResultObject SynchronizeAadUsersAdditionalAttributes(int itemId, int accountId = 0);

		ResultObject SynchronizeAdUserAttributesFromAad(int itemId, int accountId);

		/// <summary>
		/// The two SetO365UserEnabling overloads identify the user either by an int accountId or by
		/// a userPrincipalName and azureObjectId string pair. Both take the enabled flag last.
		/// </summary>
		void SetO365UserEnabling(int itemId, int accountId, bool enabled);

		void SetO365UserEnabling(int itemId, string userPrincipalName, string azureObjectId, bool enabled);

		ResultObject SynchronizeO365Users(int itemId, bool deleteUnmatchedUsers);

		void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId);

		ResultObject UpdateO365UserAttributes(OrganizationUser orgUser, int itemId, int accountId, string managerAccountName);

		ResultObject UpdateUserThumbnailPhoto(int itemId, int accountId, byte[] photo);

		byte[] GetUserThumbnailPhoto(int itemId, int accountId);

		List<ExchangeAccount> GetO365UsersForImport(int itemId);

		ExchangeAccount[] GetO365UsersForImportSimplify(int itemId);

		Dictionary<string, string> GetAlternateEmailsForAllUsers(int itemId);

		List<string> GetO365Users(int itemId, string tenantId);

		AzureAD.UserStrongAuthentication[] GetAADUsersStrongAuthenticationData(int itemId, bool suppressErrorLog = false);

		List<OrganizationUser> GetO365OrgUsersForImport(int itemId, bool withLog = true);

		bool IsOnMicrosoftDomain(string domain);

		/// <summary>
		/// ImportO365Users and RunImportAADUsersTask have the same parameter types in the same
		/// order. One returns IntResult and the other a plain int. The last parameter is spelled
		/// forceResetPassword here and forceResetPasswod there, and a named-argument call must use
		/// each declaration's spelling as it stands.
		/// </summary>
		IntResult ImportO365Users(int itemId, List<ExchangeAccount> accounts, int locationId, int serviceLevelId, UserInfo selectedUser,
			bool forceResetPassword);

		void SetExternalEmail(int itemId, int accountId, string userPrincipalName, string primaryEmailAddress);

		int RunImportAADUsersTask(int itemId, List<ExchangeAccount> accounts, int locationId, int serviceLevelId, UserInfo selectedUser,
			bool forceResetPasswod);

		Office365.O365ContractsResult GetResellerFreeContracts(int itemId);

		int GetMosServiceId(int packageId);

		/// <summary>
		/// GetMicrosoftOnlineServices has two overloads. This one takes (serviceId, itemId), and
		/// the one further down takes only orgItemId. A call with one int argument binds to that
		/// single-parameter form.
		/// </summary>
		MicrosoftOnlineServicesProxy GetMicrosoftOnlineServices(int serviceId, int itemId);

		/// <summary>
		/// newUsersCount defaults to 1 and withLog defaults to false. Passing 0 or a negative count
		/// compiles, and the signature sets no range for it.
		/// </summary>
		bool CheckO365UserQuota(int itemId, int newUsersCount = 1, bool withLog = false);

		bool CheckO365UserAvailability(int itemId, string userPrincipalName);

		IntResult VerifyServiceSettings(int serviceId);

		/// <summary>
		/// subscriptionId and tenantId are both strings, and
		/// UpdateSubscriptionSecurityPolicySecurityContactEmails puts them in a different order,
		/// with securityEmails between them. The compiler will not catch strings passed in the
		/// wrong order.
		/// </summary>
		SecurityPolicy GetSecurityPolicy(int itemId, string subscriptionId, string tenantId);

		void UpdateSubscriptionSecurityPolicySecurityContactEmails(int itemId, string subscriptionId,
			List<string> securityEmails, string tenantId);

		bool IsAssignApiAppWithRoleToSubscription(int itemId, string role);

		/// <summary>
		/// Suspend and Resume take a list of PackageInfo objects rather than an item id, so one
		/// call can cover several packages.
		/// </summary>
		void SuspendMicrosoftOnlineSubscriptions(List<PackageInfo> packages);

		void ResumeMicrosoftOnlineSubscriptions(List<PackageInfo> packages);

		Providers.Base.ResultObjects.ResultObject ImportNewCommerceOffers();

		Office365.O365Offer[] GetO365Offers();

		Office365.O365Offer[] GetHostingPlanAddonsOffers();

		/// <summary>
		/// The offer import takes raw bytes, not a path or a stream. The caller reads the whole
		/// input into memory before making the call.
		/// </summary>
		void ImportSoftwareOffers(byte[] softwareCsvData);

		Office365.O365Offer[] GetO365OffersInUse();

		string[] ExcludeOfferAddonsAndNotAvailableIds(string[] offersIds);

		Office365.O365Offer[] GetO365OffersWithoutExtraData();

		Office365.O365Offer[] GetO365OfferAddonsWithUsingQuotas(string offerId, int itemId);

		/// <summary>
		/// withLog defaults to false here. GetO365OfferWithPrices has two overloads: one takes
		/// (offerId, bool) with no default, and one takes offerId alone. A single-argument call
		/// binds to the offerId-only form.
		/// </summary>
		Office365.O365Offer GetO365Offer(string offerId, bool withLog = false);

		Office365.O365Offer GetO365OfferWithPrices(string offerId, bool withLog);

		Office365.O365Offer GetO365OfferWithPrerequisiteOffers(string offerId, int itemId);

		Office365.O365Offer GetO365OfferLiteData(string offerId);

		Office365.O365Offer GetO365OfferWithAllPrerequisiteOffers(string offerId);

		Office365.O365Offer GetO365OfferWithPrices(string offerId);

		Providers.Base.ResultObjects.ResultObject AddO365Offer(Office365.O365Offer offer);

		/// <summary>
		/// updateResourcesGroups defaults to true. A caller that passes only the offer gets true,
		/// while AddO365Offer has no such flag.
		/// </summary>
		Providers.Base.ResultObjects.ResultObject UpdateO365Offer(Office365.O365Offer offer, bool updateResourcesGroups = true);

		Providers.Base.ResultObjects.ResultObject DeleteO365Offer(string offerId);

		Office365.O365OfferPrice[] GetO365OfferPrices(string offerId);

		void AddO365OfferPrice(Office365.O365OfferPrice price);

		void DeleteO365OfferPrices(string offerId);

		/// <summary>
		/// GetUserO365Licenses has two overloads. This one takes (itemId, accountId) plus two
		/// optional flags, loadExtraData = true and withLog = false, and returns a List. The other
		/// takes a userPrincipalName and azureObjectId string pair and returns an array. The two
		/// overloads do not share a return type.
		/// </summary>
		List<Office365.O365UserLicense> GetUserO365Licenses(int itemId, int accountId, bool loadExtraData = true, bool withLog = false);

		/// <summary>
		/// The result is a Dictionary keyed by int with license arrays as values. withLog defaults
		/// to false.
		/// </summary>
		Dictionary<int, Office365.O365UserLicense[]> GetUsersO365Licenses(int itemId, int[] accountIds, bool withLog = false);

		List<Office365.O365UserLicense> GetUserO365LicensesWithoutOffers(int itemId);

		Office365.O365ResourceGroup[] GetOrgUsersO365ResourceGroups(int itemId);

		/// <summary>
		/// This overload adds a caller-owned Dictionary&lt;string,
		/// List&lt;O365ResourceGroup&gt;&gt;. The caller can create it once and pass the same
		/// instance to several calls. The one-argument overload above takes no such dictionary.
		/// </summary>
		Office365.O365ResourceGroup[] GetOrgUsersO365ResourceGroups(int itemId,
			Dictionary<string, List<Office365.O365ResourceGroup>> resourceGroupsCache);

		List<Office365.O365UserLicense> GetOrganizationO365Licenses(int itemId);

		Office365.O365UserLicense GetUserO365LicenseById(int licenseId);

		ResultObject DisableExchangeOnlineServicePlan(Office365.O365UserLicense license, Guid skuId);

		ResultObject EnableExchangeOnlineServicePlans(int itemId);

		bool IsExchangeOnpremiseMailboxesEnabled(Organization org);

		void DeleteAllUserO365LicensesFromDb(int itemId, int accountId);

		/// <summary>
		/// Both flags default to false, so DeleteAllUserO365Licenses(itemId, accountId) binds as
		/// (itemId, accountId, false, false). DeleteAllUserO365LicensesFromDb takes the same two
		/// ids and returns nothing.
		/// </summary>
		ResultObject DeleteAllUserO365Licenses(int itemId, int accountId, bool leaveUserInO365 = false, bool deleteUser = false);

		/// <summary>
		/// SetFullQuotaSubscriptions and UnsetFullQuotaSubscriptions return void. The Execute
		/// variants below return ResultObject, and SetFullQuotaSubscriptionsExecute adds
		/// forAlwaysFullQuotaOffers, which defaults to false.
		/// </summary>
		void SetFullQuotaSubscriptions(int itemId);

		void UnsetFullQuotaSubscriptions(int itemId);

		ResultObject SetFullQuotaSubscriptionsExecute(int itemId, bool forAlwaysFullQuotaOffers = false);

		ResultObject UnsetFullQuotaSubscriptionsExecute(int itemId);

		ResultObject ActivateSoftwareSubscriptionExecute(int itemId, string offerId);

		/// <summary>
		/// Cancel and EnableAutoRenew identify the subscription by a Guid plus the offerId string.
		/// ActivateSoftwareSubscriptionExecute takes only the offerId.
		/// </summary>
		ResultObject CancelSoftwareSubscriptionExecute(int itemId, string offerId, Guid subscriptionId);

		ResultObject EnableAutoRenewSoftwareSubscriptionExecute(int itemId, string offerId, Guid subscriptionId);

		Office365.O365UserLicense[] GetUserO365Licenses(int itemId, string userPrincipalName, string azureObjectId);

		ResultObject UpdateUserO365Licenses(int itemId, int accountId, IEnumerable<Office365.O365UserLicense> licenses);

		ResultObject UpdateUserO365LicensesServicePlans(int itemId, int accountId, IEnumerable<Office365.O365UserLicense> licenses);

		void SetUserO365Roles(int itemId, int accountId, Office365.O365UserRoles roles);

		Office365.O365UserRoles GetUserO365Roles(int itemId, int accountId);

		Office365.O365UserRoles GetUserO365Roles(int itemId, string userPrincipalName, string azureObjectId);

		/// <summary>
		/// In the tuples returned here and by GetUsersO365RolesWithNotFound, Item1 is an int and
		/// Item2 the roles object. The WithNotFound form adds a bool as Item3. Tuple fields have no
		/// names, so callers read them by position.
		/// </summary>
		List<Tuple<int, Office365.O365UserRoles>> GetUsersO365Roles(int itemId, int[] accountIds);

		/// <summary>
		/// GetUsersO365RolesWithNotFound has two overloads: one takes an int[] of ids with
		/// suppressErrorLog defaulting to false, the other an ExchangeAccount[]. A call with
		/// (itemId, ids) binds to the first with the default flag.
		/// </summary>
		List<Tuple<int, Office365.O365UserRoles, bool>> GetUsersO365RolesWithNotFound(int itemId, int[] accountIds, bool suppressErrorLog = false);

		List<Tuple<int, Office365.O365UserRoles, bool>> GetUsersO365RolesWithNotFound(int itemId, ExchangeAccount[] accounts);

		Office365.O365UserRolesResult SyncUserO365Roles(int itemId, int accountId);

		void SyncUsersO365Roles(int itemId, int[] accountIds);

		/// <summary>
		/// This member takes a PackageContext object together with orgItemId, unlike the quota
		/// getters below, which take ids or a statistics object.
		/// </summary>
		List<QuotaValueInfo> GetO365OffersQuotas(PackageContext cntx, int orgItemId);

		QuotaValueInfo GetOfferQuota(int itemId, string offerId);

		/// <summary>
		/// GetOfferQuota has two overloads: one takes an int itemId, the other an
		/// OrganizationStatisticsSelectively object. A caller that already holds the statistics
		/// object can pass it instead of the id.
		/// </summary>
		QuotaValueInfo GetOfferQuota(OrganizationStatisticsSelectively stats, string offerId);

		QuotaValueInfo[] GetPackageSoftwareQuotas(int packageId);

		QuotaValueInfo[] GetPackageAddonSoftwareQuotas(int packageAddonId);

		/// <summary>
		/// FillLicensesWithExtraData has two overloads: one takes an IEnumerable of licenses, the
		/// other a single license. An array or list argument binds to the first and a single
		/// O365UserLicense to the second. Both take the same upn and objectId strings before the
		/// licenses.
		/// </summary>
		void FillLicensesWithExtraData(int itemId, string upn, string objectId,
			IEnumerable<Office365.O365UserLicense> licenses);

		void FillLicensesWithExtraData(int itemId, string upn, string objectId,
			Office365.O365UserLicense license);

		void StartSetFullQuotaTask(int packageId);

		/// <summary>
		/// CheckMosOfferResourceGroup has two overloads that differ in the first parameter: one
		/// string or IEnumerable&lt;string&gt;. A string argument binds to the single-string form,
		/// because string is IEnumerable&lt;char&gt; and not IEnumerable&lt;string&gt;.
		/// </summary>
		bool CheckMosOfferResourceGroup(string resourceGroup, IEnumerable<string> offerIds);

		bool CheckMosOfferResourceGroup(IEnumerable<string> resourceGroups, IEnumerable<string> offerIds);

		List<Office365.O365ResourceGroup> GetAllO365ResourceGroups();

		List<Office365.O365ResourceGroup> GetO365OfferResourceGroups(string offerId);

		void SaveO365ResourceGroups(string offerId, List<Office365.O365ResourceGroup> resourceGroups);

		ServicesHealth.ServiceHealth[] GetHealthOverviews(int itemId);

		OrganizationUser GetAccount(int itemId, int accountId);

		ServiceInfo[] GetAllMsolServices(int userId);

		bool IsMfaEnabled(string userPrincipalName);

		void UpdateO365UserOffice(Organization org, ExchangeAccount account, string office);

		/// <summary>
		/// Many Azure AD getters from here on take suppressErrorLog, which defaults to false. A
		/// caller must pass true explicitly to choose the other behavior.
		/// </summary>
		AzureAD.DeviceRegistrationServicePolicy GetADDDeviceRegistrationServicePolicy(int itemId, bool suppressErrorLog = false);

		void SetDeviceRegistrationQuota(int itemId, int quota);

		List<AzureAD.MsolRoleMember> GetAADRoleMembersById(int itemId, Guid roleObjectId, bool suppressErrorLog = false);

		AzureAD.EnterpriseStateRoaming GetEnterpriseStateRoamingModel(int itemId, bool suppressErrorLog = false);

		AzureAD.IntuneAndroidManagedStoreSettings GetIntuneAndroidManagedStoreSettings(int itemId, bool suppressErrorLog = false);

		AzureAD.IntuneApplePushNotificationCertificate GetIntuneApplePushNotificationCertificate(int itemId, bool suppressErrorLog = false);

		AzureAD.PasswordResetPoliciesModel GetPasswordResetPoliciesModel(int itemId, bool suppressErrorLog = false);

		AzureAD.UserSettingsModel GetUserSettingsModel(int itemId, bool suppressErrorLog = false);

		AzureAD.AuthorizationPolicy GetAuthorizationPolicy(int itemId, bool suppressErrorLog = false);

		void UpdateAuthorizationPolicyUserConsent(int itemId, AzureAD.AuthorizationPolicyUserConsent userConsent, bool suppressErrorLog = false);

		bool IsPowershellModuleInstalled(int itemId, string name);

		void InstallPowershellModule(int itemId, string name);

		AzureAD.LoginTenantBrandings GetLoginTenantBrandingsDefault(int itemId, bool suppressErrorLog = false);

		List<AzureAD.RiskyUserModel> GetRiskyUsers(int itemId, bool suppressErrorLog = false);

		/// <summary>
		/// This member takes only a RiskStatusFilter and no item id, unlike the per-item risk
		/// getters around it.
		/// </summary>
		RiskyUser[] GetActiveRiskyUsers(RiskStatusFilter filter);

		AzureAD.UserAccountEnabled[] GetUsersAccountEnabled(int itemId, string[] userIds);

		/// <summary>
		/// startWithinLastXDays is an int?, so a caller can pass null instead of a day count. The
		/// signature sets no range for the value.
		/// </summary>
		List<AzureAD.RiskDetection> GetRiskDetections(int itemId, int? startWithinLastXDays, bool suppressErrorLog = false);

		List<AzureAD.RiskDetection> GetRiskDetectionsForUser(int itemId, int accountId);

		List<AzureAD.RiskDetection> GetRiskDetectionsFiltered(int itemId);

		/// <summary>
		/// This overload returns the policy and also hands back two out values: the organization's
		/// security settings and a bool. The implementation must assign both out values before
		/// returning normally. The one-argument overload below has no out parameters.
		/// </summary>
		TalleRex.EnterpriseServer.Base.Azure.AzureSecurity.RiskDetectionPolicy GetRiskDetectionPolicy(int itemId, out OrganizationAzureSecuritySettings securitySettings, out bool policyOverriden);

		TalleRex.EnterpriseServer.Base.Azure.AzureSecurity.RiskDetectionPolicy GetRiskDetectionPolicy(int itemId);

		List<AzureAD.RiskySignIn> GetRiskySignIns(int itemId, int? startWithinLastXDays, AzureAD.RiskySignInRiskState[] riskStates, bool suppressErrorLog = false);

		/// <summary>
		/// These three getters are asynchronous and take a string id. The list getters above are
		/// synchronous and return whole lists.
		/// </summary>
		Task<AzureAD.RiskySignIn> GetRiskySignIn(int itemId, string id);

		Task<AzureAD.RiskyUserModel> GetRiskyUser(int itemId, string id);

		Task<AzureAD.RiskDetection> GetRiskyDetection(int itemId, string id);

		void CreateRiskTicketForOrganizationUser(int itemId, int accountId, string riskDescription);

		void CloseRiskTicketForOrganizationUser(int itemId, int accountId);

		/// <summary>
		/// The return type is int?, so a caller must handle null as well as a number.
		/// </summary>
		int? CreateMissingO365UserTicket(int orgItemId, OrganizationUserExtra user, ConnectWisePolicySettingsModel policy);

		void CloseMissingO365UserTicket(int orgItemId, string azureObjectId, ConnectWisePolicySettingsModel policy);

		/// <summary>
		/// The result is a Dictionary keyed by string with ConnectWiseApiTicket values. The close
		/// and get members next to it are keyed by orgItemId and an azureObjectId string.
		/// </summary>
		Dictionary<string, ConnectWiseApiTicket> SyncBackClosedMissingO365UserTickets(int orgItemId, ConnectWisePolicySettingsModel policy);

		ConnectWiseMissingO365UserTicket GetOpenMissingO365UserTicket(int orgItemId, string azureObjectId);

		List<ConnectWiseMissingO365UserTicket> GetOpenMissingO365UserTickets(int orgItemId);

		void MarkUsersRiskyFromIncident(int orgItemId, string[] userEmails, int cwTicketId, string priorityName);

		bool OrganizationUserIsRisky(int itemId, int accountId);

		int GetOrganizationUserRiskyTicketId(int itemId, int accountId);

		/// <summary>
		/// This member takes an array of account ids and returns a Dictionary&lt;int, int&gt;.
		/// GetOrganizationUserRiskyTicketId above takes a single id and returns a single int.
		/// </summary>
		Dictionary<int, int> GetOrganizationUserRiskyTicketIds(int itemId, int[] accountIds);

		/// <summary>
		/// Two bools, entraIdP1Requires and entraIdP2Requires, have no defaults.
		/// GetEntraIdOffice365Licenses takes the same pair and returns entity arrays instead of
		/// accounts.
		/// </summary>
		IEnumerable<ExchangeAccount> GetUsersWithEntraIdLicense(int itemId, bool entraIdP1Requires,
			bool entraIdP2Requires);

		O365UserLicensesEntity[] GetEntraIdOffice365Licenses(int itemId, bool entraIdP1Requires, bool entraIdP2Requires);

		AzureAD.MfaExpandedTenantModel GetMfaExpandedTenantModel(int itemId, bool suppressErrorLog = false);

		/// <summary>
		/// orgId is an int?, so null can be passed in place of an id. The method is asynchronous.
		/// </summary>
		Task SyncBackups(int? orgId, string appSecret);

		/// <summary>
		/// GetScopedBackupReportEvents matches GetBackupReportEvents except for an extra int?
		/// excludeType before the optional actorId. In both, actorId defaults to null, and userId
		/// and the two DateTime bounds are required.
		/// </summary>
		BackupReportEvent[] GetScopedBackupReportEvents(
			BackupReportViewType viewType,
			int? userId,
			DateTime start,
			DateTime end,
			int? excludeType,
			int? actorId = null);

		BackupReportEvent[] GetM365BackupReportEvents(int itemId, DateTime start, DateTime end);

		DataTable GetM365BackupReportObjectsByDate(int itemId, DateTime date, int? result);

		BackupReportEvent[] GetBackupReportEvents(
			BackupReportViewType viewType,
			int? userId,
			DateTime start,
			DateTime end,
			int? actorId = null);

		DateTime? GetLatestAzureBackupReportDate(int? userId, int? actorId = null);

		List<UserInfo> GetAzureBackupUsers(int? actorId = null);

		BackupReportNotificationSettings GetBackupNotificationSettings(int userId);

		DataTable GetAzureBackupMetrics(int? userId);

		void SetBackupNotificationSettings(int userId, BackupReportNotificationSettings settings);

		/// <summary>
		/// date is an in parameter, so it is passed by read-only reference and the implementation
		/// cannot reassign it. Callers may omit the in modifier. actorId is the only optional
		/// parameter.
		/// </summary>
		DataTable GetBackupReportObjectsByDate(
			int? userId,
			in DateTime date,
			int? result,
			int? category,
			BackupReportMetric metric,
			int? actorId = null);

		AzureBackups.AzureProtectedItem GetAzureBackupProtectedItem(int id);

		int GetAzureBackupProtectedItemOrgItemId(int id);

		AzureBackups.M365BackupServiceAppStatus GetM365BackupServiceAppStatus(int itemId);

		/// <summary>
		/// The M365 backup service-app members take an authCode and redirectUri pair, and some add
		/// a confirm flag. RemoveM365BackupServiceApp takes serviceAppId and confirmRemoval but no
		/// auth code.
		/// </summary>
		AzureBackups.M365BackupServiceAppStatus RegisterAndActivateM365BackupServiceApp(int itemId, string authCode, string redirectUri, bool confirmTakeover);

		AzureBackups.M365BackupServiceAppStatus CancelM365BackupServiceAppTakeover(int itemId, string authCode, string redirectUri, string serviceAppId);

		AzureBackups.M365BackupNotificationEnrolmentResult EnrolM365BackupNotificationRecipient(int itemId, string authCode, string redirectUri, string email);

		AzureBackups.M365BackupServiceAppStatus RemoveM365BackupServiceApp(int itemId, string serviceAppId, bool confirmRemoval);

		AzureBackups.M365BackupTakeoverResult RunM365BackupTakeover(int itemId, string authCode, string redirectUri, bool confirmTakeover, string subscriptionId, string resourceGroup, string region);

		AzureBackups.M365BackupRegressionReport CheckM365BackupProtection(int itemId);

		/// <summary>
		/// CheckM365BackupProtection has two overloads, and this one adds a double
		/// collapseFraction. A call with only itemId binds to the overload without it. The
		/// signature sets no range for the fraction.
		/// </summary>
		AzureBackups.M365BackupRegressionReport CheckM365BackupProtection(int itemId, double collapseFraction);

		AzureBackups.M365BackupProtectionOverview GetM365BackupProtectionOverview(int itemId);

		AzureBackups.M365BackupProtectionOverview GetM365BackupProtectionOverviewWithUnits(int itemId);

		/// <summary>
		/// The backup policy members are keyed by (itemId, workloadName, policyId) strings.
		/// CreateM365BackupPolicy is the exception: it takes a displayName and resourceIds in place
		/// of a policyId.
		/// </summary>
		AzureBackups.M365BackupPolicyChangeResult CreateM365BackupPolicy(int itemId, string workloadName, string displayName, string[] resourceIds);

		AzureBackups.M365BackupPolicyChangeResult UpdateM365BackupPolicyUnits(int itemId, string workloadName, string policyId, string[] addResourceIds, string[] removeUnitIds);

		/// <summary>
		/// GetM365BackupBulkJobStatus takes the same workloadName and policyId plus a jobId string.
		/// Its return type, M365BackupPolicyChangeResult, is also what this method returns.
		/// </summary>
		AzureBackups.M365BackupPolicyChangeResult BulkProtectM365BackupUnits(int itemId, string workloadName, string policyId, string displayName, string[] resourceIds);

		AzureBackups.M365BackupPolicyChangeResult GetM365BackupBulkJobStatus(int itemId, string workloadName, string policyId, string jobId);

		AzureBackups.M365BackupRuleResult CreateM365BackupInclusionRule(int itemId, string workloadName, string policyId, string expression);

		AzureBackups.M365BackupPolicyChangeResult DeactivateM365BackupPolicy(int itemId, string workloadName, string policyId);

		AzureBackups.M365BackupRuleResult UpdateM365BackupInclusionRule(int itemId, string workloadName, string policyId, string ruleId, string expression);

		/// <summary>
		/// The delete members take two bools, unprotectEnrolledItems and confirmDeletion, with no
		/// defaults, so every caller states both.
		/// </summary>
		AzureBackups.M365BackupRuleResult DeleteM365BackupInclusionRule(int itemId, string workloadName, string policyId, string ruleId, bool unprotectEnrolledItems, bool confirmDeletion);

		AzureBackups.M365BackupPolicyChangeResult RenameM365BackupPolicy(int itemId, string workloadName, string policyId, string displayName);

		AzureBackups.M365BackupPolicyChangeResult DeleteM365BackupPolicy(int itemId, string workloadName, string policyId, bool confirmDeletion);

		AzureBackups.M365BackupPolicyChangeResult ActivateM365BackupPolicy(int itemId, string workloadName, string policyId);

		AzureBackups.M365BackupPreflightResult CheckM365BackupPreflight(int itemId);

		AzureBackups.M365BackupTakeoverProgress GetM365BackupTakeoverProgress(int itemId);

		AzureBackups.M365BackupTakeoverResult ResumeM365BackupTakeover(int itemId);

		AzureBackups.M365BackupBillingPolicyResult GetM365BackupBillingPolicies(int itemId);

		AzureBackups.M365BackupSiteListResult GetM365BackupSites(int itemId);

		OrganizationSecurityGroup[] GetM365BackupDirectoryGroups(int itemId);

		AzureBackups.M365BackupBillingPolicyResult ProvisionM365BackupBillingPolicy(int itemId, string subscriptionId, string resourceGroup, string region);

		AzureBackups.M365BackupOnboardingResult EnableM365BackupBillingService(int itemId);

		AzureBackups.M365BackupOnboardingResult ReactivateM365BackupPolicies(int itemId);

		AzureBackups.M365BackupRestoreSession StartM365BackupGranularRestore(int itemId, string workloadName, string restorePointId, string searchResponseId, string destinationType, bool activate);

		AzureBackups.M365BackupProtectionUnitList GetM365BackupProtectionUnits(int itemId, string workloadName, string policyId);

		/// <summary>
		/// Search takes an array of protection unit ids and a preference string, while Browse takes
		/// one id and a query expression. Both take a start and end DateTime.
		/// </summary>
		AzureBackups.M365BackupRestorePointSearch SearchM365BackupRestorePoints(int itemId, string[] protectionUnitIds, DateTime startDateTime, DateTime endDateTime, string preference);

		AzureBackups.M365BackupRestorePointSearch BrowseM365BackupRestorePoints(int itemId, string protectionUnitId, DateTime startDateTime, DateTime endDateTime, string queryExpression);

		AzureBackups.M365BackupRestoreSession StartM365BackupRestore(int itemId, string workloadName, string[] restorePointIds, string destinationType, bool activate);

		AzureBackups.M365BackupRestoreSession GetM365BackupRestoreSession(int itemId, string workloadName, string restoreSessionId);

		AzureBackups.M365BackupRestoreSessionList GetM365BackupRestoreSessions(int itemId);

		AzureAD.SecurityDefaultsPolicy GetSecurityDefaultsPolicy(int itemId, bool suppressErrorLog = false);

		void UpdateSecurityDefaultsPolicy(int itemId, AzureAD.SecurityDefaultsPolicy policy);

		List<AzureAD.AadConditionalAccessPolicy> GetAllConditionalAccessPolicies(int itemId, bool suppressErrorLog = false);

		void AddConditionalAccessPolicy(int itemId, AzureAD.AadConditionalAccessPolicy policy);

		void DeleteConditionalAccessPolicy(int itemId, string policyId);

		void ExcludeUserFromConditionalAccessPolicy(int itemId, string policyId, string userObjectId);

		bool IsServicePrincipalConsented(int itemId, string appId);

		void ProvisionWcdBulkEnrollmentConsent(int itemId);

		string CreateO365SecurityGroupIfNotExists(int itemId, string displayName, string description, string mailNickName);

		/// <summary>
		/// SetO365GroupUsers and SetO365GroupUsersAsync have the same parameters. The second
		/// returns a Task that the caller must await. maxAttempts and delayBetweenAttemptsInMs have
		/// no defaults.
		/// </summary>
		void SetO365GroupUsers(int itemId, string groupName, IList<ExchangeAccount> members, int maxAttempts, int delayBetweenAttemptsInMs);

		Task SetO365GroupUsersAsync(int itemId, string groupName, IList<ExchangeAccount> members, int maxAttempts, int delayBetweenAttemptsInMs);

		void AddUserToO365GroupMember(int itemId, string groupName, ExchangeAccount member, int maxAttempts, int delayBetweenAttemptsInMs);

		void AddUserToMicrosoft365Group(int itemId, string groupId, string userPrincipalName);

		void RemoveMemberFromO365Group(int itemId, string groupName, ExchangeAccount member);

		IList<ExchangeAccount> GetO365GroupMembers(int itemId, string groupName);

		ExchangeAccount[] GetGuestUsersMembers(Organization org, OrganizationSecurityGroup securityGroup);

		/// <summary>
		/// GetGuestUsersMembers has two overloads. This one adds an array of GuestUser. A caller
		/// that already holds the guests can pass them instead of using the two-argument form.
		/// </summary>
		ExchangeAccount[] GetGuestUsersMembers(Organization org, OrganizationSecurityGroup securityGroup, AzureAD.GuestUser[] guestUsers);

		AzureAD.DiagnosticSettingsModel[] GetDiagnosticSettings(int itemId, string workspaceId);

		AzureAD.DiagnosticSettingsModel GetDiagnosticSettingByName(int itemId, string workspaceId, string diagnosticSettingName, bool suppressErrorLog = false);

		/// <summary>
		/// Create and update both take the same data model type from
		/// TalleRex.EnterpriseServer.Base.Azure and return an int.
		/// </summary>
		int CreateDiagnosticSetting(TalleRex.EnterpriseServer.Base.Azure.CreateOrUpdateOfDiagnosticSettingsDataModel data);

		int UpdateDiagnosticSetting(TalleRex.EnterpriseServer.Base.Azure.CreateOrUpdateOfDiagnosticSettingsDataModel data);

		bool SecurityDefaultsEnabled(int itemId, bool suppressErrorLog = false);

		void UpdateSecurityDefaultsEnabled(int itemId, bool isEnabled);

		string GetO365UserAzureObjectId(int itemId, string userPrincipalName);

		List<AzureAD.SentinelWatchlist> GetSentinelWatchLists(int itemId, AzureAD.GetSentinelWatchlistsRequest request);

		AzureAD.SentinelWatchlist CreateOrUpdateSentinelWatchList(int itemId, AzureAD.CreateOrUpdateSentinelWatchlistRequest request);

		void DeleteSentinelWatchList(int itemId, AzureAD.DeleteSentinelWatchlistRequest request);

		List<AzureAD.SentinelWatchlistItem> GetSentinelWatchListItems(int itemId, AzureAD.GetSentinelWatchlistItemsRequest request);

		void DeleteSentinelWatchListItem(int itemId, AzureAD.DeleteSentinelWatchlistItemRequest request);

		List<AzureAD.AzureSubscriptionModel> GetAzureSubscriptions(int itemId);

		/// <summary>
		/// GetAzureWorkspacesSimplify has two overloads. The itemId-only form returns an array. The
		/// form with subscriptionId returns a List.
		/// </summary>
		AzureRM.AzureOMSWorkspace[] GetAzureWorkspacesSimplify(int itemId);

		List<AzureRM.AzureOMSWorkspace> GetAzureWorkspacesSimplify(int itemId, string subscriptionId);

		EsPasswordResetPolicyModel GetPasswordResetPoliciesModelExtended(int itemId);

		bool UpdatePasswordResetPolicy(int itemId, EsPasswordResetPolicyUpdateModel updateModel);

		AzureAD.MdmApplicationModel GetMdmApplication(int itemId, string appId, bool suppressErrorLog = false);

		AzureBackups.AzureBackupsProtectedItemsSettings GetBackupProtectedItemsSettings(int itemId, string azureId);

		void UpdateBackupProtectedItemsSettings(AzureBackups.AzureBackupsProtectedItemsSettings settings);

		List<AzureAD.SecureScoreModel> GetSecureScores(int itemId, int? top, bool suppressErrorLog = false);

		MicrosoftThreatProtectionApi.MicrosoftDefenderIncidentsCountModel GetMicrosoftDefenderUnresolvedIncidentsCount(int itemId);

		List<WindowsDefenderATP.WindowsDefenderRecommendation> GetWindowsDefenderRecommendations(int itemId, WindowsDefenderATP.WindowsDefenderRecommendationStatusEnum? status, bool suppressErrorLog = false);

		/// <summary>
		/// This member takes no item id. It works only on the recommendation list and thresholds
		/// object passed to it, and the list has the type GetWindowsDefenderRecommendations
		/// returns.
		/// </summary>
		List<EMSSecurityRecommendation> BuildEMSSecurityRecommendations(
			List<WindowsDefenderATP.WindowsDefenderRecommendation> windowsDefenderRecommendations,
			EMSSecurityRecommendationsSeverityThresholds securityRecommendationsSeverityThresholds);

		EsMicrosoftDefenderIncidents GetMicrosoftDefenderIncidents(int itemId, int? startWithinLastXDays);

		EsMicrosoftDefenderIncidents GetMicrosoftDefenderUnresolvedIncidents(int itemId, bool suppressErrorLog = false);

		EsMicrosoftDefenderIncidents GetMicrosoftDefenderResolvedIncidents(int itemId);

		/// <summary>
		/// incidentId is a long here and in UpdateMicrosoftDefenderIncidentStatus and
		/// GetMicrosoftDefenderIncident. The triage getter GetDefenderIncident takes its incidentId
		/// as a string.
		/// </summary>
		void AddMicrosoftDefenderIncidentComment(int itemId, long incidentId, string comment);

		void UpdateMicrosoftDefenderIncidentStatus(int itemId, long incidentId, MicrosoftThreatProtectionApi.MicrosoftDefenderIncidentStatusEnum status);

		AzureAD.OrganizationBranding GetOrganizationBrandingDefault(int itemId, bool suppressErrorLog = false);

		AzureAD.TenantSkuInfoModel GetTenantSkuInfo(int itemId, bool suppressErrorLog = false);

		AzureADLicenseEnum? GetAzureADLicense(int itemId, bool suppressErrorLog = false);

		bool CheckAzurePremiumP2License(int itemId);

		OrganizationUser GetInfoForTestPurpose(int itemId, int accountId);

		/// <summary>
		/// GetDelegatedAdminRelationships takes three bools with no defaults.
		/// GetDelegatedAdminRelationshipsForOrg has two overloads, one with the same three bools
		/// plus itemId and one with itemId only.
		/// </summary>
		PartnerCenter.Gdap.DelegatedAdminRelationship[] GetDelegatedAdminRelationships(bool onlyCreatedInControlPanel, bool onlyPolicyNonCompliant, bool onlyActive);

		/// <summary>
		/// The second parameter is an IDictionary&lt;string, int&gt;. Dictionary implements
		/// IDictionary, so the Dictionary&lt;string, int&gt; returned by GetTenantIdsWithOrgItemIds
		/// or GetTenantsWithAdminRelationships can be passed here directly.
		/// </summary>
		Organization GetOrgByTenantId(string tenantId, IDictionary<string, int> orgItemIdsDictionary);

		/// <summary>
		/// This member takes a List of relationships, a ResultObject and a packageId, and returns a
		/// Dictionary&lt;string, int&gt;.
		/// </summary>
		Dictionary<string, int> GetTenantsWithAdminRelationships(List<PartnerCenter.Gdap.DelegatedAdminRelationship> adminRelationships, ResultObject result, int packageId);

		Dictionary<string, int> GetTenantIdsWithOrgItemIds();

		PartnerCenter.Gdap.DelegatedAdminRelationship[] GetDelegatedAdminRelationshipsForOrg(int itemId, bool onlyCreatedInControlPanel, bool onlyPolicyNonCompliant, bool onlyActive);

		PartnerCenter.Gdap.DelegatedAdminRelationship[] GetDelegatedAdminRelationshipsForOrg(int itemId);

		PartnerCenter.Gdap.DelegatedAdminRelationship GetFirstDelegatedAdminRelationship(string tenantId, PartnerCenter.Gdap.DelegatedAdminRelationshipStatus delegatedAdminRelationshipStatus);

		PartnerCenter.Gdap.DelegatedAdminRelationship CreateDelegatedAdminRelationship(int itemId, string policyName);

		void CreateAdminRelationshipAccessAssignments(int itemId, PartnerCenter.Gdap.DelegatedAdminRelationship relationship);

		void CreateAdminRelationshipAccessAssignmentsForDefault(int itemId, string tenantId, PartnerCenter.Gdap.DelegatedAdminRelationship relationship);

		/// <summary>
		/// These two take only a relationshipId string, with no item id. DeleteAccessAssignments
		/// takes both itemId and the relationship id.
		/// </summary>
		void CreateAdminRelationshipTerminateRequest(string relationshipId);

		void CreateAdminRelationshipApprovalRequest(string relationshipId);

		void DeleteDelegatedAdminRelationship(int itemId, PartnerCenter.Gdap.DelegatedAdminRelationship delegatedAdminRelationship);

		void DeleteAccessAssignments(int itemId, string adminRelationshipId);

		AzureAD.DirectoryRole[] GetDirectoryRoles();

		PartnerCenter.Gdap.AccessAssignment[] GetAccessAssignments(string adminRelationshipId);

		void SendAdminRelationshipInvitation(int itemId, string adminRelationshipId);

		/// <summary>
		/// SendAdminRelationshipInvitation has two overloads. This one adds a Uri for the base
		/// portal URL and an int passwordId. A call with two arguments binds to the shorter form.
		/// </summary>
		void SendAdminRelationshipInvitation(int itemId, string adminRelationshipId, Uri basePortalUrl, int passwordId);

		bool CheckPolicyMatchRelationshipExistsWithSaving(int itemId);

		/// <summary>
		/// useSavedValue has no default. CheckPolicyMatchRelationshipExistsWithSaving takes only
		/// itemId.
		/// </summary>
		bool PolicyMatchRelationshipExists(int itemId, bool useSavedValue);

		bool RelationshipWithPolicyMatchRolesExists(int itemId);

		bool CheckPolicyMatchForAdminRelationship(PartnerCenter.Gdap.DelegatedAdminRelationship relationship);

		bool CheckPolicyMatchForAdminRelationshipAccessAssignments(PartnerCenter.Gdap.DelegatedAdminRelationship relationship);

		string[] GetGdapPolicyNames();

		/// <summary>
		/// This member takes six positional arguments, of types int, int, bool, bool, string and
		/// bool. The compiler cannot catch swapped bools, so named arguments make calls easier to
		/// check.
		/// </summary>
		ResultObject CheckDelegatedAdminRelationships(int userId, int daysBeforeExpiration, bool testMode, bool createCwTicket, string notifyEmail, bool skipAfterHours);

		AzureRM.AzureResource[] GetTenantAzureResources(int itemId);

		/// <summary>
		/// This page takes pageSize and pageIndex as ints. The OAuth2 grants, app sign-in and
		/// sign-in log pages further down take pageSize and a string pageToken instead, so each
		/// member carries its own paging style.
		/// </summary>
		AzureRM.AzureResourcesPage GetTenantAzureResourcesPage(int itemId, int pageSize, int pageIndex);

		AzureRM.AzureResource[] GetTenantAzureStorageAccountResources(int itemId);

		AzureStorageAccounts.AzureStorageAccountsItem[] GetTenantStorageAccounts(int itemId);

		AzureStorageAccounts.AzureStorageContainerItem[] GetTenantStorageContainers(int itemId, string resourceGroupName, string accountName);

		AzureStorageAccounts.AzureStorageDataProtection GetTenantStorageDataProtection(int itemId, string resourceGroupName, string accountName);

		Sql.AzureSqlServerItem[] GetTenantSqlServers(int itemId);

		Sql.AzureSqlFirewallRuleItem[] GetTenantSqlServerFirewallRules(int itemId, string resourceGroupName, string serverName);

		AzureCost.AzureAdvisorRecommendationItem[] GetTenantAdvisorRecommendations(int itemId, string category);

		/// <summary>
		/// Among the trailing arguments, groupDimension and groupTagKey are strings, and daily and
		/// amortized are bools. Swapping two values of the same type will not be caught by the
		/// compiler.
		/// </summary>
		AzureCost.AzureCostQueryResult GetTenantAzureCosts(int itemId, DateTime from, DateTime to, string groupDimension, string groupTagKey, bool daily, bool amortized);

		/// <summary>
		/// metricNames, aggregation, interval, filter and orderBy are all strings, and top is an
		/// int with no default.
		/// </summary>
		AzureCost.AzureMetricQueryResult GetTenantAzureResourceMetrics(int itemId, string resourceId, string metricNames, string aggregation, DateTime from, DateTime to, string interval, string filter, int top, string orderBy);

		AzureCost.AzureStorageTierUsage GetTenantStorageTierUsage(int itemId, string resourceGroupName, string accountName);

		AzureCost.AzureReservationRecommendationItem[] GetTenantReservationRecommendations(int itemId, string lookBackPeriod);

		AzureCost.AzureReservationItem[] GetPartnerReservations(int itemId);

		/// <summary>
		/// reservationOrderId and reservationId are adjacent strings, followed by daily and a
		/// from/to DateTime range.
		/// </summary>
		AzureCost.AzureReservationUtilizationItem[] GetPartnerReservationUtilization(int itemId, string reservationOrderId, string reservationId, bool daily, DateTime from, DateTime to);

		DefenderForCloud.AzureDefenderPlanItem[] GetTenantDefenderPlans(int itemId);

		DefenderForCloud.AzureDefenderSecureScore GetTenantDefenderSecureScore(int itemId);

		DefenderForCloud.AzureDefenderSecurityContactItem[] GetTenantDefenderSecurityContacts(int itemId);

		Databases.AzureMySqlServerItem[] GetTenantMySqlFlexibleServers(int itemId);

		Databases.AzureDbFirewallRuleItem[] GetTenantMySqlFlexibleServerFirewallRules(int itemId, string resourceGroupName, string serverName);

		Databases.AzurePostgreSqlServerItem[] GetTenantPostgreSqlFlexibleServers(int itemId);

		Databases.AzureDbFirewallRuleItem[] GetTenantPostgreSqlFlexibleServerFirewallRules(int itemId, string resourceGroupName, string serverName);

		Databases.AzureCosmosDbAccountItem[] GetTenantCosmosDbAccounts(int itemId);

		Sql.AzureSqlDatabaseSecurityItem[] GetTenantSqlDatabaseSecurity(int itemId, string resourceGroupName, string serverName);

		Sql.AzureSqlDatabaseBackupPolicy[] GetTenantSqlDatabaseBackupPolicies(int itemId, string resourceGroupName, string serverName);

		Sql.AzureSqlServerAuditingSettings GetTenantSqlServerAuditingSettings(int itemId, string resourceGroupName, string serverName);

		/// <summary>
		/// The range is given as fromUtc and toUtc, and both are required here.
		/// StartTenantAuditLogQuery takes toUtc as DateTime?, so the end of its range can be null.
		/// </summary>
		ActivityLogServices.AzureActivityLogEvent[] GetTenantActivityLog(int itemId, DateTime fromUtc, DateTime toUtc);

		/// <summary>
		/// days is an int with no default. GetUserSignInLogs also takes an int days, and the
		/// signatures set no range for either.
		/// </summary>
		AzureAD.LegacyAuthSignInSummaryItem[] GetTenantLegacyAuthSignInSummary(int itemId, int days);

		RecoveryServices.AzureRecoveryServicesVaultItem[] GetTenantRecoveryServicesVaults(int itemId);

		RecoveryServices.AzureRecoveryServicesVaultConfig GetTenantRecoveryServicesVaultBackupConfig(int itemId, string resourceGroupName, string vaultName);

		RecoveryServices.AzureBackupJobItem[] GetTenantRecoveryServicesBackupJobs(int itemId, string resourceGroupName, string vaultName);

		DataProtection.AzureBackupVaultItem[] GetTenantBackupVaults(int itemId);

		DataProtection.AzureBackupVaultConfig GetTenantBackupVaultConfig(int itemId, string resourceGroupName, string vaultName);

		ResourceManagement.AzureResourceLockItem[] GetTenantResourceLocks(int itemId);

		NetworkService.AzureNetworkSecurityGroupItem[] GetTenantNetworkSecurityGroups(int itemId);

		NetworkService.AzurePublicIpAddressItem[] GetTenantPublicIpAddresses(int itemId);

		NetworkService.AzureNetworkInterfaceItem[] GetTenantNetworkInterfaces(int itemId);

		NetworkService.AzureApplicationGatewayItem[] GetTenantApplicationGateways(int itemId);

		NetworkService.AzureVpnGatewayItem[] GetTenantVpnGateways(int itemId);

		NetworkService.AzureBastionHostItem[] GetTenantBastionHosts(int itemId);

		NetworkService.AzureDnsZoneItem[] GetTenantDnsZones(int itemId);

		NetworkService.AzureDnsRecordSetItem[] GetTenantDnsZoneRecordSets(int itemId, string resourceGroupName, string zoneName);

		Computer.AzureVirtualMachineItem[] GetTenantVirtualMachines(int itemId);

		Computer.AzureVmExtensionItem[] GetTenantVirtualMachineExtensions(int itemId, string resourceGroupName, string vmName);

		Computer.AzureManagedDiskItem[] GetTenantManagedDisks(int itemId);

		DataCollectionRules.AzureDataCollectionEndpointItem[] GetTenantDataCollectionEndpoints(int itemId);

		LogAnalytics.AzureLogAnalyticsTableItem[] GetTenantLogAnalyticsWorkspaceTables(int itemId, string resourceGroupName, string workspaceName);

		DataCollectionRules.DataCollectionRuleAssociationModel[] GetTenantDataCollectionRuleAssociations(int itemId, string resourceGroupName);

		/// <summary>
		/// The usage report getters from here on take a string period. Most of them return a plain
		/// string rather than a typed model. GetTenantCopilotUsageUserDetail returns typed items.
		/// </summary>
		Copilot.CopilotUsageUserDetailItem[] GetTenantCopilotUsageUserDetail(int itemId, string period);

		string GetTenantOffice365ActiveUserDetail(int itemId, string period);

		string GetTenantEmailActivityUserDetail(int itemId, string period);

		string GetTenantTeamsUserActivityUserDetail(int itemId, string period);

		string GetTenantOneDriveActivityUserDetail(int itemId, string period);

		string GetTenantSharePointActivityUserDetail(int itemId, string period);

		string GetTenantOffice365ServicesUserCounts(int itemId, string period);

		string GetTenantMailboxUsageDetail(int itemId, string period);

		bool GetTenantReportNamesConcealed(int itemId);

		string GetTenantCopilotUserCountSummary(int itemId, string period);

		string GetTenantCopilotUserCountTrend(int itemId, string period);

		AzureAD.OAuth2PermissionGrantReportItem[] GetTenantOAuth2PermissionGrants(int itemId);

		AzureAD.OAuth2PermissionGrantsPage GetTenantOAuth2PermissionGrantsPage(int itemId, int pageSize, string pageToken);

		/// <summary>
		/// StartTenantCopilotInteractionAuditQuery, StartTenantMailAuditQuery and
		/// StartTenantAuditLogQuery each return an AuditLogQuery. The status, records and
		/// records-page members take a string queryId and not that object.
		/// </summary>
		TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogQuery StartTenantCopilotInteractionAuditQuery(int itemId, int daysBack);

		TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogQuery StartTenantMailAuditQuery(int itemId, string mailbox, string[] operations, DateTime fromUtc, DateTime toUtc);

		/// <summary>
		/// fromUtc is required and toUtc is nullable. operations, userPrincipalNames, recordTypes
		/// and objectIds are string arrays, and freeText is a string.
		/// </summary>
		TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogQuery StartTenantAuditLogQuery(int itemId, DateTime fromUtc, DateTime? toUtc, string[] operations, string[] userPrincipalNames, string[] recordTypes, string[] objectIds, string freeText);

		TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogQuery GetTenantAuditLogQueryStatus(int itemId, string queryId);

		TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecord[] GetTenantAuditLogQueryRecords(int itemId, string queryId);

		/// <summary>
		/// The records page takes pageSize and a string pageToken. GetTenantAuditLogQueryRecords
		/// above returns one array with no paging arguments.
		/// </summary>
		TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecordsPage GetTenantAuditLogQueryRecordsPage(int itemId, string queryId, int pageSize, string pageToken);

		AiServices.AzureCognitiveServicesAccountItem[] GetTenantCognitiveServicesAccounts(int itemId);

		AiServices.AzureCognitiveServicesDeploymentItem[] GetTenantCognitiveServicesDeployments(int itemId, string resourceGroupName, string accountName);

		AiServices.AzureMachineLearningWorkspaceItem[] GetTenantMachineLearningWorkspaces(int itemId);

		string GetTenantSharePointSiteUsageDetail(int itemId, string period);

		global::TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline.SharePointTenantSettingsModel GetTenantSharePointTenantSettings(int itemId);

		KeyVault.AzureKeyVaultItem[] GetTenantKeyVaults(int itemId);

		KeyVault.AzureKeyVaultObjectItem[] GetTenantKeyVaultSecretsMetadata(int itemId, string resourceGroupName, string vaultName);

		KeyVault.AzureKeyVaultObjectItem[] GetTenantKeyVaultKeysMetadata(int itemId, string resourceGroupName, string vaultName);

		WebApps.AzureAppServiceCertificateItem[] GetTenantAppServiceCertificates(int itemId);

		WebApps.AzureAppServiceItem[] GetTenantAppServices(int itemId);

		WebApps.AzureAppServiceBackupItem[] GetTenantAppServiceBackups(int itemId, string resourceGroupName, string siteName);

		AzureAD.ApplicationExpiration[] GetTenantApplicationExpirations(int itemId);

		AzureAD.ConsentedAppReportItem[] GetTenantConsentedApps(int itemId);

		AzureAD.AppRegistrationHygieneItem[] GetTenantAppRegistrationHygiene(int itemId);

		AzureAD.AppConsentAuditItem[] GetTenantConsentedAppsAudit(int itemId);

		AzureAD.AppSignInActivityItem[] GetTenantServicePrincipalSignInActivities(int itemId);

		AzureAD.AppSignInActivitiesPage GetTenantServicePrincipalSignInActivitiesPage(int itemId, int pageSize, string pageToken);

		AzureAD.SignInLogModel[] GetUserSignInLogs(int itemId, string userPrincipalName, int days);

		/// <summary>
		/// fromUtc and toUtc are both nullable. userPrincipalName, ipAddress, appDisplayName and
		/// result are adjacent strings, so the compiler will not catch them in the wrong order.
		/// </summary>
		AzureAD.SignInLogsPage GetTenantSignInLogsPage(int itemId, DateTime? fromUtc, DateTime? toUtc, string userPrincipalName, string ipAddress, string appDisplayName, string result, string[] eventTypes, int pageSize, string pageToken);

		void PartnerInvoicesItemsReconSync(int daysBefore);

		/// <summary>
		/// This member takes an array of PartnerInvoiceItemsEntity and an int marginPercent, with
		/// no item id.
		/// </summary>
		AzureEcInvoiceItem[] GetAzureEcInvoiceItemsFromPartnerInvoiceItems(PartnerInvoiceItemsEntity[] newInvoiceItems, int marginPercent);

		bool UpdateDirectoriesProperties(int itemId, AzureAD.DirectoriesPropertiesUpdateModel updateModel, bool suppressErrorLog = false);

		AzureAD.SystemPreferredMfaPolicy GetSystemPreferredMfaPolicy(int itemId, bool suppressErrorLog = false);

		void UpdateSystemPreferredMfaPolicy(int itemId, AzureAD.SystemPreferredMfaPolicy policy);

		AzureAD.EntraRolesPim.EntraRoleAssignment[] GetRoleAssignmentInstances(int itemId, string userPrincipalId);

		AzureAD.EntraRolesPim.EntraRoleAssignment[] GetRoleAssignmentInstancesSimple(int itemId, string userPrincipalId);

		AzureAD.EntraRolesPim.EntraRoleAssignment[] GetRoleEligibilityInstances(int itemId, string userPrincipalId);

		AzureAD.EntraRolesPim.EntraRoleAssignment[] GetRoleEligibilityInstancesSimple(int itemId, string userPrincipalId);

		void RemoveRoleEligibility(int itemId, string userPrincipalId, string roleDefinitionId);

		/// <summary>
		/// The PIM create, update and activate members take a DateTimeOffset start and a
		/// DateTimeOffset? end. A caller can pass null for the end but must always supply a start.
		/// </summary>
		void CreateRoleEligibility(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

		void RemoveRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId);

		void RemoveGroupAssignment(int itemId, string userPrincipalId, string groupId);

		void ActivateEligibleRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

		AzureAD.DirectoryRole[] GetDirectoryRoleTemplates(int itemId);

		AzureAD.EntraRolesPim.EntraRoleAssignment[] GetExpiredRoleAssignments(int itemId, string userPrincipalId);

		void CreateRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

		void UpdateRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

		/// <summary>
		/// UpdateRoleAssignment has two overloads: one takes an explicit start/end window, the
		/// other an int durationInMinutes. UpdateGroupAssignment below has the same pair.
		/// </summary>
		void UpdateRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, int durationInMinutes);

		void UpdateRoleEligibility(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

		/// <summary>
		/// ExtendRoleAssignment takes only a nullable end, with no start.
		/// </summary>
		void ExtendRoleAssignment(int itemId, string userPrincipalId, string roleDefinitionId, string justification, DateTimeOffset? endDateTime);

		PimEligibleEntraGroup[] GetPimEligibleGroupsForOrg(int itemId);

		OrganizationSecurityGroup[] GetAllO365SecurityGroups(int itemId);

		/// <summary>
		/// This member takes an array of PimEligibleEntraGroup, the same type
		/// GetPimEligibleGroupsForOrg returns.
		/// </summary>
		void UpdatePimEligibleGroupsForOrg(int itemId, PimEligibleEntraGroup[] groups);

		void CreateGroupAssignment(int itemId, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

		void UpdateGroupAssignment(int itemId, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

		void UpdateGroupAssignment(int itemId, string userPrincipalId, string groupId, string justification, int durationInMinutes);

		void CreateGroupEligibility(int itemId, string userPrincipalId, string groupId, string justification, DateTimeOffset startDateTime, DateTimeOffset? endDateTime);

		AzureAD.EntraRolesPim.GroupAssignment[] GetGroupAssignmentInstances(int itemId, string groupId);

		AzureAD.EntraRolesPim.GroupAssignment GetGroupAssignmentInstance(int itemId, string groupId, string userPrincipalId);

		void RemoveGroupEligibility(int itemId, string userPrincipalId, string groupId);

		PimAuthorizationRequiredItem[] GetAuthorizationRequiredPimItems(int itemId, PimAccessItemType pimAccessItemType);

		/// <summary>
		/// This member takes the same item array type that GetAuthorizationRequiredPimItems
		/// returns. The getter also takes a PimAccessItemType filter.
		/// </summary>
		void UpdateAuthorizationRequiredPimItems(int itemId, PimAuthorizationRequiredItem[] items);

		AzureAD.EntraRolesPim.GroupAssignment[] GetUserGroupEligibilityInstances(int itemId, string azureObjectId);

		/// <summary>
		/// The data collection rule members order their arguments differently. Update and Remove
		/// take the rule or its name, then azureWorkspaceId, orgItemId and subscriptionId.
		/// GetDataCollectionRules takes orgItemId first. GetDataCollectionRule takes an int
		/// workspaceId rather than a string.
		/// </summary>
		Task UpdateDataCollectionRule(DataCollectionRules.DataCollectionRuleModel dataCollectionRule, string azureWorkspaceId, int orgItemId, string subscriptionId);

		Task<DataCollectionRules.DataCollectionRuleModel[]> GetDataCollectionRules(int orgItemId,string azureWorkspaceId, string subscriptionId);

		Task RemoveDataCollectionRule(string ruleName, string azureWorkspaceId, int orgItemId, string subscriptionId);

		DataCollectionRules.DataCollectionRuleModel GetDataCollectionRule(int orgItemId, int workspaceId);

		/// <summary>
		/// The association members are keyed by a device Guid, and
		/// RemoveDataCollectionRuleAssociation adds an objectId string. Neither takes an org item
		/// id.
		/// </summary>
		Task<DataCollectionRules.AssociateDataCollectionRuleResponse> AssociateDataCollectionRule(Guid deviceGuid);

		Task RemoveDataCollectionRuleAssociation(Guid deviceGuid, string objectId);

		/// <summary>
		/// The result is an IEnumerable, so callers that need to enumerate it more than once may
		/// want to copy it first. status is nullable.
		/// </summary>
		IEnumerable<AzureAD.SecurityAlert> GetSecurityAlerts(int itemId, int? startWithinLastXDays, string vendorProvider,
			AzureAD.SecurityAlertStatus? status);

		AzureAD.SecurityAlert GetSecurityAlertById(int itemId, string alertId);

		void UpdateSecurityAlertStatus(int itemId, AzureAD.SecurityAlertUpdateStatusModel securityAlertUpdateStatusModel);

		TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport.CustomerSnapshotReportScoresModel GetCustomerSnapshotReportData(int itemId);

		TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport.CustomerSnapshotReportScoresModel GetSecurityScoresForWidget(int itemId);

		MicrosoftThreatProtectionApi.MicrosoftDefenderIncident GetMicrosoftDefenderIncident(int itemId, long incidentId);

		string ExecuteDefenderHuntingQuery(int itemId, string query);

		/// <summary>
		/// The triage list members take a cursor string and a nullable int top. Their returned page
		/// types are spelled in full with global::, even though the DefenderTriage alias names the
		/// same namespace.
		/// </summary>
		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncidentPage ListMicrosoftDefenderIncidents(int itemId, string status, string severity, string assignedTo, string classification, DateTime? createdAfter, DateTime? createdBefore, DateTime? updatedAfter, string cursor, int? top);

		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIncident GetDefenderIncident(int itemId, string incidentId);

		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlertPage ListMicrosoftDefenderAlerts(int itemId, string incidentId, string status, string severity, string serviceSource, string classification, DateTime? createdAfter, DateTime? createdBefore, string cursor, int? top);

		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderAlert GetMicrosoftDefenderAlert(int itemId, string alertId);

		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderHuntingSchema GetDefenderHuntingSchema(int itemId, string table);

		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderInvestigationPage ListDefenderInvestigations(int itemId, string state, string machineId, string triggeringAlertId, DateTime? startedAfter, DateTime? startedBefore, string cursor, int? top);

		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderInvestigation GetDefenderInvestigation(int itemId, string investigationId);

		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderRemediationActivityPage ListDefenderRemediationActivities(int itemId, string status, DateTime? createdAfter, DateTime? createdBefore, string cursor, int? top);

		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIndicatorPage ListDefenderIndicators(int itemId, string indicatorType, string indicatorValue, string action, string severity, string title, DateTime? createdAfter, DateTime? createdBefore, string cursor, int? top);

		/// <summary>
		/// lookBackHours is nullable here and in GetDefenderIpStatistics.
		/// </summary>
		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderFileInfo GetDefenderFileInfo(int itemId, string hash, int? lookBackHours);

		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderIpStatistics GetDefenderIpStatistics(int itemId, string ipAddress, int? lookBackHours);

		/// <summary>
		/// The lookup takes a single DateTime, timestampUtc. FindDefenderMachines below takes a
		/// machine string and returns a List.
		/// </summary>
		global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderMachinesByIp FindDefenderMachinesByIp(int itemId, string ipAddress, DateTime timestampUtc);

		List<global::TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage.DefenderMachine> FindDefenderMachines(int itemId, string machine);

		/// <summary>
		/// The write flag has no default. GetMissingEmailSubmissionPermissions takes only itemId.
		/// </summary>
		string[] GetMissingEmailRemediationPermissions(int itemId, bool write);

		EmailRemediation.AnalyzedEmailsResult GetAnalyzedEmails(int itemId, string networkMessageId, DateTime startUtc, DateTime endUtc);

		EmailRemediation.EmailRemediationOutcome RemediateAnalyzedEmails(int itemId, EmailRemediation.EmailRemediationRequest request);

		string[] GetMissingEmailSubmissionPermissions(int itemId);

		EmailSubmission.EmailThreatSubmissionOutcome SubmitEmailThreat(int itemId, EmailSubmission.EmailThreatSubmissionRequest request);

		/// <summary>
		/// This member takes packageId before orgItemId. Both are ints, so the compiler will not
		/// catch them passed the other way round.
		/// </summary>
		IncidentsCountModel GetMicrosoftDefenderIncidentsCount(int packageId, int orgItemId);

		/// <summary>
		/// syncMasterData and syncLinks are bools with no defaults, and the member takes no item
		/// id.
		/// </summary>
		void SyncAzureDefender(bool syncMasterData, bool syncLinks);

		bool HasMicrosoftOnlineService(int orgItemId);

		AzureAD.ManagedDeviceInfo[] GetManagedDevices(int orgItemId);

		/// <summary>
		/// The device members from here are asynchronous and keyed by orgItemId and string device
		/// ids. DeleteUnmanagedDevice takes both a deviceId and an objectId.
		/// </summary>
		Task DeleteUnmanagedDevice(int orgItemId, string deviceId, string objectId);

		Task DeleteIntuneManagedDevice(int orgItemId, string azureAdDeviceId);

		Task<bool> OffboardMdeDevice(int orgItemId, string aadDeviceId);

		Task<bool> IsAzureAdDeviceExists(int orgItemId, string azureAdDeviceId);

		Task<string> FindManagedDeviceIdByAzureAdDeviceId(int orgItemId, string azureAdDeviceId);

		Task<AzureAD.ManagedDevicePrimaryUser> GetManagedDevicePrimaryUser(int orgItemId, string managedDeviceId);

		Task<AzureAD.DeviceUpdateRingState[]> GetDeviceUpdateRingStates(int orgItemId, string azureAdDeviceId);

		/// <summary>
		/// The return type is a nullable enum, so callers must handle null as well as the enum
		/// values.
		/// </summary>
		AzureAD.UserMfaStateEnum? GetUserMfaState(int itemId, string azureObjectId, bool suppressErrorLog = false);

		void UpdateUserMfaState(int itemId, string userAzureObjectId, AzureAD.UserMfaStateEnum mfaState);

		AzureAD.UserStrongAuthentication GetAADUserStrongAuthenticationData(int itemId, string userAzureObjectId);

		Task EnrollDevicesInWindowsAutopilot(int orgItemId);

		Task UnenrollDevicesFromWindowsAutopilot(int orgItemId);

		Task SyncAutopilotDevices(int orgItemId);

		Task DeleteAutopilotDevice(Guid deviceGuid);

		/// <summary>
		/// orgItemId defaults to null in IsDeviceAutopilotRegistered, SetupTargetTenantDevice and
		/// SyncDeviceWithWindowsAutopilot. A call with only the device Guid binds with a null org
		/// id.
		/// </summary>
		Task<bool> IsDeviceAutopilotRegistered(Guid deviceGuid, int? orgItemId = null);

		Task SetupTargetTenantDevice(Guid deviceGuid, int? orgItemId = null);

		Task<string> SyncDeviceWithWindowsAutopilot(Guid deviceGuid, int? orgItemId = null);

		IEnumerable<AzureAD.IntuneAppleVppToken> GetIntuneAppleVppTokens(int itemId, bool suppressErrorLog = false);

		Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecord[] GetAuditLogRecords(int itemId, UnifiedAuditLogReportInputDataModel inputData);

		/// <summary>
		/// The count is a long?, so callers must handle null as well as a number.
		/// </summary>
		long? GetWindowsAutopilotProfilesCount(int itemId, bool suppressErrorLog = false);

		AzureAD.IntuneWindowsAutopilotProfile[] GetWindowsAutopilotProfiles(int itemId, bool includeAssignments);

		AzureAD.IntuneWindowsAutopilotProfile GetWindowsAutopilotProfileById(int itemId, string profileId);

		AzureAD.IntuneWindowsAutopilotProfile CreateWindowsAutopilotProfile(int itemId, AzureAD.IntuneWindowsAutopilotProfile profile);

		void DeleteWindowsAutopilotProfile(int itemId, string windowsAutopilotProfileId);

		AzureAD.IntuneWindowsAutopilotProfileAssignment[] GetWindowsAutopilotProfileAssignments(int itemId, string windowsAutopilotProfileId);

		AzureAD.IntuneWindowsAutopilotProfileAssignment CreateWindowsAutopilotProfileAssignment(int itemId, string windowsAutopilotProfileId, AzureAD.IntuneWindowsAutopilotProfileAssignment assignment);

		void DeleteWindowsAutopilotProfileAssignment(int itemId, string windowsAutopilotProfileId, string windowsAutopilotProfileAssignmentId);

		AzureAD.IntuneEnrollmentStatusPage[] GetEnrollmentStatusPages(int itemId);

		AzureAD.IntuneEnrollmentStatusPage CreateEnrollmentStatusPage(int itemId, AzureAD.IntuneEnrollmentStatusPage profile);

		AzureAD.IntuneEnrollmentStatusPage UpdateEnrollmentStatusPage(int itemId, AzureAD.IntuneEnrollmentStatusPage profile);

		void DeleteEnrollmentStatusPage(int itemId, string profileId);

		AzureAD.IntuneEnrollmentStatusPageAssignment[] GetEnrollmentStatusPageAssignments(int itemId, string profileId);

		AzureAD.IntuneEnrollmentStatusPageAssignment CreateEnrollmentStatusPageAssignment(int itemId, string profileId, AzureAD.IntuneEnrollmentStatusPageAssignment assignment);

		void DeleteEnrollmentStatusPageAssignment(int itemId, string profileId, string assignmentId);

		/// <summary>
		/// GetAuditLogRecords has two overloads. This one adds a MicrosoftOnlineServicesProxy and
		/// an OrganizationO365Settings object. The proxy has the type GetMicrosoftOnlineServices
		/// returns, so a caller can obtain one there and pass it here.
		/// </summary>
		Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecord[] GetAuditLogRecords(int itemId,
			UnifiedAuditLogReportInputDataModel inputData,
			MicrosoftOnlineServicesProxy mos,
			HostedSolutionServices.OrganizationO365Settings settings);

		Task SyncOrganizationDevicesGroups(Organization organization);

		Task SyncOrganizationAgentlessDevices(Organization organization);

		Task SyncIntuneDevicesTemplateSettings(int orgItemId, int templateId);

		Task<AzureAD.IntuneDevicesProfile[]> GetIntuneDevicesProfiles(int orgItemId);

		Task DeleteAgentlessProfile(int orgItemId, string groupName);

		/// <summary>
		/// Both export members return the policy as a byte[]. One works from a DeviceIntuneSettings
		/// object, the other from an array of template settings plus a platform.
		/// </summary>
		Task<byte[]> ExportIntuneDevicesPolicyFromDeviceSettings(DeviceIntuneSettings settings);

		Task<byte[]> ExportIntuneDevicesPolicy(IntuneDeviceTemplateSetting[] settings, IntuneSettingsPlatformType platform);

		Task SetIntuneAgentlessDevicesProfileSettings(IntuneAgentlessDeviceProfile profile);

		Task SyncDevicesGroups(Organization organization, WinAgentSettingsDataModel template);

		Task DeleteDevicesGroup(int orgItemId, int templateId);

		Task DeleteDeviceProfileGroups(int orgItemId, int templateId);

		/// <summary>
		/// ChangeDeviceGroup takes a DeviceInfo, the old WinAgentSettings and an int for the new
		/// template. RenameDevicesGroup takes three strings after orgItemId, and the compiler will
		/// not catch them in the wrong order.
		/// </summary>
		Task ChangeDeviceGroup(DeviceInfo deviceInfo, WinAgentSettings oldSettings, int newTemplateId);

		Task RenameDevicesGroup(int orgItemId, string oldGroupName, string newGroupName, string templateName);

		Task<int> GetOrganizationIntuneConfiguredDevicesCount(int orgItemId, bool suppressErrorLog = false);

		Task<int> GetOrganizationTemplateIntuneConfiguredDevicesCount(int orgItemId, WinAgentSettingsDataModel template);

		Task<int> GetOrganizationIntuneConfiguredAgentlessDevicesCount(int orgItemId, bool suppressErrorLog = false);

		Task CreateDevicesGroup(int orgItemId, int templateId);

		Task EnableAutopatchDevicesGroup(int orgItemId, int templateId);

		Task DisableAutopatchDevicesGroup(int orgItemId, int templateId);

		Task<AzureAD.IntuneConfigurationSettingDefinition[]> GetDeviceConfigurationSettingsDefinitions(int orgItemId);

		Task SetIntuneComplianceAgentlessProfile(IntuneComplianceAgentlessProfile profile);

		Task SyncIntuneComplianceTemplateSettings(int orgItemId, int templateId);

		Task DeleteComplianceAgentlessProfile(int orgItemId, string profileName);

		/// <summary>
		/// The Intune app members take orgItemId as int?, so null can be passed where an
		/// organization id would go. CreateIntuneApp and UpdateIntuneApp take only the app object.
		/// </summary>
		Task<List<IntuneApp>> GetIntuneApps(int? orgItemId);

		Task<IntuneApp> GetIntuneApp(int? orgItemId, int id);

		Task<int> CreateIntuneApp(IntuneApp app);

		Task UpdateIntuneApp(IntuneApp app);

		Task DeleteIntuneApp(int? orgItemId, int appId);

		Task DetachIntuneApp(int? orgItemId, int appId);

		/// <summary>
		/// SyncIntuneApps and SyncIntuneAppsTask share the same parameters, an int? orgItemId and
		/// skipNotChangedApps, and both return Task.
		/// </summary>
		Task SyncIntuneApps(int? orgItemId, bool skipNotChangedApps);

		Task SyncIntuneAppsTask(int? orgItemId, bool skipNotChangedApps);

		/// <summary>
		/// The Reconcile and Get...MembershipStatuses members come in mirrored pairs, keyed from
		/// either side: by account, policy or device setting id, or by intuneAppId. The
		/// intuneAppId-keyed status getters also take int? orgItemId.
		/// </summary>
		Task ReconcileAccountIntuneAppMemberships(int accountId);

		Task ReconcileIntuneAppAccountMemberships(int intuneAppId);

		Task ReconcilePolicyIntuneAppMemberships(int profileId);

		Task ReconcileIntuneAppPolicyMemberships(int intuneAppId);

		Task<List<IntuneAppMembershipStatus>> GetAccountIntuneAppMembershipStatuses(int accountId);

		Task<List<IntuneAppMembershipStatus>> GetIntuneAppAccountMembershipStatuses(int? orgItemId, int intuneAppId);

		Task<List<IntuneAppMembershipStatus>> GetPolicyIntuneAppMembershipStatuses(int profileId);

		Task<List<IntuneAppMembershipStatus>> GetIntuneAppPolicyMembershipStatuses(int? orgItemId, int intuneAppId);

		Task<byte[]> GenerateJoinAadProvisioningPackage(int orgItemId);

		/// <summary>
		/// expirationDays defaults to 180. A call with orgItemId, authCode and redirectUri binds
		/// with that value.
		/// </summary>
		Task GenerateBprt(int orgItemId, string authCode, string redirectUri, int expirationDays = 180);

		MicrosoftOnlineServicesProxy GetMicrosoftOnlineServices(int orgItemId);

		bool IsIntuneAppLogoEnabled();

		/// <summary>
		/// The logo is passed and returned as a byte[]. The setter returns Task&lt;string&gt;, and
		/// the getter needs only intuneAppId.
		/// </summary>
		Task<string> SetIntuneAppLogo(int orgItemId, int intuneAppId, byte[] logo);

		Task<byte[]> GetIntuneAppLogo(int intuneAppId);

		Task<List<IntuneAppOrg>> GetOrgIntuneApps(int? orgItemId);

		Task<List<IntuneAppOrg>> GetOrgIntuneAppsByAccountId(int? orgItemId, int accountId);

		Task<List<IntuneAppOrg>> GetOrgIntuneAppsByPolicyId(int? orgItemId, int profileId);

		/// <summary>
		/// The Set... and Save... members take a List&lt;int&gt; of ids and share parameter shapes.
		/// For example, SetIntuneAppsToAccount and SaveIntuneAppsForAccount both take (int?
		/// orgItemId, int accountId, List&lt;int&gt; appIds).
		/// </summary>
		Task SetIntuneAppsToAccount(int? orgItemId, int accountId, List<int> appIds);

		Task SetIntuneAppsToPolicy(int? orgItemId, int profileId, List<int> appIds);

		bool IsAccountUseO365Domain(int itemId, string userPrincipalName);

		Task<List<int>> GetAccountIdsByIntuneAppId(int? orgItemId, int intuneAppId);

		Task SetIntuneAppAccountIds(int? orgItemId, int intuneAppId, List<int> accountIds);

		Task SaveIntuneAppUsers(int? orgItemId, int intuneAppId, List<int> accountIds);

		Task SaveIntuneAppsForAccount(int? orgItemId, int accountId, List<int> appIds);

		Task<List<int>> GetPolicyIdsByIntuneAppId(int? orgItemId, int intuneAppId);

		Task SetIntuneAppPolicyIds(int? orgItemId, int intuneAppId, List<int> policyIds);

		Task SaveIntuneAppPolicies(int? orgItemId, int intuneAppId, List<int> policyIds);

		Task SaveIntuneAppsForPolicy(int? orgItemId, int profileId, List<int> appIds);

		Task<List<IntuneAppOrg>> GetOrgIntuneAppsByDeviceSettingId(int? orgItemId, int settingId);

		Task<List<int>> GetDeviceSettingIdsByIntuneAppId(int? orgItemId, int intuneAppId);

		Task SetIntuneAppsToDeviceSetting(int? orgItemId, int settingId, List<int> appIds);

		Task SetIntuneAppDeviceSettingIds(int? orgItemId, int intuneAppId, List<int> settingIds);

		Task SaveIntuneAppDeviceSettings(int? orgItemId, int intuneAppId, List<int> settingIds);

		Task SaveIntuneAppsForDeviceSetting(int? orgItemId, int settingId, List<int> appIds);

		Task ReconcileDeviceSettingIntuneAppMemberships(int settingId);

		Task ReconcileIntuneAppDeviceSettingMemberships(int intuneAppId);

		Task<List<IntuneAppMembershipStatus>> GetDeviceSettingIntuneAppMembershipStatuses(int settingId);

		Task<List<IntuneAppMembershipStatus>> GetIntuneAppDeviceSettingMembershipStatuses(int? orgItemId, int intuneAppId);

		/// <summary>
		/// The parameters are a filter string, an orderBy string, pageSize, pageIndex and a
		/// nullable orgItemId, in that order.
		/// </summary>
		Task<PagedData<IntuneEspProfile>> GetEspProfiles(string filterValue, string orderBy, int pageSize,
			int pageIndex, int? orgItemId);

		Task<IntuneEspProfile> GetEspProfile(int id);

		Task<int> CreateEspProfile(IntuneEspProfile profile);

		Task UpdateEspProfile(IntuneEspProfile profile);

		Task DeleteEspProfile(int id);

		Task ResetEspProfileToDefault(int id);

		Task SetDefaultEspProfile(int id);

		/// <summary>
		/// DeployEspProfile returns an organization profile. UndeployEspProfile,
		/// CreateEspAssignment and DeleteEspAssignment take an int espOrgProfileId.
		/// CreateEspAssignment adds a groupId string.
		/// </summary>
		Task<IntuneEspOrganizationProfile> DeployEspProfile(int orgItemId, int espProfileId);

		Task UndeployEspProfile(int orgItemId, int espOrgProfileId);

		Task<IntuneEspProfileAssignment> CreateEspAssignment(int orgItemId, int espOrgProfileId, string groupId);

		Task DeleteEspAssignment(int orgItemId, int espOrgProfileId, int assignmentId);

		SensitivityLabels.TenantSensitivityLabel[] GetTenantSensitivityLabels(int itemId);

		/// <summary>
		/// The deployment takes an array of label definitions and a policy name.
		/// CheckSensitivityLabelCompliance takes only the expected label names as strings.
		/// </summary>
		SensitivityLabels.SensitivityLabelDeploymentResult DeployDefaultSensitivityLabels(int itemId, SensitivityLabels.SensitivityLabelDefinition[] labels, string policyName);

		SensitivityLabels.SensitivityLabelComplianceStatus CheckSensitivityLabelCompliance(int itemId, string[] expectedLabelNames);

		AzureAD.TeamsPresenceAppInfo CreateTeamsPresenceApp(int orgItemId, string displayName);

		AzureAD.TeamsPresenceAppInfo ValidateTeamsPresenceApp(int orgItemId, string clientId, string clientSecret);

		AzureAD.TeamsPresenceAppInfo GetTeamsPresenceApp(int orgItemId, string clientId);

		AzureAD.TeamsPresenceAppInfo RotateTeamsPresenceAppSecret(int orgItemId, string clientId);

		/// <summary>
		/// keyIds is a string array. The other Teams presence members take a single clientId, and
		/// ValidateTeamsPresenceApp also takes a clientSecret.
		/// </summary>
		void DeleteTeamsPresenceAppPasswords(int orgItemId, string clientId, string[] keyIds);

		Teams.TeamsTenantVoicePolicySnapshot GetTeamsTenantVoicePolicySnapshot(int orgItemId);

		Teams.TeamsPstnGatewayInfo CreateTeamsPstnGateway(int orgItemId, string sbcDomain);

		void EnsureTeamsPstnUsageUnrestricted(int orgItemId);

		/// <summary>
		/// minDigits is an int with no default, and identity and sbcDomain are adjacent strings.
		/// </summary>
		Teams.TeamsOnlineVoiceRouteInfo CreateTeamsVoiceRoute(int orgItemId, string identity, string sbcDomain, int minDigits);

		Teams.TeamsOnlineVoiceRoutingPolicyInfo CreateTeamsVoiceRoutingPolicy(int orgItemId, string identity);

		bool IsEDiscoverySearchInProgress(int accountId);

		/// <summary>
		/// StartEDiscoverySearch returns an int. RunEDiscoverySearch takes an int named
		/// searchRequestId. archiveIds is an int array, and sendReportTo is a string.
		/// </summary>
		int StartEDiscoverySearch(int packageId, int orgItemId, int accountId, int[] archiveIds, EDiscovery.PstSearchFilters filters, string sendReportTo, int createdBy);

		void RunEDiscoverySearch(int searchRequestId);

		string GetEDiscoverySearchResultFileName(string linkCode, string ipAddress);

		/// <summary>
		/// offset is a long, so it can address positions beyond the range of an int, while each
		/// chunk length is an int. Both this member and GetEDiscoverySearchResultFileName take the
		/// same linkCode and ipAddress strings.
		/// </summary>
		byte[] GetEDiscoverySearchResultChunk(string linkCode, string ipAddress, long offset, int length);

		(global::TalleRex.EnterpriseServer.Base.Connectors.EntraAccessGroupAvailability availability, string errorMessage) CheckEntraAccessGroupAvailability(int itemId, bool verifyPermissions);

		Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupInfo[] GetEntraSecurityGroupsForAccess(int itemId);

		Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupInfo GetEntraGroupInfo(int itemId, string groupId);

		Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMember[] GetEntraGroupDirectMembers(int itemId, string groupId);

		/// <summary>
		/// The add and remove members are asynchronous and return a membership change object. Both
		/// take groupId and memberObjectId strings after itemId.
		/// </summary>
		Task<Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMembershipChange> AddEntraAccessGroupMemberAsync(int itemId, string groupId, string memberObjectId);

		Task<Providers.Base.MicrosoftOnlineServices.EntraAccessGroups.EntraGroupMembershipChange> RemoveEntraAccessGroupMemberAsync(int itemId, string groupId, string memberObjectId);
	}
}
