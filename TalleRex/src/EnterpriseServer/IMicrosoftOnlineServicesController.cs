using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;

using TalleRexCoreEsToServerProxyProxy = TalleRex.CoreEsToServerProxy.Proxy;
using TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesAzureAD = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesAzureADRequests = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD.Requests;
using TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesCommunicationService = TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService;
using TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesExchangeOnlineServices = TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365 = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesPartnerCenter = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRexCoreCommonMicrosoftOnlineServicesO365 = TalleRex.Core.Common.MicrosoftOnlineServices.Office365;
using TalleRexCoreCommonProvidersBaseDNS = TalleRex.Core.Common.Providers.Base.DNS;
using TalleRexCoreEnterpriseServerBaseAzure = TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRexCoreEnterpriseServerBaseHostedSolution = TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRexCoreEnterpriseServerBaseO365 = TalleRex.CoreEnterpriseServer.Base.o365;
using TalleRexCoreEnterpriseServerBaseUsers = TalleRex.CoreEnterpriseServer.Base.Users;


namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Provides the yor organization management operations 
	/// </summary>
	public interface IMicrosoftOnlineServicesController
	{
		/// <summary>
		/// Gets the Cloud Solution Partner (CSP) Type
		/// </summary>
		/// <param name="userId">User identification in control panel</param>
		/// <returns></returns>
		TalleRexCoreEnterpriseServerBaseAzure.CloudSolutionPartnerType GetCloudSolutionPartnerType(int userId);

		/// <summary>
		/// Checks if organization exists.
		/// </summary>
		/// <param name="itemId">Organization identifier.</param>
		/// <param name="tenantId">Tenant identifier.</param>
		/// <returns>Organization exists.</returns>
		BoolResult O365CustomerExist(int itemId, Guid tenantId);

		/// <summary>
		/// IsAllowedDelegateAccessForCustomer
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="tenantId">Tenant id.</param>
		/// <returns></returns>
		BoolResult IsAllowedDelegateAccessForCustomer(int itemId, Guid tenantId);

		/// <summary>
		/// Gets user profile.
		/// </summary>
		/// <param name="itemId">Organization identifier.</param>
		/// <param name="tenantId">Tenant identifier.</param>
		/// <returns>User profile.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.ProfileResult O365GetProfileByTenantId(
			int itemId, Guid tenantId);

		/// <summary>
		/// Creates an organization.
		/// </summary>
		/// <param name="itemId">Organization identifier.</param>
		/// <param name="profile">Organization profile.</param>
		/// <returns>Request to MOS API and new tenent object</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365CustomerCreateResult O365CreateCustomer(
			int itemId, TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365CreateCustomer profile);

		/// <summary>
		/// Updates an organization.
		/// </summary>
		/// <param name="itemId">Organization identifier.</param>
		/// <param name="tenantId">Tenant identifier.</param>
		/// <param name="profile">Organization profile.</param>
		/// <returns>Operation result.</returns>
		ResultObject O365UpdateProfile(
			int itemId, Guid tenantId, TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365Profile profile);

		/// <summary>
		/// Sets new organization password.
		/// </summary>
		/// <param name="itemId">Organization identifier.</param>
		/// <param name="upn">UserPrincipalName of an administrator.</param>
		/// <param name="password">Neew password.</param>
		/// <param name="azureObjectId">Object Id in Azure</param>
		/// <param name="isNewCustomer">Indicates organization creation process</param>
		/// <returns>Operation result.</returns>
		ResultObject SetO365CustomerPassword(int itemId, string upn, string password,
			string azureObjectId, bool isNewCustomer = true);

		/// <summary>
		/// Changes password never expires property.
		/// </summary>
		/// <param name="itemId">Organization identifier.</param>
		/// <param name="passwordNeverExpires">Indicates passwprd expiration.</param>
		/// <returns>Operation result.</returns>
		ResultObject SetO365CustomerPasswordNeverExpires(int itemId, bool passwordNeverExpires);

		/// <summary>
		/// Changes target administrator and his credentials.
		/// </summary>
		/// <param name="itemId">Organization identifier.</param>
		/// <param name="upn">Login of new administrator.</param>
		/// <param name="password">Password of new administrator.</param>
		/// <returns>Operation result.</returns>
		ResultObject ChangeTenantAzureAdmin(int itemId, string upn, string password);

		/// <summary>
		/// Creates new user in AAD
		/// </summary>
		/// <param name="itemId">Item identifier</param>
		/// <param name="userPrincipalName">UPN of new user</param>
		/// <param name="passwordNeverExpired">Indicates password expiration</param>
		/// <returns>Contains created user data or operation errors</returns>
		CreateUserInAADResult CreateUserInAAD(int itemId, string userPrincipalName, bool passwordNeverExpired);

		/// <summary>
		/// Change user principal name
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="user"></param>
		/// <param name="newUserPrincipalName"></param>
		/// <returns></returns>
		ResultObject SetO365UserPrincipalName(int itemId, OrganizationUser user, string newUserPrincipalName);

		/// <summary>
		/// Gets users oneDrive - storageUsed and quota
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="usersPrincipalNames"></param>
		/// <returns></returns>
		List<TalleRexCoreCommonMicrosoftOnlineServicesO365.O365OneDriveInfo> GetO365OneDrivesInfo(int itemId, string[] usersPrincipalNames);

		/// <summary>
		/// Gets user oneDrive - storageUsed and quota
		/// </summary>
		/// <param name="organizationItemId"></param>
		/// <param name="userPrincipalName"></param>
		/// <returns></returns>
		TalleRexCoreEnterpriseServerBaseO365.OneDriveInfo GetOneDriveInfo(int organizationItemId, string userPrincipalName);

		/// <summary>
		/// Gets users oneDrive - storageUsed and quota with files and folders
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="usersPrincipalNames"></param>
		/// <returns></returns>
		List<TalleRexCoreCommonMicrosoftOnlineServicesO365.O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber(int itemId, string[] usersPrincipalNames);

		/// <summary>
		/// Gets Direct CSP partner account password expiriation
		/// </summary>
		/// <param name="serviceId"></param>
		/// <returns></returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesExchangeOnlineServices.MsolUserPasswordExpiryInfo
			GetPartnerPasswordExpiryInfo(int serviceId);

		/// <summary>
		/// Refresh refresh token for API
		/// </summary>
		/// <returns></returns>
		bool VerifyRefreshToken();


		/// <summary>
		/// Gets partner billing profile.
		/// </summary>
		/// <param name="packageId">Organization package id.</param>
		/// <returns>Service info.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesPartnerCenter.PartnerBillingProfile GetPartnerBillingProfile(int packageId);

		/// <summary>
		/// Gets partner billing profile from service settings
		/// </summary>
		/// <param name="packageId">Organization package id.</param>
		/// <returns>Service info.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesPartnerCenter.PartnerBillingProfile GetPartnerBillingProfileFromServiceSettings(int packageId);

		/// <summary>
		/// Used to export an Exchange Online mailbox to a .pst file from the control panel using
		/// the powershell command originally used in MailboxBackupCmdlet.cs.
		/// </summary>
		/// <param name="itemId">The id of the organization that owns the mailbox being exported.</param>
		/// <param name="mailboxSmtpAddress">The SMTP email address of the mailbox to export.</param>
		/// <param name="storeFilePath">The destination .pst file path. Defaults to "DropLocation"/DropFolderName/mailboxName-rand8chars.pst</param>
		/// <param name="badItemsNumber">An out integer displaying the number of bad items encountered during the export.</param>
		/// <param name="logAction">Receives log messages with their severity.</param>
		ResultObject ExportExchangeOnlineMailbox(
			int itemId, string mailboxSmtpAddress, out int badItemsNumber, Action<string, ExchangeOnlineMailboxManager.LogActionSeverity> logAction, string storeFilePath = null);

		/// <summary>
		/// Determines whether with a specified UserPrincipalName organization user has mailbox in o365.
		/// </summary>
		/// <param name="itemId">Organization service item id.</param>
		/// <param name="userPrincipalName">Target UserPrincipalName.</param>
		/// <returns>True if organization user - has mailbox.</returns>
		bool O365UserHasMailbox(int itemId, string userPrincipalName);

		/// <summary>
		/// Sets password policy.
		/// </summary>
		/// <param name="itemId">Organization item id</param>
		/// <param name="pswSettings">Password settings</param>
		/// <returns></returns>
		ResultObject SetO365PasswordPolicy(int itemId, OrganizationPasswordSettings pswSettings);

		/// <summary>
		/// Adds domain to AAD
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="domainId">Domain identifier.</param>
		/// <returns>Contains added domain verification dns records or operation errors</returns>
		O365DomainInfoResult AddO365Domain(int itemId, int domainId);

		/// <summary>
		/// Changes AAD domain type.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="domainId">Domain id.</param>
		/// <param name="type">Domain type.</param>
		/// <returns>Operation result.</returns>
		ResultObject ChangeO365DomainType(int itemId, int domainId, MosDomainTypes type);

		/// <summary>
		/// Removes o365 domain.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="domainId">Domain id.</param>
		/// <returns>Operation result.</returns>
		ResultObject RemoveO365Domain(int itemId, int domainId);

		/// <summary>
		/// Gets o365 domain.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="domainId">Domain id.</param>
		/// <returns>Domain.</returns>
		O365DomainInfo GetO365Domain(int itemId, int domainId);

		/// <summary>
		/// Gets all the domains.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <returns>List of domains.</returns>
		List<O365DomainInfo> GetO365AllTenantDomains(int itemId);

		/// <summary>
		/// Gets o365 domain DNS records.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="domainId">Domain id.</param>
		/// <returns> List of retrieved Domain Name System (DNS) records.</returns>
		List<TalleRexCoreCommonProvidersBaseDNS.DnsRecord> GetO365DomainDnsRecords(int itemId, int domainId);

		/// <summary>
		/// Gets o365 verification domain DNS records.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="domainId">Domain id.</param>
		/// <returns> List of retrieved Domain Name System (DNS) records.</returns>
		O365DomainVerificationDns GetO365DomainVerificationDns(int itemId, int domainId);

		/// <summary>
		/// Checks domain name accessibility.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="domainId">Domain id.</param>
		/// <returns>Operation result.</returns>
		ResultObject VerifyO365Domain(int itemId, int domainId);

		/// <summary>
		/// AutoVerifyO365Domain
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="domainId"></param>
		/// <returns></returns>
		ResultObject AutoVerifyO365Domain(int itemId, int domainId);

		/// <summary>
		/// Synchronizes organization domains with AAD domains.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <returns>Operation result.</returns>
		ResultObject SyncOrgDomainsWithO365Domains(int itemId);

		/// <summary>
		/// Removes account from security group.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="groupAccountName">Target group ame.</param>
		/// <param name="accountId">Target account id.</param>
		/// <returns>Operation result.</returns>
		ResultObject RemoveUserFromGroup(int itemId, string groupAccountName, int accountId);

		/// <summary>
		/// Removes account from security group.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="groupAccountId">Target group account Id.</param>
		/// <param name="accountId">Target account id.</param>
		/// <returns>Operation result.</returns>
		ResultObject RemoveUserFromGroup(int itemId, int groupAccountId, int accountId);

		/// <summary>
		/// Adds account to security group.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="groupAccountName">Target group name/</param>
		/// <param name="accountId">Target account id.</param>
		/// <returns>Operation result.</returns>
		ResultObject AddUserToGroup(int itemId, string groupAccountName, int accountId);

		/// <summary>
		/// Adds account to security group.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="groupAccountId">Target group account Id.</param>
		/// <param name="accountId">Target account id.</param>
		/// <returns>Operation result.</returns>
		ResultObject AddUserToGroup(int itemId, int groupAccountId, int accountId);

		/// <summary>
		/// Syncs local group with o365 account
		/// </summary>
		/// <param name="itemId">Organization identifier.</param>
		/// <param name="accountId">Group Account identifier.</param>
		/// <param name="usersToDelete">Users to delete.</param>
		/// <param name="onlyChecking">Only checking.</param>
		/// <returns>Task for operation result.</returns>
		ResultObject SyncGroupWithO365(
			int itemId, int accountId, List<ExchangeAccount> usersToDelete, bool onlyChecking = false);

		/// <summary>
		/// Unsyncs local group with o365 account.
		/// </summary>
		/// <param name="itemId">Organization identifier.</param>
		/// <param name="accountId">Group Account identifier.</param>
		/// <returns>Task for operation result.</returns>
		ResultObject UnSyncGroupWithO365(int itemId, int accountId);

		/// <summary>
		/// Deletes unmatched groups in AAD
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <returns>Operation result.</returns>
		ResultObject DeleteUnmatchedO365Groups(int itemId);

		/// <summary>
		/// Gets all offer references by parentOfferId
		/// </summary>
		/// <param name="parentOfferId">Parent offer id (not null)</param>
		/// <returns></returns>
		List<Office365OfferReference> GetOfferReferences(string parentOfferId);

		/// <summary>
		/// Add offer references by parentOfferId
		/// </summary>
		/// <param name="ParentOfferId"></param>
		/// <param name="references"></param>
		/// <returns></returns>
		ResultObject AddOfferReferences(string ParentOfferId, List<string> references);

		/// <summary>
		/// Recreates account which was deleted in o365 but which has local copy.
		/// </summary>																
		/// <param name="itemId">Organization item id.</param>
		/// <param name="accountId">Account id.</param>
		/// <returns>Operation result - new account id.</returns>
		IntResult RecreateO365Account(int itemId, int accountId);

		/// <summary>
		/// Changes o365 user password.
		/// </summary>
		/// <param name="itemId">Item identifier.</param>
		/// <param name="accountId">Account id.</param>
		/// <param name="password">New password.</param>
		/// <returns>Operation result.</returns>
		ResultObject SetO365UserPassword(int itemId, int accountId, string password);

		/// <summary>
		/// Gets API client credential
		/// </summary>
		/// <param name="itemId">Service item id.</param>
		/// <returns>API client credential.</returns>
		O365ApiClientCredentialResult GetO365ApiClientCredential(int itemId);

		/// <summary>
		/// NEW EXO V2! - Removes and adds new client credentials to target organization.
		/// </summary>
		/// <param name="itemId">Service item id.</param>		
		ResultObject RegenerateO365ApiClientCredential(int itemId);

		/// <summary>
		/// Register new API client.
		/// </summary>
		/// <param name="itemId">Service item id.</param>
		/// <returns>Save client id and client secret to service settings.</returns>
		O365RegisterNewApiClientResult O365RegisterNewApiClient(int itemId);

		/// <summary>
		/// Gets oraganization domains count.
		/// </summary>
		/// <param name="itemId">Oraganization item id.</param>
		/// <returns>Domains count.</returns>
		int GetOrganizationO365DomainsCount(int itemId);

		/// <summary>
		/// Gets organization o365 users count.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <returns>Users count.</returns>
		int GetOrganizationO365UsersCount(int itemId);

		/// <summary>
		/// Gets organization o365 groups count.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <returns>Users count.</returns>
		int GetOrganizationO365GroupsCount(int itemId);

		/// <summary>
		/// Cleans o365 organization for further work with another organization.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="leaveUsersInO365">Leave org users in o365.</param>
		/// <param name="removePartnerRelationship">Remove partner relationship.</param>
		/// <returns>Operation result.</returns>
		ResultObject CleanUpO365(int itemId, bool leaveUsersInO365, bool removePartnerRelationship);

		/// <summary>
		/// Cleans o365 organization for further work with another organization. Local only, e.g. AAD council will not be available
		/// also this method should be used when AAD users are unavailable
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <returns>Operation result.</returns>
		ResultObject CleanUpO365LocalOnly(int itemId);

		/// <summary>
		/// Determines whether the specified domain is o365 domain.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="domainId">Checked domain id.</param>
		/// <returns>0 if domain does not belong to tenant, 1 if belongs to tenant o365 domain, -1 otherwise.</returns>
		int IsO365Domain(int itemId, int domainId);

		/// <summary>
		/// Determines whether userPrincipalName uses o365 domain or not.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="userPrincipalName">UserPrincipalName (UPN) of organization user.</param>
		/// <returns>0 if account domain does not belong to tenant, 1 if belongs to tenant and o365 domain, -1 otherwise.</returns>
		int IsAccountUseO365Domain(int itemId, string userPrincipalName);

		/// <summary>
		/// Synchronizes azure organization users roles
		/// </summary>
		/// <param name="itemId">Organization item identifier.</param>
		/// <returns>Operation result.</returns>
		ResultObject SynchronizeAzureUsersRoles(int itemId);

		/// <summary>
		/// Synchronizes azure organization users attributes
		/// </summary>
		/// <param name="itemId">Organization item identifier.</param>
		/// <param name="aadUsersPriority"></param>
		/// <returns>Operation result.</returns>
		ResultObject SynchronizeAzureUsersAttributes(int itemId, bool aadUsersPriority = true);

		/// <summary>
		/// Synchronize additional azure user attributes like: AccountSku for microsoft cloud solution (2-FA for exchange online).
		/// </summary>
		/// <param name="itemId">Organization item identifier.</param>
		/// <param name="accountId">Account identifier.</param>
		/// <returns>Operation result.</returns>
		ResultObject SynchronizeAadUsersAdditionalAttributes(int itemId, int accountId = 0);

		/// <summary>
		/// Changes o365 user enabling.
		/// </summary>
		/// <param name="itemId">Organization identifier.</param>
		/// <param name="accountId">User account identifier.</param>
		/// <param name="enabled">Indicates user enabled.</param>
		void SetO365UserEnabling(int itemId, int accountId, bool enabled);

		/// <summary>
		/// Syncs o365 organization users with local organization users.
		/// </summary>		
		/// <param name="itemId">Organization item id.</param>
		/// <param name="deleteUnmatchedUsers">Indicates if we must delete users which are in more than in AAD rather than in local directory.
		/// leftUserInO365 parameter is clear.</param>
		/// <returns></returns>
		ResultObject SynchronizeO365Users(int itemId, bool deleteUnmatchedUsers);

		/// <summary>
		/// Updates AAD user Id.
		/// </summary>
		/// <param name="accountId">Account Id.</param>
		/// <param name="azureObjectId">Azure Id.</param>
		void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId);

		/// <summary>
		/// Update o365 user attributes.
		/// </summary>
		/// <param name="orgUser">Organization source user</param>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="accountId">Organization account id.</param>
		/// <param name="managerAccountName">Manager account name.</param>
		/// <returns>Operation result.</returns>
		ResultObject UpdateO365UserAttributes(OrganizationUser orgUser, int itemId, int accountId, string managerAccountName);

		/// <summary>
		/// Gets list of AAD users, which could be import to local org.
		/// </summary>
		/// <param name="itemId">Organization id.</param>
		/// <returns>Users account list for import.</returns>
		List<ExchangeAccount> GetO365UsersForImport(int itemId);

		/// <summary>
		/// Gets list of user accounts.
		/// </summary>
		/// <param name="itemId">Organization id.</param>
		/// <param name="tenantId">Selection condition: Tenant id for empty (null) accounts list.</param>
		/// <returns>Users account list for import.</returns>
		List<string> GetO365Users(int itemId, string tenantId);

		/// <summary>
		/// Gets a set of users' strong authentication data
		/// </summary>
		/// <param name="itemId">Organization id.</param>
		/// <returns>Users' strong authentication data.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesAzureAD.UserStrongAuthentication[]
			GetAADUsersStrongAuthenticationData(int itemId);

		/// <summary>
		/// Gets a set of users' strong authentication data for all organizations
		/// </summary>
		Dictionary<Organization, TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesAzureAD.UserStrongAuthentication[]>
			GetAADUsersStrongAuthenticationData();

		/// <summary>
		/// Gets list of users, which could be imported to local org.
		/// </summary>
		/// <param name="itemId">Organization id.</param>
		/// <param name="withLog">Write logs to RCP CORE for the request</param>
		/// <returns>Users account list for import.</returns>
		List<OrganizationUser> GetO365OrgUsersForImport(int itemId, bool withLog = true);

		/// <summary>
		/// Determines whether user login (UPN suffix) is on target domain.
		/// </summary>
		/// <param name="domain">User login.</param>
		/// <returns>Result</returns>
		bool IsOnMicrosoftDomain(string domain);

		/// <summary>
		/// Import o365 users to local organization.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="accounts">Accounts for import.</param>
		/// <param name="locationId">Mailbox plan will be created in this location.</param>
		/// <param name="serviceLevelId">Service level id.</param>
		/// <param name="selectedUser">User of import.</param>
		/// <returns>Number of successfully imported accounts or error code.</returns>
		IntResult ImportO365Users(int itemId, List<ExchangeAccount> accounts, int locationId,
			int serviceLevelId, UserInfo selectedUser);

		/// <summary>
		/// Prepares import of users to local organization
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="accounts">Accounts for import.</param>
		/// <param name="locationId">Mailbox plan will be created in this location.</param>
		/// <param name="serviceLevelId">Service level id.</param>
		/// <param name="selectedUser">User of import.</param>
		/// <returns>Task for the operation.</returns>
		int RunImportAADUsersTask(int itemId, List<ExchangeAccount> accounts, int locationId,
			int serviceLevelId, UserInfo selectedUser);

		/// <summary>
		/// Gets freely available contracts.
		/// </summary>
		/// <param name="itemId">Package id.</param>
		/// <returns />
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365ContractsResult GetResellerFreeContracts(int itemId);

		/// <summary>
		/// Gets mos service id for target package.
		/// </summary>
		/// <param name="packageId">Package id.</param>
		/// <returns>Mos service id.</returns>
		int GetMosServiceId(int packageId);

		/// <summary>
		/// Gets MOS object and sets tenant guid
		/// </summary>
		/// <param name="serviceId">Service Id</param>
		/// <param name="itemId">Organization Id</param>
		TalleRexCoreEsToServerProxyProxy.MicrosoftOnlineServices GetMicrosoftOnlineServices(int serviceId, int itemId = 0);

		/// <summary>
		/// Checks O365 User Quota.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="newUsersCount">New Users Count</param>
		/// <param name="withLog">Write logs to RCP CORE for the request</param>
		/// <returns>Quota check result.</returns>
		bool CheckO365UserQuota(int itemId, int newUsersCount = 1, bool withLog = false);

		/// <summary>
		/// Checks o365 user availability
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="userPrincipalName">Checked user UPN.</param>
		/// <returns>False - target user available, True - otherwise.</returns>
		bool CheckO365UserAvailability(int itemId, string userPrincipalName);

		/// <summary>
		/// Verifies that the service with given serviceId is valid by checking its service settings
		/// </summary>
		/// <param name="serviceId">Id of the service to be verified</param>
		/// <returns>0 if the specified service is valid, negative number otherwise</returns>
		IntResult VerifyServiceSettings(int serviceId);

		/// <summary>
		/// Gets options of the Azure Security Center
		/// </summary>
		/// <param name="itemId">Item id.</param>
		/// <param name="subscriptionId">Subscription id.</param>
		/// <param name="tenantId">Tenant id.</param>
		/// <returns>Security policy</returns>
		SecurityPolicy GetSecurityPolicy(int itemId, string subscriptionId, string tenantId);

		/// <summary>
		/// Updates addresses of the Azure Security Center
		/// </summary>
		/// <param name="itemId">Item id.</param>
		/// <param name="subscriptionId">Subscription id.</param>
		/// <param name="securityEmails">Security emails.</param>
		/// <param name="tenantId">Tenant id.</param>
		void UpdateSubscriptionSecurityPolicySecurityContactEmails(int itemId, string subscriptionId, List<string> securityEmails, string tenantId);

		/// <summary>
		/// Checks whether the mos api client post created with a specified role or not
		/// </summary>
		/// <returns>true if the mos api client post created with a specified role, false otherwise</returns>
		bool IsAssignApiAppWithRoleToSubscription(int itemId, string role);

		/// <summary>
		/// Suspend microsoft online subscription packages.
		/// </summary>
		/// <param name="packages">Packages to suspend.</param>
		void SuspendMicrosoftOnlineSubscriptions(List<PackageInfo> packages);

		/// <summary>
		/// Resume microsoft online subscription packages.
		/// </summary>
		/// <param name="packages">Packages to suspend.</param>
		void ResumeMicrosoftOnlineSubscriptions(List<PackageInfo> packages);

		/// <summary>
		/// Imports new o365 offers from provided offers list
		/// </summary>
		/// <param name="offersFromPricingTable">Offers subscribed for usage</param>
		/// <returns></returns>
		ResultObject ImportO365Offers(IEnumerable<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365Offer> offersFromPricingTable);

		/// <summary>
		/// Gets all o365 offers.
		/// </summary>
		/// <returns>O365 offers.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365Offer[] GetO365Offers();

		/// <summary>
		/// Removes from the specified list parent offers and offer addons.
		/// </summary>
		/// <param name="offersIds">Target array.</param>
		/// <returns>Filtered array.</returns>
		string[] ExcludeOfferAddonsAndNotAvailableIds(string[] offersIds);

		/// <summary>
		/// Gets o365 offers.
		/// </summary>
		/// <returns>O365 offers.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365Offer[] GetO365OffersWithoutExtraData();

		/// <summary>
		/// Gets o365 offer addons by specifeid parent offer id
		/// </summary>
		/// <param name="offerId">Target offer id.</param>
		/// <returns>O365 offers.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365Offer[] GetO365OfferAddons(string offerId);

		/// <summary>
		/// Gets o365 offers.
		/// </summary>
		/// <returns>O365 offers.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365Offer[] GetO365OffersWithPrerequisiteOffers();

		/// <summary>
		/// Gets o365 offer.
		/// </summary>
		/// <param name="offerId">Offer ID.</param>
		/// <returns>O365 offer.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365Offer GetO365Offer(string offerId);

		/// <summary>
		/// Gets prerequisite offers
		/// </summary>
		/// <param name="offerId"></param>
		/// <returns></returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365Offer GetO365OfferWithPrerequisiteOffers(
			string offerId);

		/// <summary>
		/// Adds o365 offer.
		/// </summary>
		/// <param name="offer">O365 offer.</param>
		/// <returns>Operation result.</returns>
		ResultObject AddO365Offer(TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365Offer offer);

		/// <summary>
		/// Updates o365 offer.
		/// </summary>
		/// <param name="offer">O365 offer.</param>
		/// <param name="updateResourcesGroups">Is required refresh a connections list between resource groups and o365 offers.</param>
		/// <returns>Operation result.</returns>
		ResultObject UpdateO365Offer(TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365Offer offer,
			bool updateResourcesGroups = true);

		/// <summary>
		/// Deletes o365 offer.
		/// </summary>
		/// <param name="offerId">Offer id.</param>
		/// <returns>Operation result.</returns>
		ResultObject DeleteO365Offer(string offerId);

		/// <summary>
		/// Gets o365 offer price.
		/// </summary>
		/// <param name="offerId">Offer id.</param>
		/// <returns>Array of prices.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365OfferPrice[] GetO365OfferPrices(string offerId);

		/// <summary>
		/// Adds o365 offer price.
		/// </summary>
		/// <param name="price">O365 offer price.</param>
		void AddO365OfferPrice(TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365OfferPrice price);

		/// <summary>
		/// Deletes o365 offer price.
		/// </summary>
		/// <param name="offerId">Offer id.</param>
		void DeleteO365OfferPrices(string offerId);

		/// <summary>
		/// Gets o365 user licenses.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="accountId">Account item id.</param>
		/// <param name="loadExtraData">Load subscriptions and offer with partner info. Current parameter is useful for performing optimization tasks.</param>
		/// <param name="withFullOfferPath"></param>
		/// <returns>License list.</returns>
		List<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365UserLicense> GetUserO365Licenses(int itemId, int accountId, bool loadExtraData = true,
			bool withFullOfferPath = false);

		/// <summary>
		/// Gets organization o365 licenses.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="withFullOfferPath"></param>
		/// <returns>License list.</returns>
		List<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365UserLicense> GetOrganizationO365Licenses(
			int itemId, bool withFullOfferPath = false);

		/// <summary>
		/// Gets user o365 licenses by id.
		/// </summary>
		/// <param name="licenseId">License id.</param>
		/// <param name="withFullOfferPath"></param>
		/// <returns>O065 License.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365UserLicense GetUserO365LicenseById(int licenseId, bool withFullOfferPath = false);

		/// <summary>
		/// Disables a user exchange online service plan associated with the specified license (ExchangeOnline cloud services of discounted subscriptions do not support disabling).
		/// </summary>
		/// <param name="license">License.</param>
		/// <param name="skuId">STH.</param>
		ResultObject DisableExchangeOnlineServicePlan(TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365UserLicense license,
			Guid skuId);

		/// <summary>
		/// Enable exchange online service plans in o365 for all user
		/// </summary>
		/// <param name="itemId">Item id.</param>
		/// <returns>Enabling results.</returns>
		ResultObject EnableExchangeOnlineServicePlans(int itemId);

		/// <summary>
		/// Determines whether with target organization can be created mailboxes or not
		/// </summary>
		/// <param name="org">Tenant organization</param>
		/// <returns>Result</returns>
		bool IsExchangeOnpremiseMailboxesEnabled(Organization org);

		/// <summary>
		/// Deletes all licenseses and related records for user.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="accountId">User account id.</param>
		void DeleteAllUserO365LicensesFromDb(int itemId, int accountId);

		/// <summary>
		/// Deletes all o365 user licenses.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="accountId">Account item id.</param>
		/// <param name="leaveUserInO365">Leave user in 0365.</param>
		/// <param name="deleteUser">Delete user.</param>
		/// <returns>Operation result.</returns>
		ResultObject DeleteAllUserO365Licenses(int itemId, int accountId, bool leaveUserInO365 = false, bool deleteUser = false);

		/// <summary>
		/// Applies full quota to all non-free o365 subscriptions
		/// </summary>
		/// <param name="itemId">Item id.</param>
		void SetFullQuotaSubscriptions(int itemId);

		/// <summary>
		/// Undoes the apply of full quota to all discounted o365 subscriptions.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		void UnsetFullQuotaSubscriptions(int itemId);

		/// <summary>
		/// Applies full quota to all non-free o365 subscriptions
		/// </summary>
		/// <param name="itemId">Item id.</param>
		ResultObject SetFullQuotaSubscriptionsExecute(int itemId);

		/// <summary>
		/// Undoes the apply of full quota to all discounted o365 subscriptions.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		ResultObject UnsetFullQuotaSubscriptionsExecute(int itemId);

		/// <summary>
		/// Gets user o365 licenses.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="userPrincipalName">User Principal Name.</param>
		/// <param name="azureObjectId">Object Id.</param>
		/// <returns>O365 licenses.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365UserLicense[] GetUserO365Licenses(int itemId, string userPrincipalName, string azureObjectId);

		/// <summary>
		/// Updates user o365 licenses.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="accountId">Account item id.</param>
		/// <param name="licenses">O365 licenses.</param>
		/// <returns>Operation result.</returns>
		ResultObject UpdateUserO365Licenses(int itemId, int accountId,
			IEnumerable<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365UserLicense> licenses);

		/// <summary>
		/// Sets o365 user roles.
		/// </summary>
		/// <param name="itemId">Item id.</param>
		/// <param name="accountId">Account id.</param>
		/// <param name="roles">Roles.</param>
		void SetUserO365Roles(int itemId, int accountId, TalleRexCoreCommonMicrosoftOnlineServicesO365.O365UserRoles roles);

		/// <summary>
		/// Gets o365 user roles.
		/// </summary>
		/// <param name="itemId">Item id.</param>
		/// <param name="accountId">Account id.</param>
		/// <returns>Roles.</returns>
		TalleRexCoreCommonMicrosoftOnlineServicesO365.O365UserRoles GetUserO365Roles(int itemId, int accountId);

		/// <summary>
		/// Checks credentials of organization administrator.
		/// </summary>
		/// <param name="itemId">Organization item identifier.</param>
		/// <returns>Operation result.</returns>
		BoolResult CheckAdminCredentials(int itemId);

		/// <summary>
		/// Get user roles for each from the list of user accounts.
		/// </summary>
		/// <param name="itemId">Item id.</param>
		/// <param name="accountIds">Account ids.</param>
		/// <returns>Each item from the return has the tuple with two items, first one is user account id, second one is roles.</returns>
		List<Tuple<int, TalleRexCoreCommonMicrosoftOnlineServicesO365.O365UserRoles>> GetUsersO365Roles(int itemId, int[] accountIds);

		/// <summary>
		/// Syncs organization user roles.
		/// </summary>
		/// <param name="itemId">Item id.</param>
		/// <param name="accountId">Account id.</param>
		/// <returns>Sync result.</returns>
		TalleRexCoreCommonMicrosoftOnlineServicesO365.O365UserRolesResult SyncUserO365Roles(int itemId, int accountId);

		/// <summary>
		/// Synchronizes o365 user roles.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="accountIds">User account ids.</param>
		void SyncUsersO365Roles(int itemId, int[] accountIds);

		/// <summary>
		/// Gets o365 offer quotas (for quota info).
		/// </summary>
		/// <param name="cntx">Package context.</param>
		/// <param name="orgItemId">Organization item id.</param>
		/// <returns></returns>
		List<QuotaValueInfo> GetO365OffersQuotas(PackageContext cntx, int orgItemId);

		/// <summary>
		/// Gets offer quota.
		/// </summary>
		/// <param name="itemId">Item id (organization item id).</param>
		/// <param name="offerId">Offer id.</param>
		/// <returns>Quota for target offer.</returns>
		QuotaValueInfo GetOfferQuota(int itemId, string offerId);

		/// <summary>
		/// Gets offer quota.
		/// </summary>
		/// <param name="stats">Organization stats.</param>
		/// <param name="offerId">Offer id.</param>
		/// <returns>Quota for target offer.</returns>
		QuotaValueInfo GetOfferQuota(TalleRexCoreEnterpriseServerBaseHostedSolution.OrganizationStatisticsSelectively stats, string offerId);

		/// <summary>
		/// Gets o365 license statistics by organization users.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="withLog">Write logs to RCP CORE for the request</param>
		/// <returns>Summary organization user stats grouped by o365 license sku.</returns>
		O365LicenseStatistics GetO365LicenseStatistics(int itemId, bool withLog = true);

		/// <summary>
		/// Filling license objects with subscriptions and offers.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="upn">Target user UserPrincipalName.</param>
		/// <param name="objectId">Target user Object Id in AAD</param>
		/// <param name="licenses">Licenses to fill.</param>
		void FillLicensesWithExtraData(int itemId, string upn, string objectId, IEnumerable<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365UserLicense> licenses);

		/// <summary>
		/// Filling license objects with subscriptions and offers.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="upn">Target user UserPrincipalName.</param>
		/// <param name="objectId">Target user Object Id in AAD</param>
		/// <param name="license">Licenses to fill.</param>
		void FillLicensesWithExtraData(int itemId, string upn, string objectId, TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365UserLicense license);

		/// <summary>
		/// Launches Set-Full-Quota Background Thread
		/// </summary>
		/// <param name="packageId">Package id.</param>
		void StartSetFullQuotaTask(int packageId);

		/// <summary>
		/// Checks whether resource group for offers is reducible or not. 
		/// </summary>
		/// <param name="resourceGroup">Resource group</param>
		/// <param name="offerIds">Offers IDs</param>
		/// <returns>Status flag</returns>
		bool CheckMosOfferResourceGroup(string resourceGroup, IEnumerable<string> offerIds);

		/// <summary>
		/// Gets all offer resource groups.
		/// </summary>
		/// <returns>Offer resource group list.</returns>
		List<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365ResourceGroup> GetAllO365ResourceGroups();

		/// <summary>
		/// Gets o365 offer resource groups.
		/// </summary>
		/// <param name="offerId">Offer id.</param>
		/// <returns>Resource group list.</returns>
		List<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365ResourceGroup> GetO365OfferResourceGroups(string offerId);

		/// <summary>
		/// Saves o36 offer resource groups.
		/// </summary>
		/// <param name="offerId">Offer offerId.</param>
		/// <param name="resourceGroups">Resource groups.</param>
		void SaveO365ResourceGroups(string offerId, List<TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesO365.O365ResourceGroup> resourceGroups);

		/// <summary>
		/// Gets o365 health status
		/// </summary>
		/// <param name="itemId">Package id.</param>
		/// <returns></returns>
		O365Health GetHealth(int itemId);

		/// <summary>
		/// Gets last incident messages
		/// </summary>
		/// <param name="itemId">Package id.</param>
		/// <param name="incidentId">Incident id.</param>
		/// <returns>Messages tupple.</returns>
		TalleRexCoreCommonProvidersBaseMicrosoftOnlineServicesCommunicationService.Incident GetIncidentMessages(int itemId, string incidentId);

		/// <summary>
		/// Retrieves organization account from database.
		/// </summary>
		/// <param name="itemId">Organization item id.</param>
		/// <param name="accountId">Target account id.</param>
		/// <returns>Organization account.</returns>
		OrganizationUser GetAccount(int itemId, int accountId);

		/// <summary>
		/// Determines whether service settings has been initialized or not.
		/// </summary>
		/// <param name="serviceId">Service id.</param>
		/// <returns>Result</returns>
		bool IsExistsMsolServicesProperties(int serviceId = 0);

		/// <summary>
		/// Removes all MOS VPS with the same ip address.
		/// </summary>
		void DeleteMsolServicesProperties();

		/// <summary>
		/// Gets all Microsot Cloud Solutions from all VPN.
		/// </summary>
		/// <param name="userId">User id.</param>
		/// <returns>List of services.</returns>
		ServiceInfo[] GetAllMsolServices(int userId);

		/// <summary>
		/// Check if User need authentication
		/// with any of RequireSignIn, Enabled, Enforced property value.
		/// User must use multi-factor authentication when Enabled value is 1 or Enforced value is 1.
		/// </summary>
		/// <param name="userPrincipalName">User Principal Name</param>
		/// <returns>result: if true => (Can use Usage Location, IP Address and Device) else false</returns>
		bool IsMfaEnabled(string userPrincipalName);

		/// <summary>
		/// Update user Office field in EXO and local copy only
		/// </summary>
		/// <param name="org">Target organization</param>
		/// <param name="account">Repository user account</param>
		/// <param name="office">Office field value to see in EXO UI</param>
		void UpdateO365UserOffice(Organization org, ExchangeAccount account, string office);
	}
}
