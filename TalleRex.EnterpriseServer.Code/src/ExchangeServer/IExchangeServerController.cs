using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using TalleRex.Providers.Base.ResultObjects;
using Font = System.Drawing.Font;
using O365 = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using ExchangeMailboxRuleInstance = TalleRex.Providers.HostedSolution.ExchangeMailboxRuleInstance;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// Contract for hosted email organizations. Most members take itemId as the organization item id
/// and accountId as the exchange account id. Many int-returning members return a status code rather
/// than a count.
/// </summary>
public interface IExchangeServerController
{
    /// <summary>
    /// Returns exchange organizations as raw data set
    /// </summary>
    /// <param name="packageId">Space ID</param>
    /// <param name="recursive">Indicates whether to perform recursive search</param>
    /// <param name="startrow">Begin int</param>
    /// <param name="maximumrows">Offset int</param>
    /// <param name="filtercolumn">Search column name</param>
    /// <param name="filtervalue">Search value</param>
    /// <param name="sortColumn">Sort column name</param>
    /// <returns>Raw data set</returns>
    DataSet GetRawExchangeOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue,
        string sortColumn, int startRow, int maximumRows);

    /// <summary>
    /// Returns exchange organizations
    /// </summary>
    /// <param name="packageId">Space ID</param>
    /// <param name="recursive">Indicates whether to perform recursive search</param>
    /// <param name="startrow">Begin int</param>
    /// <param name="maximumrows">Offset int</param>
    /// <param name="filtercolumn">Search column name</param>
    /// <param name="filtervalue">Search value</param>
    /// <param name="sortColumn">Sort column name</param>
    /// <returns>Exchange organizations</returns>
    OrganizationsPaged GetExchangeOrganizationsPaged(int packageId, bool recursive, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows);

    /// <summary>
    /// Builds one spreadsheet row from rowData, one cell per value, starting at row index id.
    /// Graphics and Font are there for measuring text. rcInfo is an out list, so it is always
    /// assigned; callers can pass it to MergeColumnInfo or use it as columnInfo.
    /// </summary>
    Row SingleRowMultiLineCellValues(Graphics g, Font f, out List<double> rcInfo, uint id, params string[] rowData);

    /// <summary>
    /// Returns all exchange organizations for the specified space and for all its child spaces if recursive param is set to true
    /// </summary>
    /// <param name="packageId">Space ID</param>
    /// <param name="recursive">Indicates whether to perform recursive search</param>
    /// <returns>List of existing organizations</returns>
    List<Organization> GetExchangeOrganizations(int packageId, bool recursive);

    /// <summary>
    /// Returns all exchange organizations for the specified space and for all its child spaces if recursive param is set to true
    /// </summary>
    /// <param name="packageId">Space ID</param>
    /// <param name="recursive">Indicates whether to perform recursive search</param>
    /// <returns>List of existing organizations</returns>
    List<Organization> GetExchangeOrganizationsInternal(int packageId, bool recursive);

    /// <summary>
    /// Looks up the organization that owns the given login.
    /// </summary>
    Organization GetOrganizationByLogin(string login);

    /// <summary>
    /// Looks up the organization by the device's Guid rather than by item id.
    /// </summary>
    Organization GetOrganizationByDeviceGuid(Guid deviceGuid);

    /// <summary>
    /// Returns organization by ID from meta-base
    /// </summary>
    /// <param name="itemId">organization ID</param>
    /// <returns>Organization info</returns>
    Organization GetOrganization(int itemId, bool withLog = false);

    /// <summary>
    /// Returns organization statistics data for specified organization
    /// </summary>
    /// <param name="itemId">Organization ID in meta-base</param>
    /// <returns>data object containing organization statistics</returns>
    OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId);

    /// <summary>
    /// Returns organization statistics data for specified space
    /// </summary>
    /// <param name="itemId">Org ID</param>
    /// <returns>data object containing organization statistics</returns>
    OrganizationStatistics GetOrganizationStatistics(int itemId);

    /// <summary>
    /// Calculates disk space used by organization
    /// </summary>
    /// <param name="itemId">Org ID</param>
    /// <returns>Math int value</returns>
    int CalculateOrganizationDiskspace(int itemId);

    /// <summary>
    /// Non-public counterpart of CalculateOrganizationDiskspace that returns nothing. lockObject
    /// defaults to null, so callers that pass nothing supply no lock.
    /// </summary>
    void CalculateOrganizationDiskspaceInternal(int itemId, object lockObject = null);

    /// <summary>
    /// Deletes organization
    /// </summary>
    /// <param name="itemId">Org ID</param>
    /// <returns>Status int</returns>
    int DeleteOrganization(int itemId);

    /// <summary>
    /// Returns an Organization object that carries the storage limits, not a separate limits type.
    /// </summary>
    Organization GetOrganizationStorageLimits(int itemId);

    /// <summary>
    /// The three size thresholds are in kilobytes and keepDeletedItemsDays is in days.
    /// applyToMailboxes says whether existing mailboxes also get the new limits.
    /// </summary>
    int SetOrganizationStorageLimits(int itemId, int issueWarningKB, int prohibitSendKB,
        int prohibitSendReceiveKB, int keepDeletedItemsDays, bool applyToMailboxes);

    /// <summary>
    /// Unlike GetOrganization, withLog defaults to true here.
    /// </summary>
    ExchangeItemStatistics[] GetMailboxesStatistics(int itemId, bool withLog = true);

    /// <summary>
    /// Statistics for one account within the organization.
    /// </summary>
    ExchangeMailboxStatistics GetMailboxStatistics(int itemId, int accountId);

    /// <summary>
    /// Public folder counterpart of GetMailboxesStatistics. It has no withLog switch.
    /// </summary>
    ExchangeItemStatistics[] GetPublicFoldersStatistics(int itemId);

    /// <summary>
    /// Reads the organization's mobile device policy. SetActiveSyncPolicy writes the same fields as
    /// separate arguments.
    /// </summary>
    ExchangeActiveSyncPolicy GetActiveSyncPolicy(int itemId);

    /// <summary>
    /// Every policy field is passed separately, so callers must keep the argument order.
    /// maxAttachmentSizeKB is in kilobytes, inactivityLockMin in minutes and passwordExpirationDays
    /// in days.
    /// </summary>
    int SetActiveSyncPolicy(int itemId, bool allowNonProvisionableDevices, bool attachmentsEnabled,
        int maxAttachmentSizeKB, bool uncAccessEnabled, bool wssAccessEnabled, bool devicePasswordEnabled,
        bool alphanumericPasswordRequired, bool passwordRecoveryEnabled, bool deviceEncryptionEnabled,
        bool allowSimplePassword, int maxPasswordFailedAttempts, int minPasswordLength,
        int inactivityLockMin, int passwordExpirationDays, int passwordHistory, int refreshInterval);

    /// <summary>
    /// accountTypes is a string, unlike SearchAccountsByTypes, which also has an enum-array
    /// overload. organizationLocationId has no default here. populateEmailSecurity is off unless
    /// asked for.
    /// </summary>
    ExchangeAccountsPaged GetAccountsPaged(int itemId, string accountTypes, string filterColumn, string filterValue,
        string sortColumn, int startRow, int maximumRows, bool archiving, int organizationLocationId,
        bool populateEmailSecurity = false);

    /// <summary>
    /// Paged read that the name ties to the database. organizationLocationId defaults to -1.
    /// </summary>
    ExchangeAccountsPaged GetAccountsPagedFromDb(int itemId, string accountTypes, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows, bool archiving,
        int organizationLocationId = -1);

    /// <summary>
    /// loadAdData defaults to true. Passing false asks for the account list without the extra
    /// directory data.
    /// </summary>
    List<ExchangeAccount> GetAccounts(int itemId, ExchangeAccountType accountType, bool loadAdData = true);

    /// <summary>
    /// A null accountType leaves the count without a type filter.
    /// </summary>
    int GetAccountsCount(int itemId, ExchangeAccountType? accountType = null);

    /// <summary>
    /// Accounts of the organization that use the given mailbox plan.
    /// </summary>
    List<ExchangeAccount> GetExchangeAccountByMailboxPlanId(int itemId, int mailboxPlanId);

    /// <summary>
    /// Mailbox accounts of the organization.
    /// </summary>
    List<ExchangeAccount> GetExchangeMailboxes(int itemId);

    /// <summary>
    /// Each include flag adds one account kind to the search. userid is taken alongside itemId.
    /// </summary>
    List<ExchangeAccount> SearchAccounts(int itemId, int userid, bool includeMailboxes, bool includeSharedMailboxes,
        bool includeContacts, bool includeDistributionLists, bool includeRooms, bool includeEquipment,
        bool includeSecurityGroups, string filterColumn, string filterValue, string sortColumn);

    /// <summary>
    /// Typed overload. The string overload below takes the same types as text.
    /// </summary>
    List<ExchangeAccount> SearchAccountsByTypes(int itemId, ExchangeAccountType[] types,
        string filterColumn, string filterValue, string sortColumn);

    /// <summary>
    /// String form of the account types, matching the accountTypes parameter of GetAccountsPaged.
    /// </summary>
    List<ExchangeAccount> SearchAccountsByTypes(int itemId, string accountTypes,
        string filterColumn, string filterValue, string sortColumn);

    /// <summary>
    /// withLog defaults to false, the opposite of GetMailboxesStatistics.
    /// </summary>
    ExchangeAccount GetAccount(int itemId, int accountId, bool withLog = false);

    /// <summary>
    /// Looks up by account id alone, with no organization item id to scope it.
    /// </summary>
    ExchangeAccount GetAccountById(int accountId);

    /// <summary>
    /// Key is the directory object id, passed as a string.
    /// </summary>
    ExchangeAccount GetAccountByAzureObjectId(string azureObjectId);

    /// <summary>
    /// Single-result lookup by principal name. GetAccountsByAccountName returns every match for the
    /// same name.
    /// </summary>
    ExchangeAccount GetAccountByAccountName(string userPrincipalName);

    List<ExchangeAccount> GetAccountsByAccountName(string userPrincipalName);

    /// <summary>
    /// Scopes the principal name lookup to one organization.
    /// </summary>
    ExchangeAccount GetExchangeAccountByUpn(int itemId, string upn);

    /// <summary>
    /// Full account data by principal name. GetUserById is the same return type keyed by id.
    /// </summary>
    FullExchangeAccount GetUserByAccountName(string userPrincipalName);

    /// <summary>
    /// Lite form by principal name. The overload below has a NotDeleted prefix that separates it
    /// from this one.
    /// </summary>
    SimpleExchangeAccountLite GetSimpleExchangeAccountLite(string userPrincipalName);

    /// <summary>
    /// NotDeleted variant of the lookup above.
    /// </summary>
    SimpleExchangeAccountLite GetNotDeletedSimpleExchangeAccountLite(string userPrincipalName);

    /// <summary>
    /// Returns the non-lite SimpleExchangeAccount for the same NotDeleted lookup.
    /// </summary>
    SimpleExchangeAccount GetNotDeletedSimpleExchangeAccount(string userPrincipalName);

    /// <summary>
    /// Id-based counterpart of GetUserByAccountName.
    /// </summary>
    FullExchangeAccount GetUserById(int accountId);

    /// <summary>
    /// throwOnError defaults to false. Callers that need a failure raised must pass true.
    /// </summary>
    SimpleExchangeAccount GetSharedFoldersUserByAccountName(string userPrincipalName, bool throwOnError = false);

    /// <summary>
    /// Lookup by account name without an id. GetAccountByAccountNameInOrg adds the organization
    /// scope.
    /// </summary>
    ExchangeAccount GetAccountByAccountNameWoId(string accountName);

    /// <summary>
    /// Same lookup restricted to one organization.
    /// </summary>
    ExchangeAccount GetAccountByAccountNameInOrg(int itemId, string accountName);

    /// <summary>
    /// Checks the email and password pair inside one organization and returns a bool.
    /// </summary>
    bool CheckAccountCredentials(int itemId, string email, string password);

    /// <summary>
    /// Finds an account by its type together with its primary address.
    /// </summary>
    ExchangeAccount SearchAccount(ExchangeAccountType accountType, string primaryEmailAddress);

    /// <summary>
    /// Writes back the whole account object.
    /// </summary>
    void UpdateAccount(ExchangeAccount account);

    /// <summary>
    /// Overload keyed by principal name. The next overload takes the account object.
    /// </summary>
    void UpdateAccountStatus(string userPrincipalName, ExchangeAccountStatus status);

    /// <summary>
    /// Overload for callers that already hold the account object.
    /// </summary>
    void UpdateAccountStatus(ExchangeAccount account, ExchangeAccountStatus status);

    /// <summary>
    /// Derives one last-login time from the directory entries plus the single exchange entry.
    /// </summary>
    DateTime CalculateLastLoginTimeAd(OrganizationUserExtra[] usersWithLastLoginTimeAD,
        OrganizationUserExtra userWithLastLoginTimeExchange);

    /// <summary>
    /// Gets Office 365 licences for users
    /// </summary>
    /// <param name="users">'OrganizationUserExtra[]'users</param>
    /// <returns>Dictionary {AccountId, Licenses List}</returns>
    Dictionary<int, string> GetOffice365LicensesForUsers(OrganizationUserExtra[] users);

    /// <summary>
    /// Gets connector licences for users
    /// </summary>
    /// <param name="users">'OrganizationUserExtra[]'users</param>
    /// <returns>Dictionary {AccountId, Dictionary{string: code; string: value}}</returns>
    Dictionary<int, Dictionary<string,string>> GetConnectorLicensesForUsers(OrganizationUserExtra[] users);

    /// <summary>
    /// Returns the mailbox type of the user as text for report output.
    /// </summary>
    string DiscoverMailBoxType(OrganizationUserExtra user);

    /// <summary>
    /// Builds the subtotal label from a location name and its user count.
    /// </summary>
    string SubTotalString(string locationName, int locationUsersCount);

    /// <summary>
    /// Appends a total row to data and returns a uint row id, so callers should carry on from the
    /// returned value.
    /// </summary>
    uint AddTotalRow(Graphics g, Font f, uint rowId, string subTotalString,
        SheetData data);

    /// <summary>
    /// Get distribution lists that were created by service account for archiving. Such distribution lists don't have AccountType, hence
    /// they cannot be discovered in a different way.
    /// </summary>
    /// <param name="organizationItemId"></param>
    /// <returns></returns>
    List<KeyValuePair<string, List<DistributionListItem>>> GetDistributionListsReportData(int organizationItemId, string accountTypes);

    /// <summary>
    /// Returns the report file as bytes. The overload below takes a package, directory and file
    /// instead and returns nothing.
    /// </summary>
    byte[] GenerateDistributionListReport(int itemId, string accountTypes);

    /// <summary>
    /// Writes the report for the given package to a directory and file instead of returning the
    /// bytes.
    /// </summary>
    void GenerateDistributionListReport(int itemId, string accountTypes, int packageID, string directory, string file);

    /// <summary>
    /// Account counterpart of SingleRow. groupName is optional and defaults to null. rcInfo is
    /// always assigned as an out value.
    /// </summary>
    Row CreateExchangeAccountDataRow(Graphics g, Font f, out List<double> rcInfo, uint id,
        ExchangeAccount account, string groupName = null);

    /// <summary>
    /// Folds the per-column values in src into dst. dst is the list that is changed.
    /// </summary>
    void MergeColumnInfo(List<double> dst, List<double> src);

    /// <summary>
    /// Maps a column number to its spreadsheet column letter name.
    /// </summary>
    string GetExcelColumnName(int colNum);

    /// <summary>
    /// Builds one row from rowData, one cell per value. rcInfo is always assigned as an out value.
    /// </summary>
    Row SingleRow(Graphics g, Font f, out List<double> rcInfo, uint id, params string[] rowData);

    /// <summary>
    /// The unit defaults to Pixel, so measurements come back in pixels unless another unit is
    /// passed.
    /// </summary>
    Graphics GetSimpleGraphics(GraphicsUnit unit = GraphicsUnit.Pixel);

    /// <summary>
    /// The font used together with GetSimpleGraphics for measuring text.
    /// </summary>
    Font GetSimpleFont();

    // generate Excel styles (normal, date-time and bold)
    Stylesheet GenerateStylesheet();

    /// <summary>
    /// Returns all account email addresses
    /// </summary>
    /// <param name="itemId">space id</param>
    /// <param name="accountId">exchange account id</param>
    /// <returns>account email addresses</returns>
    ExchangeEmailAddress[] GetAccountEmailAddresses(int itemId, int accountId);

    /// <summary>
    /// Unlike GetAccountEmailAddresses, this takes no organization item id.
    /// </summary>
    void DeleteAccountEmailAddresses(int accountId, string[] emailAddresses);

    /// <summary>
    /// Returns all account domains
    /// </summary>
    /// <param name="itemId">space id</param>
    /// <returns>organization domains</returns>
    List<ExchangeDomainName> GetOrganizationDomains(int itemId);

    /// <summary>
    /// Links an existing domain, by domainId, to the organization as an accepted domain.
    /// </summary>
    int AddAcceptedDomain(int itemId, int domainId);

    /// <summary>
    /// Returns a host name for the organization as a string.
    /// </summary>
    string GetAutodiscoverRedirectServerFqdn(int itemId);

    /// <summary>
    /// Server details for the organization's item.
    /// </summary>
    ServerInfo GetServerInfo(int itemId);

    /// <summary>
    /// Switches an already accepted domain to the given ExchangeAcceptedDomainType.
    /// </summary>
    int ChangeAcceptedDomainType(int itemId, int domainId, ExchangeAcceptedDomainType domainType);

    /// <summary>
    /// Removes the domain given by domainId from the organization.
    /// </summary>
    int DeleteAuthoritativeDomain(int itemId, int domainId);

    #region Mailboxes

    /// <summary>
    /// Creates new mailbox
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Existing exchange account Id (if supplied user name and domain parameters will be ignored)</param>
    /// <param name="accountType">Account type</param>
    /// <param name="accountName">Existing account name (if supplied user name and domain parameters will be ignored)</param>
    /// <param name="displayName">User name</param>
    /// <param name="name">Mailbox name</param>
    /// <param name="domain">Mailbox domain</param>
    /// <param name="sendSetupInstructions">Indicates whether to send setup instructions by mail</param>
    /// <param name="setupInstructionMailAddress">Setup instructions mail address</param>
    /// <returns>Status</returns>
    int CreateMailbox(int itemId, int accountId, ExchangeAccountType accountType, string accountName,
        string displayName, string name, string domain, string password, bool sendSetupInstructions,
        string setupInstructionMailAddress, int mailboxPlanId, int archivedPlanId, string subscriberNumber,
        bool enableArchiving, bool isO365Account, string twoFactorProvider, int? deviceProfileOverride,
        string alternateEmailAddress = null, ImportInfo importInfo = null, bool sendWelcomeNewUserLetter = false,
        string emailWelcomeNewUserLetter = null);

    /// <summary>
    /// Review limits of new created account - shows what limits were changed.
    /// </summary>
    /// <param name="cntx"></param>
    /// <param name="packageId">Space ID</param>
    /// <param name="accountType"></param>
    /// <returns>Int bit mask result:
    /// ASSIGNED_DEFAULT_MAILBOX_PLAN
    /// ASSIGNED_DEFAULT_ARCHIVE_MAILBOX_PLAN
    /// PACKAGE_HAS_NO_QUOTA_LIMITS
    /// </returns>
    int CheckMailboxQuotas(PackageContext cntx, int itemId, ExchangeAccountType accountType, ExchangeMailboxPlan plan);

    /// <summary>
    /// Removes the mailbox from an account. Forwardings and archive are passed in by the caller;
    /// the Organization overload below takes neither.
    /// </summary>
    int DisableMailbox(int itemId, int accountId, List<ExchangeMailForwarding> forwardings, bool archive);

    /// <summary>
    /// Overload for callers that already hold both objects. It takes no forwardings or archive flag
    /// and returns no status.
    /// </summary>
    void DisableMailbox(Organization org, ExchangeAccount account);

    /// <summary>
    /// Downgrades "Exchange" account (not "ExchangeUser" nor "RDSUser")
    /// to a normal user account type.
    /// </summary>
    /// <param name="itemId">Organization item Id</param>
    /// <param name="accountId">Exchange account Id</param>
    void DowngradeExchangeAccount(int itemId, int accountId);

    /// <summary>
    /// Applies the forwarding list to the given account and organization objects.
    /// </summary>
    void SetEmailForwardings(int itemId, List<ExchangeMailForwarding> forwardings, ExchangeAccount account, Organization org);

    /// <summary>
    /// Overload without a batchName.
    /// </summary>
    int ExportMailBox(int itemId, int accountId, string path, bool isArchive);

    /// <summary>
    /// batchName groups export requests. IsExportMailboxCompleted takes the same batchName.
    /// </summary>
    int ExportMailBox(int itemId, string batchName, int accountId, string path, bool isArchive);

    /// <summary>
    /// requestId and requestQueue together identify one export request.
    /// </summary>
    ExchangeMailboxExportRequestStatistics GetMailBoxExportRequestStatistics(int itemId, Guid requestId, string requestQueue);

    /// <summary>
    /// Poll with the batchName that was passed to ExportMailBox.
    /// </summary>
    ExchangeMailboxExportRequest IsExportMailboxCompleted(int itemId, string batchName, ExchangeAccount account);

    /// <summary>
    /// Marks the mailbox as deleted. DeleteMailbox is a separate call.
    /// </summary>
    int SetDeletedMailbox(int itemId, int accountId);

    /// <summary>
    /// Deletes user mailbox
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <returns>Status</returns>
    int DeleteMailbox(int itemId, int accountId);

    /// <summary>
    /// Returns mailbox general settings
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <returns>Result</returns>
    ExchangeMailbox GetMailboxGeneralSettings(int itemId, int accountId);

    /// <summary>
    /// Bulk read for many principal names. It takes service ids rather than an organization item
    /// id.
    /// </summary>
    ExchangeMailbox[] GetMailboxesGeneralSettings(int exchangeServiceId, int organizationServiceId, string[] userPrincipalNames);

    /// <summary>
    /// Returns the subset of userPrincipalNames that already have mailboxes.
    /// </summary>
    string[] GetExistsMailboxes(int exchangeServiceId, int organizationServiceId, string[] userPrincipalNames);

    /// <summary>
    /// Updates mailbox general settings
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <param name="hideAddressBook">Hide from address book</param>
    /// <param name="disabled">Disable account</param>
    /// <returns>Status</returns>
    int SetMailboxGeneralSettings(int itemId, int accountId, bool hideAddressBook, bool disabled);

    /// <summary>
    /// Here the account is given as a string id, not an int accountId.
    /// </summary>
    void SetCalendarSettings(int itemId, string id, ExchangeMailboxCalendarSettings calendarSettings);

    /// <summary>
    /// Reads the settings by account name, not by accountId.
    /// </summary>
    ExchangeMailboxCalendarSettings GetExchangeMailboxCalendarSettings(int itemId, string accountName);

    /// <summary>
    /// Returns mailbox email addresses
    /// </summary>
    /// <param name="itemId">space id</param>
    /// <param name="accountId">exchange account id</param>
    /// <returns>account email addresses</returns>
    ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId);

    /// <summary>
    /// Adds new mailbox email address
    /// </summary>
    /// <param name="itemId">space id</param>
    /// <param name="accountId">exchange account id</param>
    /// <param name="emailAddress">email address to add</param>
    /// <returns>Status</returns>
    int AddMailboxEmailAddress(int itemId, int accountId, string emailAddress, bool enableUpdateTaskName = true, bool syncEmails = true);

    /// <summary>
    /// Syncs the account's addresses with its proxy addresses for the given organization.
    /// </summary>
    void UpdateEmailAddressesAndProxyAddress(Organization org, ExchangeAccount account);

    /// <summary>
    /// Sets mailbox primary email address
    /// </summary>
    /// <param name="itemId">space id</param>
    /// <param name="accountId">exchange account id</param>
    /// <param name="emailAddress">primary email address</param>
    /// <returns>Status</returns>
    int SetMailboxPrimaryEmailAddress(int itemId, int accountId, string emailAddress);

    /// <summary>
    /// Deletes specified account email addresses
    /// </summary>
    /// <param name="itemId">space id</param>
    /// <param name="accountId">exchange account id</param>
    /// <param name="emailAddresses">addresses to be deleted</param>
    /// <returns>Status</returns>
    int DeleteMailboxEmailAddresses(int itemId, int accountId, string[] emailAddresses);

    /// <summary>
    /// Returns mailbox mail flow settings
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <returns>Result</returns>
    ExchangeMailbox GetMailboxMailFlowSettings(int itemId, int accountId);

    /// <summary>
    /// Updates mailbox mail flow settings
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <param name="enableForwarding">Enable forwarding</param>
    /// <param name="forwardingAccountName">Forward to account</param>
    /// <param name="forwardToBoth">Deliver messages to both forwarding address and mailbox</param>
    /// <param name="sendOnBehalfAccounts">Send messages on behalf of accounts</param>
    /// <param name="acceptAccounts">Ignore message delivery restrictions for selected accounts</param>
    /// <param name="rejectAccounts">Ignore message delivery restrictions for selected accounts</param>
    /// <param name="requireSenderAuthentication">Require sender authentication</param>
    /// <returns>Status</returns>
    int SetMailboxMailFlowSettings(int itemId, int accountId,
        bool enableForwarding, string forwardingAccountName, bool forwardToBoth,
        string[] sendOnBehalfAccounts, string[] acceptAccounts, string[] rejectAccounts,
        bool requireSenderAuthentication);

    /// <summary>
    /// Single-account read. The next method reads many ids at once.
    /// </summary>
    ExchangeMailbox GetMailboxAdvancedSettings(int itemId, int accountId);
    /// <summary>
    /// Batch form. Results come back as an array.
    /// </summary>
    ExchangeMailbox[] GetMailboxAdvancedSettingsByIds(int itemId, int[] accountIds);

    /// <summary>
    /// pmmAllowed pairs with the action to apply.
    /// </summary>
    int SetMailboxManagerSettings(int itemId, int accountId, bool pmmAllowed, MailboxManagerActions action);

    /// <summary>
    /// Returns text. pmm, emailMode and signup change what is built. passwordResetUrl goes into the
    /// result.
    /// </summary>
    string GetMailboxSetupInstructions(int itemId, int accountId, bool pmm, bool emailMode, bool signup, string passwordResetUrl);

    /// <summary>
    /// to and cc are the recipients of the instructions.
    /// </summary>
    int SendMailboxSetupInstructions(int itemId, int accountId, bool signup, string to, string cc);

    /// <summary>
    /// Read side of SetMailboxPermissions.
    /// </summary>
    ExchangeMailbox GetMailboxPermissions(int itemId, int accountId);

    /// <summary>
    /// Calendar and contact permissions take account objects, while the other three take account
    /// names.
    /// </summary>
    int SetMailboxPermissions(int itemId, int accountId,
        string[] sendAsaccounts, string[] fullAccessAcounts, string[] onBehalfOfAccounts, ExchangeAccount[] calendarAccounts, ExchangeAccount[] contactAccounts);

    /// <summary>
    /// Read side of SetMailboxOutOfOffice.
    /// </summary>
    ExchangeOOO GetMailboxOutOfOffice(int itemId, int accountId);

    /// <summary>
    /// Writes the whole out-of-office object.
    /// </summary>
    int SetMailboxOutOfOffice(int itemId, int accountId, ExchangeOOO outOfOffice);

    /// <summary>
    /// accountTypeId is the account type as a raw int.
    /// </summary>
    int SetMailboxType(int itemId, int accountId, int accountTypeId);

    /// <summary>
    /// EnableArchiving goes with archivePlanId.
    /// </summary>
    int SetExchangeMailboxPlan(int itemId, int accountId, int mailboxPlanId, int archivePlanId,
        bool EnableArchiving);

    /// <summary>
    /// The archiving flag picks which plans are returned.
    /// </summary>
    List<ExchangeMailboxPlan> GetExchangeMailboxPlans(int itemId, bool archiving);

    /// <summary>
    /// Every organization, with no package filter.
    /// </summary>
    List<ExchangeOrganizationExt> GetAllExchangeOrganizations();

    /// <summary>
    /// Organizations that have an RDS collection.
    /// </summary>
    List<ExchangeOrganizationExt> GetExchangeOrganizationsWithRdsCollection();

    /// <summary>
    /// One plan by id within the organization.
    /// </summary>
    ExchangeMailboxPlan GetExchangeMailboxPlan(int itemID, int mailboxPlanId);

    /// <summary>
    /// Returns an int id or status for the new plan.
    /// </summary>
    int AddExchangeMailboxPlan(int itemID, ExchangeMailboxPlan mailboxPlan);

    /// <summary>
    /// Replaces the stored plan with the given object.
    /// </summary>
    int UpdateExchangeMailboxPlan(int itemID, ExchangeMailboxPlan mailboxPlan);

    /// <summary>
    /// Deletes one plan from the organization.
    /// </summary>
    int DeleteExchangeMailboxPlan(int itemID, int mailboxPlanId);

    /// <summary>
    /// Marks the plan as the organization's default.
    /// </summary>
    void SetOrganizationDefaultExchangeMailboxPlan(int itemId, int mailboxPlanId);

    /// <summary>
    /// Moves mailboxes from the source plan to the destination plan. No organization id is passed.
    /// </summary>
    void RestampMailboxes(int sourceMailboxPlanId, int destinationMailboxPlanId);

    /// <summary>
    /// Lists the organization's retention policy tags.
    /// </summary>
    List<ExchangeRetentionPolicyTag> GetExchangeRetentionPolicyTags(int itemId);

    /// <summary>
    /// One tag by id within the organization.
    /// </summary>
    ExchangeRetentionPolicyTag GetExchangeRetentionPolicyTag(int itemID, int tagId);

    /// <summary>
    /// Returns an IntResult rather than a bare status int.
    /// </summary>
    IntResult AddExchangeRetentionPolicyTag(int itemID, ExchangeRetentionPolicyTag tag);

    /// <summary>
    /// Returns a ResultObject rather than a status int.
    /// </summary>
    ResultObject UpdateExchangeRetentionPolicyTag(int itemID, ExchangeRetentionPolicyTag tag);

    /// <summary>
    /// Returns a ResultObject rather than a status int.
    /// </summary>
    ResultObject DeleteExchangeRetentionPolicyTag(int itemID, int tagId);

    /// <summary>
    /// Keyed by policyId, with no organization item id.
    /// </summary>
    List<ExchangeMailboxPlanRetentionPolicyTag> GetExchangeMailboxPlanRetentionPolicyTags(int policyId);

    /// <summary>
    /// Links a retention tag to a mailbox plan.
    /// </summary>
    IntResult AddExchangeMailboxPlanRetentionPolicyTag(int itemID, ExchangeMailboxPlanRetentionPolicyTag planTag);

    /// <summary>
    /// Removes the link given by planTagId from policyId.
    /// </summary>
    ResultObject DeleteExchangeMailboxPlanRetentionPolicyTag(int itemID, int policyId, int planTagId);
    #endregion

    #region Journaling
    /// <summary>
    /// Creates a contact used as a journaling target from a display name.
    /// </summary>
    int CreateJournalingContact(int itemId, string displayName);

    /// <summary>
    /// Counterpart of CreateJournalingContact.
    /// </summary>
    int DeleteJournalingContact(int itemId, int accountId);

    /// <summary>
    /// Send connector for the given account.
    /// </summary>
    ExchangeSendConnector GetSendConnector(int itemId, int accountId);

    /// <summary>
    /// maxMessageSize is a long. smartHosts lists the relay hosts.
    /// </summary>
    int SetSendConnector(int itemId, int accountId, string[] smartHosts, long maxMessageSize);

    /// <summary>
    /// scope sets which messages the rule covers.
    /// </summary>
    int SetExchangeAccountJournalingRuleId(int itemId, int accountId, int newExchangeJournalingRuleId, JournalingRuleScope scope);

    /// <summary>
    /// Read side of SetExchangeAccountJournalingRuleId.
    /// </summary>
    int GetExchangeAccountJournalingRuleId(int itemId, int accountId);
    #endregion

    #region EMAIL SIGNATURES

    /// <summary>
    /// Gets user signature settings
    /// </summary>
    EmailSignatureSettings GetExchangeAccountEmailSignatureSettings(int accountId, int itemId);

    /// <summary>
    /// Gets user signature settings form database (fast, without powershell)
    /// </summary>
    EmailSignatureSettings GetEmailSignatureSettings(int accountId);

    /// <summary>
    /// Sets email signature for a single user
    /// </summary>
    void SetExchangeAccountEmailSignature(int accountId, int emailSignatureId, int itemId, bool storeToDb = true);

    /// <summary>
    /// Get email signature ids for a single user
    /// </summary>
    ExchangeAccountSignatureIds GetExchangeAccountSignatureIds(int accountId, int itemId);

    /// <summary>
    /// Sets reply signature for a single user
    /// </summary>
    void SetExchangeAccountReplySignature(int accountId, int? replySignatureId, int itemId);

    /// <summary>
    /// Sets default email signature for a single user
    /// </summary>
    Task SetExchangeAccountDefaultSignature(int accountId, int? signatureId, int itemId);

    /// <summary>
    /// Sets account email and reply signatures ids
    /// </summary>
    Task SetExchangeAccountSignaturesAsync(int accountId, int? emailSignatureId, int? replySignatureId, int itemId);

    /// <summary>
    /// Argument order differs from the signature setters: the reply signature id comes first here.
    /// </summary>
    void UpdateReplySignature(int replySignatureId, int accountId, int orgItemId);

    /// <summary>
    /// Gets plain text and html for playground. Use database default signature unless signatureId argument is gt 0.
    /// Tuple(string plainText, string html)
    /// </summary>
    Tuple<string, string> GetExchangeAccountEmailSignatureText(int accountId, int itemId, int signatureId);

    /// <summary>
    /// Overload that takes the settings and signature objects directly instead of ids. It returns
    /// the same plainText and html pair.
    /// </summary>
    Tuple<string, string> GetExchangeAccountEmailSignatureText(OrganizationUser userSettings,
        EmailSignature signature, string accountPrimaryEmailAddress);

    /// <summary>
    /// Update signatures of all users of organization
    /// </summary>
    /// <param name="itemId">Virtual Datacenter ID</param> 
    /// <param name="isSetupToDefault">True if called during setup, when replySignature can be 0 or not exist in DB</param>
    void UpdateOrganizationEmailSignatures(int itemId, bool isSetupToDefault = false);

    /// <summary>
    /// Full rule object for the account, next to the id-only read in the Journaling region.
    /// </summary>
    JournalingEmailRule GetExchangeAccountJournalingRule(int itemId, int accountId);

    #endregion

    #region Contacts
    /// <summary>
    /// Creates a new contact
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="displayName">Display name</param>
    /// <param name="name">Mailbox name</param>
    /// <returns>Status</returns>
    int CreateContact(int itemId, string displayName, string email, ImportInfo importInfo = null);

    /// <summary>
    /// Deletes mailbox contact
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <returns>Status</returns>
    int DeleteContact(int itemId, int accountId);

    /// <summary>
    /// Returns mailbox general settings
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <returns>Result</returns>
    ExchangeContact GetContactGeneralSettings(int itemId, int accountId);

    /// <summary>
    /// Updates mailbox general settings
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <param name="displayName">Display name</param>
    /// <param name="emailAddress">Email address outside Exchange organization</param>
    /// <param name="hideAddressBook">Hide from address book</param>
    /// <returns>Status</returns>
    int SetContactGeneralSettings(int itemId, int accountId, string displayName, string emailAddress,
        bool hideAddressBook, string firstName, string initials, string lastName, string address, string city, string state
            , string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName
            , string businessPhone, string fax, string homePhone, string mobilePhone
            , string pager, string webPage, string notes, int useMapiRichTextFormat);

    /// <summary>
    /// Returns contact mail flow settings
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <returns>Result</returns>
    ExchangeContact GetContactMailFlowSettings(int itemId, int accountId);

    /// <summary>
    /// Updates contact mail flow settings
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <param name="acceptAccounts">Ignore message delivery restrictions for selected accounts</param>
    /// <param name="rejectAccounts">Ignore message delivery restrictions for selected accounts</param>
    /// <param name="requireSenderAuthentication">Require sender authentication</param>
    /// <returns>Status</returns>
    int SetContactMailFlowSettings(int itemId, int accountId, string[] acceptAccounts,
        string[] rejectAccounts, bool requireSenderAuthentication);
    #endregion

    #region Distribution Lists
    /// <summary>
    /// Creates a new distribution list
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="displayName">Display name</param>
    /// <param name="name">Mailbox name</param>
    /// <returns></returns>
    int CreateDistributionList(int itemId, string displayName, string name,
        string domain, int[] managerId, ImportInfo importInfo = null);

    /// <summary>
    /// Deletes distribution list
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <returns>Status</returns>
    int DeleteDistributionList(int itemId, int accountId);

    /// <summary>
    /// Returns distribution list general settings
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <returns>Result</returns>
    ExchangeDistributionList GetDistributionListGeneralSettings(int itemId, int accountId);

    /// <summary>
    /// managerAccounts and memberAccounts are account names. organizationLocationId has no default
    /// here.
    /// </summary>
    int SetDistributionListGeneralSettings(int itemId, int accountId, string displayName,
        bool hideAddressBook, string[] managerAccounts, string[] memberAccounts,
        string notes, int organizationLocationId);

    /// <summary>
    /// Returns distribution list mail flow settings
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account name</param>
    /// <returns>Result</returns>
    ExchangeDistributionList GetDistributionListMailFlowSettings(int itemId, int accountId);

    /// <summary>
    /// acceptAccounts and rejectAccounts are account names.
    /// </summary>
    int SetDistributionListMailFlowSettings(int itemId, int accountId,
        string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication);

    /// <summary>
    /// Returns account email addresses
    /// </summary>
    /// <param name="itemId">space id</param>
    /// <param name="accountId">exchange account id</param>
    /// <returns>account email addresses</returns>
    ExchangeEmailAddress[] GetDistributionListEmailAddresses(int itemId, int accountId);

    /// <summary>
    /// Adds new account email address
    /// </summary>
    /// <param name="itemId">space id</param>
    /// <param name="accountId">exchange account id</param>
    /// <param name="emailAddress">email address to add</param>
    /// <returns>Status</returns>
    int AddDistributionListEmailAddress(int itemId, int accountId, string emailAddress);

    /// <summary>
    /// Sets account primary email address
    /// </summary>
    /// <param name="itemId">space id</param>
    /// <param name="accountId">exchange account id</param>
    /// <param name="emailAddress">primary email address</param>
    /// <returns>Status</returns>
    int SetDistributionListPrimaryEmailAddress(int itemId, int accountId, string emailAddress);

    /// <summary>
    /// Deletes specified account email addresses
    /// </summary>
    /// <param name="itemId">space id</param>
    /// <param name="accountId">exchange account id</param>
    /// <param name="emailAddresses">addresses to be deleted</param>
    /// <returns>Status</returns>
    int DeleteDistributionListEmailAddresses(int itemId, int accountId, string[] emailAddresses);

    /// <summary>
    /// Returns a ResultObject rather than a status int.
    /// </summary>
    ResultObject SetDistributionListPermissions(int itemId, int accountId,
        string[] sendAsAccounts, string[] sendOnBehalfAccounts);

    /// <summary>
    /// Read side of SetDistributionListPermissions.
    /// </summary>
    ExchangeDistributionListResult GetDistributionListPermissions(int itemId, int accountId);

    /// <summary>
    /// Lists every distribution list that has the account as a member.
    /// </summary>
    ExchangeAccount[] GetDistributionListsByMember(int itemId, int accountId);

    /// <summary>
    /// The list is named, not identified by id.
    /// </summary>
    int AddDistributionListMember(int itemId, string distributionListName, int memberId);

    /// <summary>
    /// Counterpart of AddDistributionListMember. It also takes the list by name.
    /// </summary>
    int DeleteDistributionListMember(int itemId, string distributionListName, int memberId);

    #endregion

    #region Public Folders
    /// <summary>
    /// Creates a new public folder
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="folderName">Folder path</param>
    /// <param name="mailEnabled">Mail enabled public folder</param>
    /// <param name="name">Email address name</param>
    /// <param name="domain">Email address domain</param>
    /// <returns>Status</returns>
    int CreatePublicFolder(int itemId, string parentFolder, string folderName,
        bool mailEnabled, string name, string domain);

    /// <summary>
    /// Deletes multiply public folders
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountIds">Account Id</param>
    /// <returns>Status</returns>
    int DeletePublicFolders(int itemId, int[] accountIds);

    /// <summary>
    /// Deletes a public folder
    /// </summary>
    /// <param name="itemId">Organization ID</param>
    /// <param name="accountId">Account Id</param>
    /// <returns>Status</returns>
    int DeletePublicFolder(int itemId, int accountId);

    /// <summary>
    /// name and domain form the folder's address.
    /// </summary>
    int EnableMailPublicFolder(int itemId, int accountId, string name, string domain);

    /// <summary>
    /// Counterpart of EnableMailPublicFolder.
    /// </summary>
    int DisableMailPublicFolder(int itemId, int accountId);

    /// <summary>
    /// Read side of SetPublicFolderGeneralSettings.
    /// </summary>
    ExchangePublicFolder GetPublicFolderGeneralSettings(int itemId, int accountId);

    /// <summary>
    /// newName renames the folder. accounts are passed as full objects.
    /// </summary>
    int SetPublicFolderGeneralSettings(int itemId, int accountId, string newName,
        bool hideAddressBook, ExchangeAccount[] accounts);

    /// <summary>
    /// Read side of SetPublicFolderMailFlowSettings.
    /// </summary>
    ExchangePublicFolder GetPublicFolderMailFlowSettings(int itemId, int accountId);

    /// <summary>
    /// Same shape as the contact and distribution list mail flow setters.
    /// </summary>
    int SetPublicFolderMailFlowSettings(int itemId, int accountId, string[] acceptAccounts,
        string[] rejectAccounts, bool requireSenderAuthentication);

    /// <summary>
    /// Public folder counterpart of the mailbox address calls.
    /// </summary>
    ExchangeEmailAddress[] GetPublicFolderEmailAddresses(int itemId, int accountId);

    int AddPublicFolderEmailAddress(int itemId, int accountId, string emailAddress);

    int SetPublicFolderPrimaryEmailAddress(int itemId, int accountId, string emailAddress);

    int DeletePublicFolderEmailAddresses(int itemId, int accountId, string[] emailAddresses);


    #endregion

    #region Organization root public folder
    /// <summary>
    /// Returns a string, not a status int.
    /// </summary>
    string CreateOrganizationRootPublicFolder(int itemId);

    /// <summary>
    /// Returns a string, not a status int.
    /// </summary>
    string SetDefaultPublicFolderMailbox(int itemId);
    #endregion

    #region Service Items
    /// <summary>
    /// Resolves a proxy from a pair of service ids.
    /// </summary>
    ServiceProviderProxy GetServiceProvider(int exchangeServiceId, int organizationServiceId);

    /// <summary>
    /// Typed proxy for the same pair of service ids.
    /// </summary>
    ExchangeServerProxy GetExchangeServer(int exchangeServiceId, int organizationServiceId);

    /// <summary>
    /// Same signature as GetServiceProvider.
    /// </summary>
    ServiceProviderProxy GetExchangeServiceProvider(int exchangeServiceId, int organizationServiceId);

    /// <summary>
    /// Checks one package for an exchange service.
    /// </summary>
    bool CheckIfExchangeServiceExist(int packageId);
    #endregion

    #region ExchangeMobileDevice

    /// <summary>
    /// Every device of one account.
    /// </summary>
    ExchangeMobileDevice[] GetMobileDevices(int itemId, int accountId);

    /// <summary>
    /// Addressed by device string id, not by account.
    /// </summary>
    ExchangeMobileDevice GetMobileDevice(int itemId, string deviceId);

    /// <summary>
    /// Takes the same deviceId as GetMobileDevice.
    /// </summary>
    void WipeDataFromDevice(int itemId, string deviceId);

    /// <summary>
    /// Counterpart of WipeDataFromDevice.
    /// </summary>
    void CancelRemoteWipeRequest(int itemId, string deviceId);

    /// <summary>
    /// Removes the device record for that deviceId.
    /// </summary>
    void RemoveDevice(int itemId, string deviceId);

    #endregion

    #region Exchange Disclaimers

    /// <summary>
    /// Returns the new disclaimer's id or a status.
    /// </summary>
    int AddExchangeDisclaimer(int itemId, ExchangeDisclaimer disclaimer);

    /// <summary>
    /// Synchronous update. The Task-returning UpdateExchangeServerDisclaimer takes the organization
    /// item id.
    /// </summary>
    void UpdateExchangeDisclaimer(int itemId, ExchangeDisclaimer disclaimer);

    /// <summary>
    /// Asynchronous, so callers must await the Task.
    /// </summary>
    Task UpdateExchangeServerDisclaimer(int orgItemId, ExchangeDisclaimer disclaimer);

    /// <summary>
    /// Asynchronous counterpart of AddExchangeDisclaimer.
    /// </summary>
    Task AddExchangeServerDisclaimer(int orgItemId, ExchangeDisclaimer disclaimer);

    /// <summary>
    /// Deletes one disclaimer by id within the organization.
    /// </summary>
    void DeleteExchangeDisclaimer(int itemId, int exchangeDisclaimerId);

    /// <summary>
    /// One disclaimer by id within the organization.
    /// </summary>
    ExchangeDisclaimer GetExchangeDisclaimer(int itemId, int exchangeDisclaimerId);

    /// <summary>
    /// Every disclaimer of the organization.
    /// </summary>
    List<ExchangeDisclaimer> GetExchangeDisclaimers(int itemId);

    /// <summary>
    /// Links one account to a disclaimer id.
    /// </summary>
    int SetExchangeAccountDisclaimerId(int itemId, int accountID, int newExchangeDisclaimerId);

    /// <summary>
    /// Read side of SetExchangeAccountDisclaimerId.
    /// </summary>
    int GetExchangeAccountDisclaimerId(int itemId, int AccountID);

    #endregion

    #region Pictures

    /// <summary>
    /// The picture is raw bytes. Returns a ResultObject rather than a status int.
    /// </summary>
    ResultObject SetPicture(int itemId, int accountID, byte[] picture);

    /// <summary>
    /// The bytes come back wrapped in BytesResult.
    /// </summary>
    BytesResult GetPicture(int itemId, int accountID);

    #endregion

    #region Exchange Mailbox Rules
    /// <summary>
    /// itemId is nullable, so the rule lists below can be read without an organization.
    /// </summary>
    List<ExchangeMailboxRule> GetExchangeMailboxRules(int? itemId);

    /// <summary>
    /// Gets the count of all enabled global rules (created for each organization)
    /// </summary>
    /// <returns>count</returns>
    int GetExchangeMailboxGlobalRulesCount();

    /// <summary>
    /// Same nullable itemId as GetExchangeMailboxRules.
    /// </summary>
    int GetExchangeMailboxOrgRulesCount(int? itemId);

    /// <summary>
    /// Rules linked to one account.
    /// </summary>
    List<ExchangeMailboxRuleInstance> GetExchangeMailboxAssociatedRules(int accountId);

    /// <summary>
    /// logError defaults to true.
    /// </summary>
    int AssociateExchangeMailboxRules(int accountId, int ruleId, bool logError = true);

    /// <summary>
    /// Batch form of the same link.
    /// </summary>
    int AssociateExchangeMailboxRules(int accountId, int[] ruleIds, bool logError = true);

    /// <summary>
    /// Rules are named by identity strings here, not by int ids.
    /// </summary>
    int DissociateExchangeMailboxRules(int accountId, params string[] ruleIdentities);

    /// <summary>
    /// Nullable itemId, as in the other rule reads.
    /// </summary>
    ExchangeMailboxRule GetExchangeMailboxRule(int? itemId, int mailboxRuleId);

    /// <summary>
    /// Returns the new rule's id or a status.
    /// </summary>
    int AddExchangeMailboxRule(ExchangeMailboxRule mailboxRule);

    /// <summary>
    /// Replaces the stored rule with the given object.
    /// </summary>
    int UpdateExchangeMailboxRule(ExchangeMailboxRule mailboxRule);

    /// <summary>
    /// Creates a per-account copy of the rule.
    /// </summary>
    int CreateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId);

    /// <summary>
    /// identity names the existing instance to update.
    /// </summary>
    int UpdateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId, string identity);

    /// <summary>
    /// Read by account and identity.
    /// </summary>
    ExchangeMailboxRule GetExchangeMailboxRuleInstance(int accountId, string identity);

    /// <summary>
    /// Deletes a rule by id alone.
    /// </summary>
    int DeleteExchangeMailboxRule(int mailboxRuleId);

    /// <summary>
    /// moveUp picks the direction.
    /// </summary>
    int MoveExchangeMailboxRule(int accountId, string identity, bool moveUp);

    /// <summary>
    /// Classifications available to the organization.
    /// </summary>
    MailboxrRuleMessageClassification[] GetMessageClassification(int itemId);

    /// <summary>
    /// A null itemId is accepted.
    /// </summary>
    void MailboxRuleApplyToAll(int ruleId, int? itemId);
    /// <summary>
    /// Counterpart of MailboxRuleApplyToAll.
    /// </summary>
    void MailboxRuleRemoveFromAll(int ruleId, int? itemId);

    /// <summary>
    /// Returns a bool, unlike the int status of the rule setters.
    /// </summary>
    bool EnableMailboxRule(int accountId, string identity);

    /// <summary>
    /// Counterpart of EnableMailboxRule.
    /// </summary>
    bool DisableMailboxRule(int accountId, string identity);

    /// <summary>
    /// Sets the automatic flag of one rule.
    /// </summary>
    void SetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value);

    #endregion

    #region Sender based routing

    /// <summary>
    /// Select Sender Based Route for particular domain
    /// </summary>
    /// <param name="domainId">domain Id from Domains table</param>
    /// <returns>SenderBasedRoute</returns>
    SenderBasedRoute GetSbrForDomain(int domainId);

    /// <summary>
    /// Apply Sender Based Route to particular Domain
    /// </summary>
    /// <param name="domainId"></param>
    /// <param name="routeId"></param>
    /// <param name="checkQuota">Check 'OrganizationSbrEnabled' quota</param>
    /// <returns></returns>
    int SetSbrForDomain(int domainId, int routeId, bool checkQuota = true);

    /// <summary>
    /// Remove Sender Based Route Id from particular domain
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="domainId"></param>
    void DeleteSbrFromDomain(int itemId, int domainId);

    /// <summary>
    /// Checks if Sender Based Route servier (aka Hosted Agent service name) is installed in selected service
    /// </summary>
    /// <param name="exchangeServiceId"></param>
    /// <returns></returns>
    bool IsSbrInstalled(int exchangeServiceId);

    /// <summary>
    /// Installs Sender Based Routing dll, API and configurartion files
    /// </summary>
    /// <param name="ExchangeServiceId"></param>
    /// <param name="esUrl"></param>
    /// <param name="apiKey"></param>
    /// <param name="logLevel"></param>
    /// <param name="refreshInterval"></param>
    void InstallSbrDll(int exchangeServiceId, string esUrl, string apiKey, int logLevel, int refreshInterval);

    /// <summary>
    /// Counterpart of InstallSbrDll.
    /// </summary>
    void UninstallSbrDll(int exchangeServiceId);

    /// <summary>
    /// Applies Sender Based Route to all domains needing particular route
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="routeId"></param>
    void UpdateSbrsOfEmailRoute(int packageId, int routeId);

    /// <summary>
    /// Addresses configured for the service.
    /// </summary>
    string[] GetSbrAddresses(int exchangeServiceId);

    #endregion Sender based routing

    #region Exchange External Logins
    /// <summary>
    /// Identity string for the login type.
    /// </summary>
    string GetExternalLoginIdentity(ExternalLoginType type, int accountId);

    /// <summary>
    /// Links the identity for that login type to the account.
    /// </summary>
    void AssociateExternalLogin(ExternalLoginType type, int accountId, string identity);

    /// <summary>
    /// Counterpart of AssociateExternalLogin.
    /// </summary>
    void DissociateExternalLogin(ExternalLoginType type, int accountId);

    /// <summary>
    /// Returns null when no account is found, as the nullable return allows.
    /// </summary>
    int? GetExchangeAccountIdByExternalIdentity(ExternalLoginType type, string identity);

    /// <summary>
    /// Full account for the identity.
    /// </summary>
    FullExchangeAccount GetExchangeAccountByExternalIdentity(ExternalLoginType type, string identity);

    #endregion Exchange External Logins   
       
    #region Exchange Dynamic Distribution Groups    
    /// <summary>
    /// Checks one recipient identity within the organization.
    /// </summary>
    bool CheckRecipientExist(int itemId, string identity);

    /// <summary>
    /// The organization's dynamic groups.
    /// </summary>
    List<ExchangeDynamicDistributionGroup> GetDynamicDistributionGroups(int itemId);

    /// <summary>
    /// Returns the new group's identity string.
    /// </summary>
    string CreateDynamicDistributionGroup(int itemId, ExchangeDynamicDistributionGroup group);

    /// <summary>
    /// Returns a bool rather than a status int.
    /// </summary>
    bool UpdateDynamicDistributionGroup(int itemId, ExchangeDynamicDistributionGroup group);

    /// <summary>
    /// Reads the group by identity.
    /// </summary>
    ExchangeDynamicDistributionGroup GetDynamicDistributionGroup(int itemId, string identity);

    /// <summary>
    /// Returns a bool rather than a status int.
    /// </summary>
    bool RemoveDynamicDistributionGroup(int itemId, string identity);

    /// <summary>
    /// Each aspect of a dynamic group below has its own get and update pair, keyed by identity.
    /// </summary>
    ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity);

    /// <summary>
    /// Writes only the mail tip part of the group.
    /// </summary>
    bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeDynamicDistributionGroupMailTip group);

    /// <summary>
    /// Read side of the delivery management update.
    /// </summary>
    ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity);

    /// <summary>
    /// Writes only the delivery management part of the group.
    /// </summary>
    bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeDynamicDistributionGroupDeliveryManagement group);

    /// <summary>
    /// Read side of the delegation update.
    /// </summary>
    ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity);

    /// <summary>
    /// Writes only the delegation part of the group.
    /// </summary>
    bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeDynamicDistributionGroupDelegation group);

    /// <summary>
    /// Read side of the message approval update.
    /// </summary>
    ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity);

    /// <summary>
    /// Writes only the message approval part of the group.
    /// </summary>
    bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeDynamicDistributionGroupMessageApproval group);

    /// <summary>
    /// Read side of the email options update.
    /// </summary>
    ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity);

    /// <summary>
    /// Writes only the email options part of the group.
    /// </summary>
    bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeDynamicDistributionGroupEmailOptions group);
    #endregion

    #region Exchange Disk Space
    /// <summary>
    /// The out value reports how long getting archive-enabled mailboxes took. licenses is passed in
    /// by the caller.
    /// </summary>
    List<MailboxesSpaceReportItemModel> GetExchangeMailboxesSpaceReport(int organizationId, bool exchangeOnlineExists, List<O365.O365UserLicense> licenses, out long getArchiveEnabledMailboxesTime);

    /// <summary>
    /// Takes rows already converted by ConvertMailboxesSpaceItemsToExcelFormatted.
    /// </summary>
    byte[] GenerateMailboxesSpaceReportFile(List<MailboxesSpaceReportItemExcelModel> reportData);

    /// <summary>
    /// Converts model items to the excel model.
    /// </summary>
    List<MailboxesSpaceReportItemExcelModel> ConvertMailboxesSpaceItemsToExcelFormatted(
        List<MailboxesSpaceReportItemModel> reportData);
    #endregion

    #region Exchange Transport Rule
    /// <summary>
    /// getOnlyBasicInfo defaults to true for lists.
    /// </summary>
    List<ExchangeTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true);

    /// <summary>
    /// Unlike the list call, getOnlyBasicInfo defaults to false here.
    /// </summary>
    ExchangeTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false);

    /// <summary>
    /// Returns the new rule's identity string.
    /// </summary>
    string CreateTransportRule(int itemId, ExchangeTransportRule rule);

    /// <summary>
    /// Returns a bool rather than a status int.
    /// </summary>
    bool UpdateTransportRule(int itemId, ExchangeTransportRule rule);

    /// <summary>
    /// Removes the rule with that identity.
    /// </summary>
    bool RemoveTransportRule(int itemId, string identity);

    /// <summary>
    /// Returns a bool rather than a status int.
    /// </summary>
    bool EnableTransportRule(int itemId, string identity);

    /// <summary>
    /// Counterpart of EnableTransportRule.
    /// </summary>
    bool DisableTransportRule(int itemId, string identity);

    /// <summary>
    /// moveDown picks the direction. MoveExchangeMailboxRule uses moveUp instead.
    /// </summary>
    bool MoveTransportRule(int itemId, string identity, bool moveDown);
    #endregion

    #region Exchange RMS Template
    /// <summary>
    /// RMS templates of the organization.
    /// </summary>
    List<ExchangeRMSTemplate> GetRMSTemplate(int itemId);
    #endregion


    #region Exchange OME Configuration
    /// <summary>
    /// OME configuration of the organization.
    /// </summary>
    List<ExchangeOMEConfiguration> GetOMEConfiguration(int itemId);
    #endregion

    #region Exchange DataClassification
    /// <summary>
    /// Data classifications of the organization.
    /// </summary>
    List<ExchangeDataClassification> GetDataClassification(int itemId);
    #endregion

    #region Exchange Outbound Connector
    /// <summary>
    /// Outbound connectors of the organization.
    /// </summary>
    List<ExchangeOutboundConnector> GetOutboundConnector(int itemId);
    #endregion

    #region Email Security

    /// <summary>
    /// Same arguments as the BackgroundTask variant below.
    /// </summary>
    void SetEmailSecurityForMultipleUsers(int itemId, List<int> accountIds, bool security, bool restoreDailyJournalEmailState = false);

    /// <summary>
    /// Background form of SetEmailSecurityForMultipleUsers.
    /// </summary>
    void SetEmailSecurityForMultipleUsersBackgroundTask(int itemId, List<int> accountIds, bool security, bool restoreDailyJournalEmailState = false);

    /// <summary>
    /// Enables email security for user
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="accountId"></param>
    /// <returns>
    /// ErrorCodes.EMAIL_SECURITY_ALREADY_ENABLED_FOR_SOME_USERS - already enabled
    /// ErrorCodes.DAILY_JOURNAL_EMAIL_HAD_TO_BE_DISABLED - daily journal email was disabled because email security was changed to enabled
    /// ErrorCodes.EMAIL_SECURITY_FOR_A_CONTACT_HAS_BEEN_ENABLED - warning - cannot enable daily journal email for contacts, but email security can be enabled
    /// </returns>
    int SetEmailSecurity(int itemId, int accountId, bool security, bool restoreDailyJournalEmailState = false);

    /// <summary>
    /// Bool read of the email security state.
    /// </summary>
    bool IsEmailSecurityEnabled(int itemId, int accountId);

    /// <summary>
    /// frequency goes with enabled.
    /// </summary>
    void SetDailyJournalEmailForMultipleUsers(int itemId, List<int> accountIds, bool enabled,
        EmailSecurityRecipientProtectionReportFrequencyEnum frequency);

    /// <summary>
    /// Background form of SetDailyJournalEmailForMultipleUsers.
    /// </summary>
    void SetDailyJournalEmailForMultipleUsersBackgroundTask(int itemId, List<int> accountIds, bool enabled,
        EmailSecurityRecipientProtectionReportFrequencyEnum frequency);

    /// <summary>
    /// frequency sets the report schedule.
    /// </summary>
    int EnableDailyJournalEmail(int itemId, int accountId, EmailSecurityRecipientProtectionReportFrequencyEnum frequency);
    /// <summary>
    /// Overload without errorAsWarning.
    /// </summary>
    int DisableDailyJournalEmail(int itemId, int accountId);

    /// <summary>
    /// Disables daily journal email with ability to select which errors are returned as error and which as warnings.
    /// </summary>
    /// <param name="itemId">organization item id</param>
    /// <param name="accountId">exchange account id</param>
    /// <param name="errorAsWarning">if true - then email security disabled error will be returned as warning</param>
    /// <returns></returns>
    int DisableDailyJournalEmail(int itemId, int accountId, bool errorAsWarning);

    /// <summary>
    /// Checks if daily journal email messages are enabled for user. By default return value
    /// is written to database when it's changed, but for several users at a time return value is taken from powershell
    /// unless dbCheckOnly argument is set to true. This is because sometimes Exchange powershell fails for unknown reason 
    /// and background task set return value in database.
    /// </summary>
    /// <param name="itemId">Organization item id</param>
    /// <param name="accountId">Exchange account id</param>
    /// <param name="dbCheckOnly">If true - get data from database</param>
    /// <returns>True if enabled</returns>
    bool IsDailyJournalEmailEnabled(int itemId, int accountId, bool dbCheckOnly = false);

    /// <summary>
    /// Report for one account.
    /// </summary>
    EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, int accountId);
    #endregion

    #region Excel Report operations
    /// <summary>
    /// Creates an OpenXML Excel file with the specified dataset and header. Returns the Excel file as a byte array.
    /// </summary>
    /// <param name="data">A SheetData object containing Excel rows to serialize</param>
    /// <param name="headerRow">A Row object representing a header row of the Excel file</param>
    /// <param name="columnInfo">An array of floating-point widths of the Excel file columns</param>
    /// <param name="dataFile">A path to a temporary 'dataset' file</param>
    /// <param name="headerRow2">A row object representing a second-level header row of the Excel file. Used for mergin two adjacent cells of the header.</param>
    /// <returns>An Excel file represented as a byte array</returns>
    byte[] GenerateExcelReportGeneral(string sheetName, Row headerRow, Row[] dataRows, List<double> columnInfo,
    Row headerRow2 = null, bool? skipDefaultHeaderFormatting = null);

    /// <summary>
    /// Overload taking several sheets.
    /// </summary>
    byte[] GenerateExcelReportGeneral(List<GenerateExcelReportGeneralSheetModel> sheetsData);

    #region User Related 
    /// <summary>
    /// rowId is passed by ref, so the caller's counter may change.
    /// </summary>
    Row GenerateUsersListTotalRow(ref uint rowId, Graphics g, Font f, string subTotalString);

    /// <summary>
    /// The three exists flags default to true. includeBaseReportStatistics defaults to false.
    /// </summary>
    string[] GenerateUserReportHeaderData(int itemId, bool includeBaseReportStatistics = false,
        bool exchangeOnPremiseExists = true, bool exchangeOnlineExists = true, bool extraOnlineExists = true);

    /// <summary>
    /// Creates an Excel sheet row containing a header of users list file report
    /// </summary>
    /// <param name="rowId">Id of the current Excel sheet row (must be incremented after each serialized row)</param>
    /// <param name="g">The Graphics object used to measure the strings being written into the Excel Sheet</param>
    /// <param name="f">The Font being used by the graphics object to measure strings</param>
    /// <param name="itemId">Organization/VDC Item Id</param>
    /// <param name="includeBaseReportStatistics">Include base report statistics header data</param>
    /// <returns>An OpenXML <paramref name="Row"/> (a row with a header)</returns>
    Row GenerateUsersListFileHeaderRow(ref uint rowId, Graphics g, Font f, out List<double> columnInfo, int itemId,
        bool includeBaseReportStatistics = false, bool exchangeOnPremiseExists = true,
        bool exchangeOnlineExists = true, bool extraOnlineExists = true);

    /// <summary>
    /// Creates an Excel sheet row containing a header of Check Web site pointer
    /// </summary>
    Row GenerateCheckWebSitePointersHeaderRow(ref uint rowId, Graphics g, Font f, out List<double> columnInfo);

    /// <summary>
    /// Returns rows of cell strings.
    /// </summary>
    List<List<string>> ImportExcelReport(byte[] report);

    /// <summary>
    /// Generates users report data rows based on a OrganizationUserExtra object.
    /// </summary>
    /// <param name="user">OrganizationUserExtra object</param>
    /// <param name="reportData">OrganizationUsersReportData object</param>
    /// <param name="office365LicensesForUsers">Un-optimized</param>
    /// <param name="connectorLicensesForUsers"></param>
    /// <returns></returns>
    string[] GenerateUserReportData(OrganizationUserExtra user, OrganizationUsersReportData reportData,
        Dictionary<int, string> office365LicensesForUsers,
        BaseStatistics baseReportStatistics,
        bool exchangeOnPremiseExists, bool exchangeOnlineExists, bool extraOnlineExists,
        Dictionary<int, Dictionary<string, string>> connectorLicensesForUsers = null);

    /// <summary>
    /// rowId is passed by ref, as in the header builder.
    /// </summary>
    List<Row> GenerateUsersListFileRowsData(ref uint rowId, Graphics g, Font f,
        List<double> headerColumnInfo,
        OrganizationUsersReportData reportData,
        BaseStatistics baseReportStatistics, bool exchangeOnPremiseExists,
        bool exchangeOnlineExists, bool extraOnlineExists);

    /// <summary>
    /// Builds the file from the report data.
    /// </summary>
    byte[] GenerateUsersListFile(OrganizationUsersReportData reportData, BaseStatistics baseReportStatistics);
    #endregion

    #endregion

    /// <summary>
    /// prms is an untyped object.
    /// </summary>
    void CalculateOrganizationDiskspaceAsync(object prms);

    /// <summary>
    /// Returns the data provider.
    /// </summary>
    IDataProvider GetDataProvider();

    /// <summary>
    /// Takes one task model.
    /// </summary>
    int CreateMailboxTask(CreateUserTaskExecuteDataModel arg);

    /// <summary>
    /// Empty lists of the organization.
    /// </summary>
    List<ExchangeEmptyDistributionListModel> GetEmptyDistributionLists(int itemId);

    /// <summary>
    /// Usage and limit of one account.
    /// </summary>
    ExchangeMailboxUsageLimitOnly GetExchangeMailboxUsageAndLimitOnly(int itemId, int accountId);

    /// <summary>
    /// blockLocal is the new value.
    /// </summary>
    void SetSignatureBlockLocal(int itemId, int accountId, bool blockLocal);

    /// <summary>
    /// Asynchronous. updateAccountsWithoutDisclaimer widens the update.
    /// </summary>
    Task UpdateOrganizationEmailDisclaimerSettings(int itemId, ExchangeDisclaimerSettings settings, bool updateAccountsWithoutDisclaimer);
    /// <summary>
    /// Takes the organization item id first.
    /// </summary>
    Task AddDisclaimerMember(int orgItemId, int accountId, int disclaimerId);
    /// <summary>
    /// Counterpart of AddDisclaimerMember.
    /// </summary>
    Task RemoveDisclaimerMember(int orgItemId, int accountId, int disclaimerId);

    /// <summary>
    /// Clears stored statistics.
    /// </summary>
    void ClearOnPremiseMailboxesStatistics(int itemId);

    /// <summary>
    /// Returns an untyped Hashtable.
    /// </summary>
    Hashtable GetSignaturesTemplateItems(int accountId, int orgItemId);

    /// <summary>
    /// Takes the items from GetSignaturesTemplateItems.
    /// </summary>
    string GetExchangeAccountEmailSignatureHtml(EmailSignature signature, Hashtable signatureTemplateItems);
}
