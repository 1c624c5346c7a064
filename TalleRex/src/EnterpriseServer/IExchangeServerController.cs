/*
 * Declares the operations an enterprise-server controller exposes for hosted Exchange
 * organizations. These cover organizations, accounts, mailboxes, domains, mailbox plans, retention
 * tags, journaling, signatures, contacts, distribution lists, public folders, mobile devices,
 * disclaimers, mailbox and transport rules, sender-based routes, external logins, dynamic
 * distribution groups and email security. Most members are keyed by an itemId, the same key
 * GetOrganization takes to return an Organization, and many also take an accountId for one account
 * inside it. Mutators mostly return int, while some return ResultObject, IntResult, BytesResult,
 * bool or a string identity. The Excel members form a pipeline: a Graphics and Font from
 * GetSimpleGraphics and GetSimpleFont feed row builders that hand column-width lists back through
 * out parameters; MergeColumnInfo can combine these, and GenerateExcelReportGeneral receives the
 * header row, data rows and widths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using TalleRex.CoreEsToServerProxy.Base;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Enterprise.BusinessLogic.Exceptions;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.BusinessLogic;
using TalleRex.CoreEnterpriseServer.BusinessLogic.DomainLookup;
using TalleRex.CoreEnterpriseServer.BusinessLogic.Services;
using TalleRex.CoreEnterpriseServer.Data.DataProvider;
using TalleRex.CoreEnterpriseServer.ExchangeOnline.Utils;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Database;
using TalleRex.CoreEnterpriseServer.ExchangeOnline.Managers;
using TalleRex.CoreEnterpriseServer.BusinessLogic.SCU.Metadata;
using System.Data;
using TalleRex.Core.Common.HostedSolution.Journaling;
using TalleRex.Core.Common.Providers.Base.EmailSecurity;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Core.Common.Providers.Base.SecurityServices;
using TalleRex.Core.Global.Exceptions;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Scheduling.Models;
using TalleRex.CoreEnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.CoreEnterpriseServer.Data;
using TalleRex.Core.Common.Excel;
using Microsoft.Azure.KeyVault;
using Microsoft.Azure.KeyVault.Models;
using System.Data.Common;
using System.Data.SqlClient;
using TalleRex.Core.Common.MicrosoftOnlineServices.Office365;
using TalleRex.EnterpriseServer.Code;
using Microsoft.Azure.Devices.Shared;
using TwoFactorAuthenticationProvider = AzureTwoFactorAuthentication.TwoFactorAuthenticationProvider;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using SheetData = DocumentFormat.OpenXml.Spreadsheet.SheetData;
using Stylesheet = DocumentFormat.OpenXml.Spreadsheet.Stylesheet;

namespace TalleRex.EnterpriseServer 
{
    /// <summary>
    /// Default values on optional parameters here apply only to calls made through this interface
    /// type. The C# compiler inserts the defaults of the declaration it binds to, so an
    /// implementation declaring different defaults would behave differently when called through the
    /// class.
    /// </summary>
    public interface IExchangeServerController
    {
        #region Organizations
        /// <summary>
        /// Takes the same parameters as GetExchangeOrganizationsPaged but returns an untyped
        /// DataSet instead of OrganizationsPaged. startRow and maximumRows bound the page, and
        /// filterColumn/filterValue and sortColumn are passed as plain strings.
        /// </summary>
        DataSet GetRawExchangeOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        /// <summary>
        /// Typed counterpart of GetRawExchangeOrganizationsPaged. Keep both parameter lists in step
        /// if either changes, since callers may switch between them.
        /// </summary>
        OrganizationsPaged GetExchangeOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        /// <summary>
        /// Builds one OpenXML Row with the given uint id from rowData. It shares SingleRow's
        /// parameters, so the two are interchangeable at a call site. rowData is a params array, so
        /// cells can be passed as separate arguments or as one string array, and rcInfo returns a
        /// per-column list that MergeColumnInfo can fold into a running total.
        /// </summary>
        Row SingleRowMultiLineCellValues(Graphics g, Font f, out List<double> rcInfo, uint id, params string[] rowData);
        /// <summary>
        /// Returns Organization objects for a package, with recursive passed through unchanged. A
        /// parameterless GetExchangeOrganizations further down shares this name but returns
        /// List&lt;ExchangeOrganizationExt&gt;.
        /// </summary>
        List<Organization> GetExchangeOrganizations(int packageId, bool recursive);
        /// <summary>
        /// Has the same signature as GetExchangeOrganizations, and is exposed on the interface so
        /// callers can reach it directly.
        /// </summary>
        List<Organization> GetExchangeOrganizationsInternal(int packageId, bool recursive);
        /// <summary>
        /// Resolves an organization from a login string alone, without an itemId.
        /// </summary>
        Organization GetOrganizationByLogin(string login);
        /// <summary>
        /// Resolves an organization from a device Guid, without an itemId.
        /// </summary>
        Organization GetOrganizationByDeviceGuid(Guid deviceGuid);
        /// <summary>
        /// withLog defaults to true, so a call that omits it takes the logged path.
        /// </summary>
        Organization GetOrganization(int itemId, bool withLog = true);
        /// <summary>
        /// Has the same parameter as GetOrganizationStatistics and returns the same type. Pick one
        /// consistently when changing statistics code.
        /// </summary>
        OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId);
        OrganizationStatistics GetOrganizationStatistics(int itemId);
        /// <summary>
        /// Returns an int result code. The Internal variant below returns nothing.
        /// </summary>
        int CalculateOrganizationDiskspace(int itemId);
        /// <summary>
        /// lockObject is optional and defaults to null. A caller that runs several calculations at
        /// once can pass a shared object here.
        /// </summary>
        void CalculateOrganizationDiskspaceInternal(int itemId, object lockObject = null);
        /// <summary>
        /// Takes only the itemId and returns an int result code.
        /// </summary>
        int DeleteOrganization(int itemId);
        /// <summary>
        /// Storage limits come back on an Organization object rather than a dedicated limits type.
        /// </summary>
        Organization GetOrganizationStorageLimits(int itemId);
        /// <summary>
        /// The three thresholds are in kilobytes, and keepDeletedItemsDays is in days. For example,
        /// 900000, 1000000 and 1100000 express roughly 0.9, 1.0 and 1.1 GB. applyToMailboxes is a
        /// flag passed alongside the limits.
        /// </summary>
        int SetOrganizationStorageLimits(int itemId, int issueWarningKB, int prohibitSendKB, int prohibitSendReceiveKB, int keepDeletedItemsDays, bool applyToMailboxes);

        #endregion

        #region Mailboxes

        /// <summary>
        /// Returns an array of per-item statistics. withLog defaults to true, as on
        /// GetOrganization.
        /// </summary>
        ExchangeItemStatistics[] GetMailboxesStatistics(int itemId, bool withLog = true);
        /// <summary>
        /// Narrows statistics to one account within the organization item.
        /// </summary>
        ExchangeMailboxStatistics GetMailboxStatistics(int itemId, int accountId);
        /// <summary>
        /// The single object parameter matches the shape of ParameterizedThreadStart and
        /// WaitCallback, so this method can be handed straight to a thread or thread-pool call.
        /// Callers must pack their arguments into that one object.
        /// </summary>
        void CalculateOrganizationDiskspaceAsync(object prms);
        #endregion

        #region ActiveSync policies

        /// <summary>
        /// Returns the ActiveSync policy for the organization item.
        /// </summary>
        ExchangeActiveSyncPolicy GetActiveSyncPolicy(int itemId);

        /// <summary>
        /// Takes sixteen positional settings after itemId, many of them adjacent bools and ints.
        /// Swapping two of them still compiles, so named arguments are the practical way to call
        /// it. maxAttachmentSizeKB is in kilobytes and inactivityLockMin in minutes.
        /// </summary>
        int SetActiveSyncPolicy(int itemId, bool allowNonProvisionableDevices, bool attachmentsEnabled, int maxAttachmentSizeKB,
            bool uncAccessEnabled, bool wssAccessEnabled, bool devicePasswordEnabled,
            bool alphanumericPasswordRequired, bool passwordRecoveryEnabled, bool deviceEncryptionEnabled,
            bool allowSimplePassword, int maxPasswordFailedAttempts, int minPasswordLength,
            int inactivityLockMin, int passwordExpirationDays, int passwordHistory, int refreshInterval);

        #endregion

        #region Public Folders

        /// <summary>
        /// Returns public folder statistics as the same ExchangeItemStatistics array type used for
        /// mailboxes.
        /// </summary>
        ExchangeItemStatistics[] GetPublicFoldersStatistics(int itemId);

        #endregion

        #region Accounts
        /// <summary>
        /// accountTypes is a string rather than ExchangeAccountType values. organizationLocationId
        /// is required here but defaults to -1 in GetAccountsPagedFromDb, and populateEmailSecurity
        /// defaults to false.
        /// </summary>
        ExchangeAccountsPaged GetAccountsPaged(int itemId, string accountTypes, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool archiving, int organizationLocationId, bool populateEmailSecurity = false);
        /// <summary>
        /// Same paging inputs as GetAccountsPaged, without populateEmailSecurity. A call that omits
        /// the location passes -1.
        /// </summary>
        ExchangeAccountsPaged GetAccountsPagedFromDb(int itemId, string accountTypes, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool archiving, int organizationLocationId = -1);
        /// <summary>
        /// Filters by a single ExchangeAccountType enum value.
        /// </summary>
        List<ExchangeAccount> GetAccounts(int itemId, ExchangeAccountType accountType);
        /// <summary>
        /// Returns the accounts of an organization item that reference the given mailbox plan id.
        /// </summary>
        List<ExchangeAccount> GetExchangeAccountByMailboxPlanId(int itemId, int mailboxPlanId);

        /// <summary>
        /// Returns mailbox accounts for the organization item with no filter parameters.
        /// </summary>
        List<ExchangeAccount> GetExchangeMailboxes(int itemId);

        /// <summary>
        /// After userid come seven include flags in a fixed order: mailboxes, shared mailboxes,
        /// contacts, distribution lists, rooms, equipment, security groups. The filter and sort
        /// strings follow.
        /// </summary>
        List<ExchangeAccount> SearchAccounts(int itemId, int userid, bool includeMailboxes, bool includeSharedMailboxes,
            bool includeContacts, bool includeDistributionLists, bool includeRooms, bool includeEquipment,
            bool includeSecurityGroups, string filterColumn, string filterValue, string sortColumn);


        /// <summary>
        /// Array overload of SearchAccountsByTypes. Passing a literal null for the types argument
        /// is ambiguous between this and the string overload, so a typed null or cast is needed.
        /// </summary>
        List<ExchangeAccount> SearchAccountsByTypes(int itemId, ExchangeAccountType[] types,  string filterColumn, string filterValue, string sortColumn);
        /// <summary>
        /// String overload. accountTypes here has the same string form as in GetAccountsPaged.
        /// </summary>
        List<ExchangeAccount> SearchAccountsByTypes(int itemId, string accountTypes, string filterColumn, string filterValue, string sortColumn);
        /// <summary>
        /// withLog defaults to true, as on the other logged getters.
        /// </summary>
        ExchangeAccount GetAccount(int itemId, int accountId, bool withLog = true);
        /// <summary>
        /// Looks up an account by accountId alone, with no organization itemId.
        /// </summary>
        ExchangeAccount GetAccountById(int accountId);
        /// <summary>
        /// Looks up by the Azure object id string.
        /// </summary>
        ExchangeAccount GetAccountByAzureObjectId(string azureObjectId);
        /// <summary>
        /// The parameter is named userPrincipalName, and the result is the lighter ExchangeAccount.
        /// GetUserByAccountName takes the same input and returns FullExchangeAccount.
        /// </summary>
        ExchangeAccount GetAccountByAccountName(string userPrincipalName);
        /// <summary>
        /// Scopes the UPN lookup to one organization item.
        /// </summary>
        ExchangeAccount GetExchangeAccountByUpn(int itemId, string upn);
        FullExchangeAccount GetUserByAccountName(string userPrincipalName);
        /// <summary>
        /// Returns the full account type keyed only by accountId.
        /// </summary>
        FullExchangeAccount GetUserById(int accountId);

        /// <summary>
        /// Same input as GetUserByAccountName, also returning FullExchangeAccount.
        /// </summary>
        FullExchangeAccount GetSharedFoldersUserByAccountName(string userPrincipalName);

        /// <summary>
        /// Takes only an account name string, with no itemId.
        /// </summary>
        ExchangeAccount GetAccountByAccountNameWoId(string accountName);

        /// <summary>
        /// Returns a plain bool for the email and password pair within one organization item.
        /// </summary>
        bool CheckAccountCredentials(int itemId, string email, string password);

        /// <summary>
        /// Searches by account type and primary email address without an itemId.
        /// </summary>
        ExchangeAccount SearchAccount(ExchangeAccountType accountType, string primaryEmailAddress);

        /// <summary>
        /// Takes a whole ExchangeAccount object rather than ids, and returns nothing.
        /// </summary>
        void UpdateAccount(ExchangeAccount account);

        /// <summary>
        /// Identifies the account by UPN and sets an ExchangeAccountStatus value. No result code is
        /// returned.
        /// </summary>
        void UpdateAccountStatus(string userPrincipalName, ExchangeAccountStatus status);
        /// <summary>
        /// Takes an array of directory entries plus one Exchange entry and returns a non-nullable
        /// DateTime. Callers receive a value even when neither input carries a time.
        /// </summary>
        DateTime CalculateLastLoginTime(OrganizationUserExtra[] usersWithLastLoginTimeAD, OrganizationUserExtra userWithLastLoginTimeExchange);
        /// <summary>
        /// Returns licence text keyed by an int, for the given users.
        /// </summary>
        Dictionary<int, string> GetOffice365LicensesForUsers(OrganizationUserExtra[] users);
        /// <summary>
        /// Returns the mailbox type as a string for one user.
        /// </summary>
        string DiscoverMailBoxType(OrganizationUserExtra user);
        /// <summary>
        /// Builds the label text for a location's subtotal from its name and user count.
        /// </summary>
        string SubTotalString(string locationName, int locationUsersCount);
        /// <summary>
        /// Appends to the given SheetData and returns a uint, the same type as rowId, so a caller
        /// can carry the row counter forward.
        /// </summary>
        uint AddTotalRow(Graphics g, Font f, uint rowId, string subTotalString, SheetData data);
        /// <summary>
        /// Groups DistributionListItem lists under string keys, one pair per group, for the
        /// organization item.
        /// </summary>
        List<KeyValuePair<string, List<DistributionListItem>>> GetDistributionListsReportData(int organizationItemId, string accountTypes);
        /// <summary>
        /// This overload returns the report as bytes.
        /// </summary>
        byte[] GenerateDistributionListReport(int itemId, string accountTypes);
        /// <summary>
        /// This overload returns nothing and receives packageID, a directory and a file name
        /// instead. The two overloads differ only by parameter count.
        /// </summary>
        void GenerateDistributionListReport(int itemId, string accountTypes, int packageID, string directory, string file);
        /// <summary>
        /// Builds one row from an ExchangeAccount, with the same Graphics, Font, out widths and
        /// uint id pattern as SingleRow.
        /// </summary>
        Row CreateExchangeAccountDataRow(Graphics g, Font f, out List<double> rcInfo, uint id, ExchangeAccount account);

        #endregion

        #region Excel Report Generation
        /// <summary>
        /// The parameters are ordered destination first. Because the method returns void, any
        /// merged result can only surface through dst, which callers pass as their accumulating
        /// list.
        /// </summary>
        void MergeColumnInfo(List<double> dst, List<double> src);

        /// <summary>
        /// Maps an int column number to a string column name for spreadsheet cell references.
        /// </summary>
        string GetExcelColumnName(int colNum);

        /// <summary>
        /// Basic row builder. Its out rcInfo list is what MergeColumnInfo and
        /// GenerateExcelReportGeneral consume.
        /// </summary>
        Row SingleRow(Graphics g, Font f, out List<double> rcInfo, uint id, params string[] rowData);

        /// <summary>
        /// unit defaults to GraphicsUnit.Pixel. Graphics implements IDisposable, and the interface
        /// does not say who disposes the returned instance.
        /// </summary>
        Graphics GetSimpleGraphics(GraphicsUnit unit = GraphicsUnit.Pixel);

        /// <summary>
        /// Supplies the Font passed, with the Graphics, to the row builders. Font also implements
        /// IDisposable.
        /// </summary>
        Font GetSimpleFont();
        /// <summary>
        /// Returns an OpenXML Stylesheet through the alias declared among the using directives.
        /// </summary>
        Stylesheet GenerateStylesheet();
        #endregion

        #region Email Addresses
        /// <summary>
        /// Returns the addresses of one account in the organization item.
        /// </summary>
        ExchangeEmailAddress[] GetAccountEmailAddresses(int itemId, int accountId);
        /// <summary>
        /// Takes only accountId and an array of addresses, with no itemId, and returns no result
        /// code.
        /// </summary>
        void DeleteAccountEmailAddresses(int accountId, string[] emailAddresses);
        #endregion

        #region Domains
        /// <summary>
        /// Lists the domain names attached to the organization item.
        /// </summary>
        List<ExchangeDomainName> GetOrganizationDomains(int itemId);

        /// <summary>
        /// Links an existing domain, by domainId, to the organization item as an accepted domain.
        /// </summary>
        int AddAcceptedDomain(int itemId, int domainId);
        /// <summary>
        /// Returns a fully qualified server name as a string for the organization item.
        /// </summary>
        string GetAutodiscoverRedirectServerFqdn(int itemId);

        ServerInfo GetServerInfo(int itemId);

        /// <summary>
        /// Uses the ExchangeAcceptedDomainType enum to pick the new type for one domain.
        /// </summary>
        int ChangeAcceptedDomainType(int itemId, int domainId, ExchangeAcceptedDomainType domainType);


        /// <summary>
        /// Takes the same itemId/domainId pair as AddAcceptedDomain.
        /// </summary>
        int DeleteAuthoritativeDomain(int itemId, int domainId);
        #endregion

        #region Mailboxes
        /// <summary>
        /// Has eighteen required parameters followed by four optional ones. screenConnectAllowed
        /// and deviceProfileOverride are nullable, so null is a distinct value from false or 0.
        /// twoFactorProvider is a string, and the optional trailing arguments default to null or
        /// false.
        /// </summary>
        int CreateMailbox(int itemId, int accountId, ExchangeAccountType accountType,
            string accountName, string displayName, string name, string domain, string password,
            bool sendSetupInstructions, string setupInstructionMailAddress, int mailboxPlanId, int archivedPlanId, string subscriberNumber, bool enableArchiving, bool isO365Account, string twoFactorProvider, bool? screenConnectAllowed, int? deviceProfileOverride, string alternateEmailAddress = null, ImportInfo importInfo = null, bool sendWelcomeNewUserLetter = false, string emailWelcomeNewUserLetter = null);

        /// <summary>
        /// Takes a PackageContext and the target ExchangeMailboxPlan along with the item and
        /// account type, and returns an int result.
        /// </summary>
        int CheckMailboxQuotas(PackageContext cntx, int itemId, ExchangeAccountType accountType, ExchangeMailboxPlan plan);

        /// <summary>
        /// The id-based overload takes forwardings to apply and an archive flag, and returns an int
        /// result code.
        /// </summary>
        int DisableMailbox(int itemId, int accountId, List<ExchangeMailForwarding> forwardings, bool archive);

        /// <summary>
        /// The object-based overload takes already loaded Organization and ExchangeAccount
        /// instances and returns nothing.
        /// </summary>
        void DisableMailbox(Organization org, ExchangeAccount account);

        void DowngradeExchangeAccount(int itemId, int accountId);

        /// <summary>
        /// Receives both the forwardings and the loaded account and organization, along with
        /// itemId.
        /// </summary>
        void SetEmailForwardings(int itemId, List<ExchangeMailForwarding> forwardings, ExchangeAccount account, Organization org);
        /// <summary>
        /// Export without a batch name. The overload below inserts batchName between itemId and
        /// accountId.
        /// </summary>
        int ExportMailBox(int itemId, int accountId, string path, bool isArchive);

        /// <summary>
        /// Differs from the other ExportMailBox by the extra string batchName, so calls are told
        /// apart by argument count.
        /// </summary>
        int ExportMailBox(int itemId, string batchName, int accountId, string path, bool isArchive);

        /// <summary>
        /// A request is identified by a Guid plus a queue name string.
        /// </summary>
        ExchangeMailboxExportRequestStatistics GetMailBoxExportRequestStatistics(int itemId, Guid requestId, string requestQueue);

        /// <summary>
        /// Returns an ExchangeMailboxExportRequest rather than a bool. Callers inspect the returned
        /// object, matched by batch name and account.
        /// </summary>
        ExchangeMailboxExportRequest IsExportMailboxCompleted(int itemId, string batchName, ExchangeAccount account);

        /// <summary>
        /// SetDeletedMailbox and DeleteMailbox share parameters but are separate operations.
        /// </summary>
        int SetDeletedMailbox(int itemId, int accountId);

        int DeleteMailbox(int itemId, int accountId);

        ExchangeMailbox GetMailboxGeneralSettings(int itemId, int accountId);

        /// <summary>
        /// Works across services by two service ids and an array of UPNs rather than by itemId.
        /// </summary>
        ExchangeMailbox[] GetMailboxesGeneralSettings(int exchangeServiceId, int organizationServiceId, string[] userPrincipalNames);

        /// <summary>
        /// Sets two flags at once; both must be supplied even when only one changes.
        /// </summary>
        int SetMailboxGeneralSettings(int itemId, int accountId, bool hideAddressBook, bool disabled);

        ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId);

        /// <summary>
        /// enableUpdateTaskName and syncEmails both default to true. Pass false explicitly to skip
        /// the behaviour those flags control.
        /// </summary>
        int AddMailboxEmailAddress(int itemId, int accountId, string emailAddress, bool enableUpdateTaskName = true, bool syncEmails = true);

        /// <summary>
        /// Works on loaded Organization and ExchangeAccount objects rather than ids.
        /// </summary>
        void UpdateEmailAddressesAndProxyAddress(Organization org, ExchangeAccount account);

        int SetMailboxPrimaryEmailAddress(int itemId, int accountId, string emailAddress);

        /// <summary>
        /// Removes several addresses in one call by passing an array.
        /// </summary>
        int DeleteMailboxEmailAddresses(int itemId, int accountId, string[] emailAddresses);

        ExchangeMailbox GetMailboxMailFlowSettings(int itemId, int accountId);

        /// <summary>
        /// Combines forwarding, send-on-behalf, accept and reject lists and the
        /// sender-authentication flag in one call. All of them are written together.
        /// </summary>
        int SetMailboxMailFlowSettings(int itemId, int accountId, bool enableForwarding, string forwardingAccountName, bool forwardToBoth, string[] sendOnBehalfAccounts, string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication);

        ExchangeMailbox GetMailboxAdvancedSettings(int itemId, int accountId);

        /// <summary>
        /// MailboxManagerActions selects the action, and pmmAllowed is passed with it.
        /// </summary>
        int SetMailboxManagerSettings(int itemId, int accountId, bool pmmAllowed, MailboxManagerActions action);

        /// <summary>
        /// Returns text. pmm, emailMode and signup are positional bools, and passwordResetUrl is
        /// passed through.
        /// </summary>
        string GetMailboxSetupInstructions(int itemId, int accountId, bool pmm, bool emailMode, bool signup, string passwordResetUrl);

        /// <summary>
        /// to and cc are plain strings alongside the signup flag.
        /// </summary>
        int SendMailboxSetupInstructions(int itemId, int accountId, bool signup, string to, string cc);

        ExchangeMailbox GetMailboxPermissions(int itemId, int accountId);

        /// <summary>
        /// Send-as, full-access and on-behalf lists are account-name strings, while calendar and
        /// contact permissions take ExchangeAccount objects.
        /// </summary>
        int SetMailboxPermissions(int itemId, int accountId,
            string[] sendAsaccounts, string[] fullAccessAcounts,
            string[] onBehalfOfAccounts,
            ExchangeAccount[] calendarAccounts,
            ExchangeAccount[] contactAccounts);

        ExchangeOOO GetMailboxOutOfOffice(int itemId, int accountId);

        /// <summary>
        /// Takes the whole ExchangeOOO object for the update.
        /// </summary>
        int SetMailboxOutOfOffice(int itemId, int accountId, ExchangeOOO outOfOffice);

        /// <summary>
        /// accountTypeId is an int rather than ExchangeAccountType, so enum values need a cast at
        /// the call site.
        /// </summary>
        int SetMailboxType(int itemId, int accountId, int accountTypeId);

        /// <summary>
        /// Sets the mailbox plan and archive plan together with the archiving flag.
        /// </summary>
        int SetExchangeMailboxPlan(int itemId, int accountId, int mailboxPlanId, int archivePlanId, bool EnableArchiving);

        #endregion

        #region Mailbox plans
        /// <summary>
        /// archiving is passed as a filter flag for the plan list.
        /// </summary>
        List<ExchangeMailboxPlan> GetExchangeMailboxPlans(int itemId, bool archiving);
        /// <summary>
        /// Takes no parameters, unlike the other GetExchangeOrganizations overload, and returns the
        /// Ext type.
        /// </summary>
        List<ExchangeOrganizationExt> GetAllExchangeOrganizations();
        List<ExchangeOrganizationExt> GetExchangeOrganizations();

        /// <summary>
        /// Fetches one plan by id within the organization item.
        /// </summary>
        ExchangeMailboxPlan GetExchangeMailboxPlan(int itemID, int mailboxPlanId);

        /// <summary>
        /// Returns an int result for the added plan.
        /// </summary>
        int AddExchangeMailboxPlan(int itemID, ExchangeMailboxPlan mailboxPlan);

        int UpdateExchangeMailboxPlan(int itemID, ExchangeMailboxPlan mailboxPlan);

        int DeleteExchangeMailboxPlan(int itemID, int mailboxPlanId);

        /// <summary>
        /// Returns nothing, so failures cannot surface as a result code.
        /// </summary>
        void SetOrganizationDefaultExchangeMailboxPlan(int itemId, int mailboxPlanId);

        /// <summary>
        /// Moves mailboxes from one plan id to another, with no itemId.
        /// </summary>
        void RestampMailboxes(int sourceMailboxPlanId, int destinationMailboxPlanId);
        #endregion

        # region Retention Policies
        
        /// <summary>
        /// Lists the retention policy tags for the organization item.
        /// </summary>
        List<ExchangeRetentionPolicyTag> GetExchangeRetentionPolicyTags(int itemId);

        ExchangeRetentionPolicyTag GetExchangeRetentionPolicyTag(int itemID, int tagId);

        /// <summary>
        /// Add returns IntResult, while update and delete return ResultObject.
        /// </summary>
        IntResult AddExchangeRetentionPolicyTag(int itemID, ExchangeRetentionPolicyTag tag);

        ResultObject UpdateExchangeRetentionPolicyTag(int itemID, ExchangeRetentionPolicyTag tag);

        ResultObject DeleteExchangeRetentionPolicyTag(int itemID, int tagId);

        /// <summary>
        /// Keyed only by policyId, without an itemId.
        /// </summary>
        List<ExchangeMailboxPlanRetentionPolicyTag> GetExchangeMailboxPlanRetentionPolicyTags(int policyId);

        IntResult AddExchangeMailboxPlanRetentionPolicyTag(int itemID, ExchangeMailboxPlanRetentionPolicyTag planTag);

        /// <summary>
        /// Needs both the policy and the plan tag id.
        /// </summary>
        ResultObject DeleteExchangeMailboxPlanRetentionPolicyTag(int itemID, int policyId, int planTagId);

        #endregion

        #region Journaling

        /// <summary>
        /// Creates a journaling contact from a display name and returns an int.
        /// </summary>
        int CreateJournalingContact(int itemId, string displayName);

        int DeleteJournalingContact(int itemId, int accountId);

        ExchangeSendConnector GetSendConnector(int itemId, int accountId);

        /// <summary>
        /// maxMessageSize is a long, and smartHosts is an array of host strings.
        /// </summary>
        int SetSendConnector(int itemId, int accountId, string[] smartHosts, long maxMessageSize);

        /// <summary>
        /// The JournalingRuleScope value is stored alongside the new rule id.
        /// </summary>
        int SetExchangeAccountJournalingRuleId(int itemId, int accountId, int newExchangeJournalingRuleId, JournalingRuleScope scope);

        int GetExchangeAccountJournalingRuleId(int itemId, int accountId);

        #endregion

        #region Signatures

        /// <summary>
        /// accountId comes before itemId here, the reverse of most members. Both are int, so
        /// swapped arguments still compile.
        /// </summary>
        EmailSignatureSettings GetExchangeAccountEmailSignatureSettings(int accountId, int itemId);

        /// <summary>
        /// Argument order is accountId, emailSignatureId, itemId.
        /// </summary>
        void SetExchangeAccountEmailSignature(int accountId, int emailSignatureId, int itemId);

        /// <summary>
        /// Returns two strings as a Tuple, keyed by account, item and signature ids. The overload
        /// below works from loaded objects.
        /// </summary>
        Tuple<string, string> GetExchangeAccountEmailSignatureText(int accountId, int itemId, int signatureId);
        /// <summary>
        /// Takes already loaded user settings, signature and primary address rather than ids.
        /// </summary>
        Tuple<string, string> GetExchangeAccountEmailSignatureText(OrganizationUser userSettings, EmailSignature signature, string accountPrimaryEmailAddress);

        /// <summary>
        /// isSetupToDefault defaults to false.
        /// </summary>
        void UpdateOrganizationEmailSignatures(int itemId, bool isSetupToDefault = false);

        #endregion

        #region Server level

        /// <summary>
        /// Returns the rule object, whereas GetExchangeAccountJournalingRuleId returns only its int
        /// id.
        /// </summary>
        JournalingEmailRule GetExchangeAccountJournalingRule(int itemId, int accountId);
            #endregion

        #region Contacts
        /// <summary>
        /// importInfo is optional and defaults to null.
        /// </summary>
        int CreateContact(int itemId, string displayName, string email, ImportInfo importInfo = null);

        int DeleteContact(int itemId, int accountId);

        ExchangeContact GetContactGeneralSettings(int itemId, int accountId);

        /// <summary>
        /// Takes more than twenty positional strings; adjacent ones such as phone numbers swap
        /// silently. useMapiRichTextFormat is an int, not a bool.
        /// </summary>
        int SetContactGeneralSettings(int itemId, int accountId, string displayName,
            string emailAddress, bool hideAddressBook, string firstName, string initials,
            string lastName, string address, string city, string state, string zip, string country,
            string jobTitle, string company, string department, string office, string managerAccountName,
            string businessPhone, string fax, string homePhone, string mobilePhone, string pager,
            string webPage, string notes, int useMapiRichTextFormat);

        ExchangeContact GetContactMailFlowSettings(int itemId, int accountId);

        /// <summary>
        /// Accept and reject lists are string arrays, set together with the authentication flag.
        /// </summary>
        int SetContactMailFlowSettings(int itemId, int accountId, string[] acceptAccounts,
            string[] rejectAccounts, bool requireSenderAuthentication);
        #endregion

        #region Distribution lists
        /// <summary>
        /// managerId is an int array, so several managers can be given. importInfo defaults to
        /// null.
        /// </summary>
        int CreateDistributionList(int itemId, string displayName, string name,
            string domain, int[] managerId, ImportInfo importInfo = null);

        int DeleteDistributionList(int itemId, int accountId);

        ExchangeDistributionList GetDistributionListGeneralSettings(int itemId, int accountId);

        /// <summary>
        /// Manager and member lists are account-name strings. organizationLocationId has no default
        /// here.
        /// </summary>
        int SetDistributionListGeneralSettings(int itemId, int accountId, string displayName,
            bool hideAddressBook, string[] managerAccounts, string[] memberAccounts,
            string notes, int organizationLocationId);

        ExchangeDistributionList GetDistributionListMailFlowSettings(int itemId, int accountId);

        int SetDistributionListMailFlowSettings(int itemId, int accountId,
            string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication);

        ExchangeEmailAddress[] GetDistributionListEmailAddresses(int itemId, int accountId);

        int AddDistributionListEmailAddress(int itemId, int accountId, string emailAddress);

        int SetDistributionListPrimaryEmailAddress(int itemId, int accountId, string emailAddress);

        int DeleteDistributionListEmailAddresses(int itemId, int accountId, string[] emailAddresses);

        /// <summary>
        /// Returns a ResultObject, unlike the int-returning setters around it.
        /// </summary>
        ResultObject SetDistributionListPermissions(int itemId, int accountId, string[] sendAsAccounts,
            string[] sendOnBehalfAccounts);

        /// <summary>
        /// Returns a dedicated result type for the permissions.
        /// </summary>
        ExchangeDistributionListResult GetDistributionListPermissions(int itemId, int accountId);

        /// <summary>
        /// Finds the lists that contain the given account.
        /// </summary>
        ExchangeAccount[] GetDistributionListsByMember(int itemId, int accountId);
        /// <summary>
        /// Identifies the list by name string and the member by id. Delete below uses the same
        /// pair.
        /// </summary>
        int AddDistributionListMember(int itemId, string distributionListName, int memberId);

        int DeleteDistributionListMember(int itemId, string distributionListName, int memberId);

        #endregion

        #region Public Folders
        /// <summary>
        /// parentFolder and folderName locate the folder. name and domain are passed with
        /// mailEnabled.
        /// </summary>
        int CreatePublicFolder(int itemId, string parentFolder, string folderName, bool mailEnabled,
            string name, string domain);

        /// <summary>
        /// Bulk delete by an array of account ids, with a single-id variant below.
        /// </summary>
        int DeletePublicFolders(int itemId, int[] accountIds);
        int DeletePublicFolder(int itemId, int accountId);

        /// <summary>
        /// Enabling mail needs name and domain, while disabling needs only the ids.
        /// </summary>
        int EnableMailPublicFolder(int itemId, int accountId, string name, string domain);
        int DisableMailPublicFolder(int itemId, int accountId);

        ExchangePublicFolder GetPublicFolderGeneralSettings(int itemId, int accountId);

        /// <summary>
        /// accounts carries the permission targets as ExchangeAccount objects.
        /// </summary>
        int SetPublicFolderGeneralSettings(int itemId, int accountId, string newName, bool hideAddressBook,
            ExchangeAccount[] accounts);

        ExchangePublicFolder GetPublicFolderMailFlowSettings(int itemId, int accountId);

        int SetPublicFolderMailFlowSettings(int itemId, int accountId, string[] acceptAccounts,
            string[] rejectAccounts, bool requireSenderAuthentication);

        ExchangeEmailAddress[] GetPublicFolderEmailAddresses(int itemId, int accountId);

        int AddPublicFolderEmailAddress(int itemId, int accountId, string emailAddress);

        int SetPublicFolderPrimaryEmailAddress(int itemId, int accountId, string emailAddress);

        int DeletePublicFolderEmailAddresses(int itemId, int accountId, string[] emailAddresses);

        /// <summary>
        /// Returns a string for the created root folder.
        /// </summary>
        string CreateOrganizationRootPublicFolder(int itemId);

        string SetDefaultPublicFolderMailbox(int itemId);

        #endregion

        #region Mobile Devices

        /// <summary>
        /// The service and provider lookups here take an Exchange service id and an organization
        /// service id rather than an itemId.
        /// </summary>
        ServiceProvider GetServiceProvider(int exchangeServiceId, int organizationServiceId);
        ExchangeServer GetExchangeServer(int exchangeServiceId, int organizationServiceId);
        ServiceProvider GetExchangeServiceProvider(int exchangeServiceId, int organizationServiceId);
        /// <summary>
        /// Answers by packageId whether an Exchange service exists.
        /// </summary>
        bool CheckIfExchangeServiceExist(int packageId);
        /// <summary>
        /// Lists the devices of one account in the organization item.
        /// </summary>
        ExchangeMobileDevice[] GetMobileDevices(int itemId, int accountId);
        /// <summary>
        /// Single-device operations use the string deviceId, not an account id, and return nothing.
        /// </summary>
        ExchangeMobileDevice GetMobileDevice(int itemId, string deviceId);
        void WipeDataFromDevice(int itemId, string deviceId);
        void CancelRemoteWipeRequest(int itemId, string deviceId);
        void RemoveDevice(int itemId, string deviceId);
        #endregion

        #region Disclaimers
        /// <summary>
        /// Add and update take the whole ExchangeDisclaimer, while delete and get use its id.
        /// </summary>
        int AddExchangeDisclaimer(int itemId, ExchangeDisclaimer disclaimer);

        int UpdateExchangeDisclaimer(int itemId, ExchangeDisclaimer disclaimer);

        int DeleteExchangeDisclaimer(int itemId, int exchangeDisclaimerId);

        ExchangeDisclaimer GetExchangeDisclaimer(int itemId, int exchangeDisclaimerId);

        List<ExchangeDisclaimer> GetExchangeDisclaimers(int itemId);
        /// <summary>
        /// Note the parameter casing: accountID here, AccountID in the getter.
        /// </summary>
        int SetExchangeAccountDisclaimerId(int itemId, int accountID, int newExchangeDisclaimerId);

        int GetExchangeAccountDisclaimerId(int itemId, int AccountID);
        #endregion

        #region Pictures

        /// <summary>
        /// The picture is passed as a raw byte array and read back as BytesResult.
        /// </summary>
        ResultObject SetPicture(int itemId, int accountID, byte[] picture);

        BytesResult GetPicture(int itemId, int accountID);

        #endregion

        #region Transport Rules

        /// <summary>
        /// itemId is nullable on several rule members, so callers may pass null.
        /// GetExchangeMailboxGlobalRulesCount takes no item at all.
        /// </summary>
        List<ExchangeMailboxRule> GetExchangeMailboxRules(int? itemId);
        int GetExchangeMailboxGlobalRulesCount();
        int GetExchangeMailboxOrgRulesCount(int? itemId);
        List<ExchangeMailboxRuleInstance> GetExchangeMailboxAssociatedRules(int accountId);
        /// <summary>
        /// The single-id and array overloads both have logError defaulting to true.
        /// </summary>
        int AssociateExchangeMailboxRules(int accountId, int ruleId, bool logError = true);
        int AssociateExchangeMailboxRules(int accountId, int[] ruleIds, bool logError = true);
        /// <summary>
        /// ruleIdentities is a params array, so identities can be listed directly as arguments.
        /// </summary>
        int DissociateExchangeMailboxRules(int accountId, params string[] ruleIdentities);
        ExchangeMailboxRule GetExchangeMailboxRule(int mailboxRuleId);
        int AddExchangeMailboxRule(ExchangeMailboxRule mailboxRule);
        int UpdateExchangeMailboxRule(ExchangeMailboxRule mailboxRule);
        /// <summary>
        /// Creates an instance of the rule for one account. Instances are then addressed by
        /// accountId plus a string identity.
        /// </summary>
        int CreateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId);
        int UpdateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId, string identity);
        ExchangeMailboxRule GetExchangeMailboxRuleInstance(int accountId, string identity);
        int DeleteExchangeMailboxRule(int mailboxRuleId);
        /// <summary>
        /// moveUp is true to move up. MoveTransportRule takes moveDown, the opposite sense.
        /// </summary>
        int MoveExchangeMailboxRule(int accountId, string identity, bool moveUp);
        MailboxrRuleMessageClassification[] GetMessageClassification(int itemId);
        /// <summary>
        /// Apply and remove share the nullable itemId of the other rule members.
        /// </summary>
        void MailboxRuleApplyToAll(int ruleId, int? itemId);
        void MailboxRuleRemoveFromAll(int ruleId, int? itemId);
        /// <summary>
        /// Enable and disable return bool, addressed by account and instance identity.
        /// </summary>
        bool EnableMailboxRule(int accountId, string identity);
        bool DisableMailboxRule(int accountId, string identity);
        #endregion

        #region Sender Based Route

        /// <summary>
        /// Sender-based routes are keyed by domainId.
        /// </summary>
        SenderBasedRoute GetSbrForDomain(int domainId);
        /// <summary>
        /// checkQuota defaults to true. Pass false explicitly to set a route without the quota
        /// check.
        /// </summary>
        int SetSbrForDomain(int domainId, int routeId, bool checkQuota = true);
        /// <summary>
        /// Deletion takes itemId as well as domainId, unlike get and set.
        /// </summary>
        void DeleteSbrFromDomain(int itemId, int domainId);
        bool IsSbrInstalled(int exchangeServiceId);
        /// <summary>
        /// Installation takes an endpoint URL, an API key string, a log level and a refresh
        /// interval for the given Exchange service.
        /// </summary>
        void InstallSbrDll(int exchangeServiceId, string esUrl, string apiKey, int logLevel,
            int refreshInterval);
        void UninstallSbrDll(int exchangeServiceId);
        void UpdateSbrsOfEmailRoute(int packageId, int routeId);
        string[] GetSbrAddresses(int exchangeServiceId);
        #endregion

        #region External Authentication
        /// <summary>
        /// ExternalLoginType selects the provider. Identity is a string per account.
        /// </summary>
        string GetExternalLoginIdentity(ExternalLoginType type, int accountId);
        void AssociateExternalLogin(ExternalLoginType type, int accountId, string identity);
        void DissociateExternalLogin(ExternalLoginType type, int accountId);
        /// <summary>
        /// Reverse lookup from an external identity to the full account.
        /// </summary>
        FullExchangeAccount GetExchangeAccountByExternalIdentity(ExternalLoginType type, string identity);
        #endregion

        #region Dynamic Distribution Group

        /// <summary>
        /// Check Exists Recipient
        /// </summary>
        bool CheckRecipientExist(int itemId, string identity);

        /// <summary>
        /// Get list all Dynamic Distribution Groups
        /// </summary>
        List<ExchangeDynamicDistributionGroup> GetDynamicDistributionGroups(int itemId);

        /// <summary>
        /// Create a new Dynamic Distribution Group
        /// </summary>
        string CreateDynamicDistributionGroup(int itemId, ExchangeDynamicDistributionGroup group);

        /// <summary>
        /// Update a Dynamic Distribution Groups
        /// </summary>
        bool UpdateDynamicDistributionGroup(int itemId, ExchangeDynamicDistributionGroup group);

        /// <summary>
        /// Get Dynamic Distribution Groups
        /// </summary>
        ExchangeDynamicDistributionGroup GetDynamicDistributionGroup(int itemId, string identity);

        /// <summary>
        /// Remove Dynamic Distribution Groups
        /// </summary>
        bool RemoveDynamicDistributionGroup(int itemId, string identity);

        /// <summary>
        /// Get MailTip settings for Dynamic Distribution Group
        /// </summary>
        ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity);

        /// <summary>
        /// Update MailTip settings for Dynamic Distribution Group
        /// </summary>
        bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeDynamicDistributionGroupMailTip group);

        /// <summary>
        /// Get Delivery Management settings for Dynamic Distribution Group
        /// </summary>
        ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity);

        /// <summary>
        /// Update Delivery Management settings for Dynamic Distribution Group
        /// </summary>
        bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeDynamicDistributionGroupDeliveryManagement group);

        /// <summary>
        /// Get Delegation settings for Dynamic Distribution Group
        /// </summary>
        ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity);

        /// <summary>
        /// Update Delegation settings for Dynamic Distribution Group
        /// </summary>
        bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeDynamicDistributionGroupDelegation group);

        /// <summary>
        /// Get Message Approval settings for Dynamic Distribution Group
        /// </summary>
        ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity);

        /// <summary>
        /// Update Message Approval settings for Dynamic Distribution Group
        /// </summary>
        bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeDynamicDistributionGroupMessageApproval group);

        /// <summary>
        /// Get Email Options settings for Dynamic Distribution Group
        /// </summary>
        ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity);

        /// <summary>
        /// Update Email Options settings for Dynamic Distribution Group
        /// </summary>
        bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeDynamicDistributionGroupEmailOptions group);

        #endregion

        /// <summary>
        /// Returns report items for one organization id. The two members below turn them into
        /// Excel-formatted items and then into file bytes.
        /// </summary>
        List<MailboxesSpaceReportItemModel> GetExchangeMailboxesSpaceReport(int organizationId);

        /// <summary>
        /// Takes the Excel model list produced by ConvertMailboxesSpaceItemsToExcelFormatted.
        /// </summary>
        byte[] GenerateMailboxesSpaceReportFile(List<MailboxesSpaceReportItemExcelModel> reportData);
        List<MailboxesSpaceReportItemExcelModel> ConvertMailboxesSpaceItemsToExcelFormatted(List<MailboxesSpaceReportItemModel> reportData);
        /// <summary>
        /// getOnlyBasicInfo defaults to true for the list but false for a single rule in
        /// GetTransportRule.
        /// </summary>
        List<ExchangeTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true);
        ExchangeTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false);
        /// <summary>
        /// Returns the new rule's identity as a string. Update, remove, enable, disable and move
        /// report success as bool.
        /// </summary>
        string CreateTransportRule(int itemId, ExchangeTransportRule rule);
        bool UpdateTransportRule(int itemId, ExchangeTransportRule rule);
        bool RemoveTransportRule(int itemId, string identity);
        bool EnableTransportRule(int itemId, string identity);
        bool DisableTransportRule(int itemId, string identity);
        /// <summary>
        /// moveDown is true to move down, the reverse of MoveExchangeMailboxRule's moveUp.
        /// </summary>
        bool MoveTransportRule(int itemId, string identity, bool moveDown);

        #region MicrosoftExchangeOnline
        /// <summary>
        /// The four members in this region each return a list for the organization item.
        /// </summary>
        List<ExchangeRMSTemplate> GetRMSTemplate(int itemId);

        List<ExchangeOMEConfiguration> GetOMEConfiguration(int itemId);

        List<ExchangeDataClassification> GetDataClassification(int itemId);

        List<ExchangeOutboundConnector> GetOutboundConnector(int itemId);


        #endregion

        /// <summary>
        /// restoreDailyJournalEmailState defaults to false.
        /// </summary>
        int SetEmailSecurity(int itemId, int accountId, bool security, bool restoreDailyJournalEmailState = false);

        bool IsEmailSecurityEnabled(int itemId, int accountId);

        /// <summary>
        /// The frequency comes from the EmailSecurityRecipientProtectionReportFrequencyEnum values.
        /// </summary>
        int EnableDailyJournalEmail(int itemId, int accountId, EmailSecurityRecipientProtectionReportFrequencyEnum frequency);

        int DisableDailyJournalEmail(int itemId, int accountId);

        /// <summary>
        /// dbCheckOnly defaults to false.
        /// </summary>
        bool IsDailyJournalEmailEnabled(int itemId, int accountId, bool dbCheckOnly = false);

        EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, int accountId);
        /// <summary>
        /// Final step of the Excel pipeline. It takes one header row, the data rows and the
        /// columnInfo widths, which should cover the same columns as the rows, and returns the
        /// workbook as bytes.
        /// </summary>
        byte[] GenerateExcelReportGeneral(string sheetName, Row headerRow, Row[] dataRows, List<double> columnInfo);
        #region Reporting

        
        /// <summary>
        /// rowId is passed by ref so the method can advance the caller's row counter. The header
        /// and data-row builders share this pattern.
        /// </summary>
        Row GenerateUsersListTotalRow(ref uint rowId, Graphics g, Font f, string subTotalString);
        /// <summary>
        /// Produces columnInfo through out, which is then passed as headerColumnInfo to
        /// GenerateUsersListFileRowsData. includeBaseReportStatistics defaults to false.
        /// </summary>
        Row GenerateUsersListFileHeaderRow(ref uint rowId, Graphics g, Font f, out List<double> columnInfo, bool includeBaseReportStatistics = false);
        /// <summary>
        /// Every optional source defaults to null. Most dictionaries are keyed by string, while
        /// folder maps use int keys. rowId is shared by ref with the header and total builders so
        /// row ids continue in sequence.
        /// </summary>
        List<Row> GenerateUsersListFileRowsData(ref uint rowId, Graphics g, Font f, List<double> headerColumnInfo, OrganizationUserExtra[] users, OrganizationUserExtra[] usersWithLastLoginTimeAD = null, Dictionary<string, ExchangeOnlineMailboxStatistics> onlineMailboxStatistics = null, Dictionary<string, ExchangeOnlineMailboxUsage> onlineMailboxUsages = null, Dictionary<string, O365OneDriveInfo> oneDrivesInfo = null, Dictionary<int, SystemFile> usersWithPersonalFolders = null, Dictionary<int, List<SystemFile>> usersWithReadOnlySharedFolders = null, Dictionary<int, List<SystemFile>> usersWithReadWriteSharedFolders = null, List<EmailSecurityMailboxData> emailSecurityData = null, BaseStatistics baseReportStatistics = null, UserStrongAuthentication[] userStrongAuthentications = null);
        /// <summary>
        /// Takes the same optional data sources as GenerateUsersListFileRowsData but no Graphics,
        /// Font or row counter, and returns the finished file as bytes.
        /// </summary>
        byte[] GenerateUsersListFile(OrganizationUserExtra[] users, OrganizationUserExtra[] usersWithLastLoginTimeAD = null, Dictionary<string, ExchangeOnlineMailboxStatistics> onlineMailboxStatistics = null, Dictionary<string, ExchangeOnlineMailboxUsage> onlineMailboxUsages = null, Dictionary<string, O365OneDriveInfo> oneDrivesInfo = null, Dictionary<int, SystemFile> usersWithPersonalFolders = null, Dictionary<int, List<SystemFile>> usersWithReadOnlySharedFolders = null, Dictionary<int, List<SystemFile>> usersWithReadWriteSharedFolders = null, List<EmailSecurityMailboxData> emailSecurityData = null, BaseStatistics baseReportStatistics = null, UserStrongAuthentication[] userStrongAuthentications = null);
        #endregion
    }
}
