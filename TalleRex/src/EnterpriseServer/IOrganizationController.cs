/*
 * Declares the contract for a controller over hosted organizations: their users and deleted users,
 * domains, email addresses, security groups, settings, locations, signatures, archives, access
 * tokens and notifications. The members are tied together mainly by shared keys. Most take an int
 * itemId for the organization, and many also take an int accountId for an account inside it.
 * Several accept objects that other members return, such as Organization, ExchangeAccount and
 * OrganizationUser. The paged queries share one parameter set: filterColumn, filterValue,
 * sortColumn, startRow and maximumRows. The password-reset members are linked through a Guid
 * token: GenerateUserPasswordResetLink hands one out, and the token-based members take one in.
 */
namespace TalleRex.EnterpriseServer
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using Core.Common.HostedSolution;
    using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
    using CoreEsToServerProxy.Proxy;
    using TalleRex.Core.Common.Providers.Base.OS;
    using Code.HostedSolution;
    using TalleRex.CoreEnterpriseServer.Base.Users;
    using Core.Common.Providers.Base.StorageSpaces;
    using CoreEnterpriseServer;
    using Core.Common.ResultObjects;
    using System;
    using Twilio.Rest.Api.V2010.Account;
    using TalleRex.Core.Common.HostedSolution.ACL;
    using Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM;
    using TalleRex.Core.Common;
    using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
    using TalleRex.CoreEnterpriseServer.Base.Scheduling.Models;
    using TalleRex.EnterpriseServer.Data;

    /// <summary>
    /// Implementers must supply every member listed here. Defaults on optional parameters are part
    /// of each call site, so changing a default here only affects callers when they are recompiled.
    /// </summary>
    public interface IOrganizationController
    {
        #region Organizations

        /// <summary>
        /// The three bool flags are independent, and all are positional with no defaults, so
        /// callers must pass them in the order pmm, emailMode, signup. SendSummaryLetter shares the
        /// itemId, accountId and signup inputs but takes explicit to and cc recipients instead of
        /// the two mode flags.
        /// </summary>
        string GetOrganizationUserSummuryLetter(int itemId, int accountId, bool pmm, bool emailMode, bool signup);
        int SendSummaryLetter(int itemId, int accountId, bool signup, string to, string cc);
        bool OrganizationIdentifierExists(string organizationId);
        int CreateOrganization(int packageId, string organizationId, string organizationName, string domainName);
        int DeleteOrganizationDomain(int itemId, int domainId);
        bool CheckDomainUsedByHostedOrganization(int itemId, int domainId);
        /// <summary>
        /// Both flags default to false, so calling with only itemId leaves both options off.
        /// Callers that want the second flag must also spell out the first.
        /// </summary>
        int DeleteOrganization(int itemId, bool leaveUsersInO365 = false, bool removePartnerRelationship = false);
        /// <summary>
        /// Unlike most members, this is keyed by serviceId rather than itemId. It returns the
        /// Organizations type brought in from the proxy namespace.
        /// </summary>
        Organizations GetOrganizationProxy(int serviceId);
        List<Organization> GetOrganizations(int packageId, bool recursive);
        List<Organization> GetOrganizationsDevices();
        List<Organization> GetCloudFoldersOrganizationsByUserId(int userId);
        List<Organization> GetCloudFoldersOrganizationsByUsers(List<UserInfo> users);
        /// <summary>
        /// Returns an untyped DataSet rather than a list, so callers read columns by name. startRow
        /// and maximumRows form the paging window shared with the other paged queries.
        /// </summary>
        DataSet GetRawOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<Organization> GetOrganizationsByServiceId(int serviceId);
        Organization GetOrganizationById(string organizationId);
        Organization GetOrganization(int itemId);
        /// <summary>
        /// Overload of GetOrganization that lets the caller choose the withLog flag explicitly; the
        /// one-argument form takes no such choice.
        /// </summary>
        Organization GetOrganization(int itemId, bool withLog);
        /// <summary>
        /// The method has the same name as its return type. All three flags default to false, so a
        /// call with only itemId requests none of the optional parts.
        /// </summary>
        OrganizationStatisticsSelectively OrganizationStatisticsSelectively(int itemId, bool getO365BasicInfo = false, bool getO365OffersInfo = false, bool getBasicOrgStatistics = false);
        /// <summary>
        /// withLog defaults to false here and on GetOrganizationStatistics. It defaults to true on
        /// GetAccount, GetUserGeneralSettingsWithExtraData, GetOrganizationDomains and
        /// GetSecurityGroupGeneralSettings, so omitting it means different things across members.
        /// </summary>
        OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId, bool withLog = false);
        OrganizationStatistics GetOrganizationStatistics(int itemId, bool withLog = false);
        int ChangeOrganizationDomainType(int itemId, int domainId, ExchangeAcceptedDomainType newDomainType);
        int AddOrganizationDomain(int itemId, string domainName);
        int SetOrganizationDefaultDomain(int itemId, int domainId);
        /// <summary>
        /// Takes both the new and the current default organization ids, so the caller must already
        /// know which one is the current default.
        /// </summary>
        void SetDefaultOrganization(int newDefaultOrganizationId, int currentDefaultOrganizationId);
        #endregion

        #region Organization Users

        List<OrganizationDeletedUser> GetOrganizationDeletedUsers(int itemId);
        OrganizationDeletedUser GetOrganizationDeletedUser(int itemId, int accountId);
        OrganizationDeletedUsersPaged GetOrganizationDeletedUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<OrganizationUser> GetOrganizationUsers(int itemId);
        List<OrganizationUser> GetOrganizationAccounts(int itemId);
        /// <summary>
        /// Overload that narrows the result by an ExchangeAccountType array, where the other form
        /// takes only itemId.
        /// </summary>
        List<OrganizationUser> GetOrganizationAccounts(int itemId, ExchangeAccountType[] accountTypes);
        /// <summary>
        /// Everything after maximumRows is optional. organizationLocationId defaults to -1,
        /// userStatus to 0, both OneDrive flags to false and organizationUserIds to null. Callers
        /// that need a later option must name it or supply every earlier one.
        /// </summary>
        OrganizationUsersPaged GetOrganizationUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId = -1, bool isNeedGetOneDriveInfo = false,
            bool isNeedOneDriveItemsNumber = false, int userStatus = 0, string[] organizationUserIds = null, string userStatusParam = "");
        OrganizationUsersReportData GetUsersListReportData(int itemId);
        /// <summary>
        /// Returns the file contents as a byte array rather than a path. The two methods that
        /// follow do the same.
        /// </summary>
        byte[] GetUsersListFile(int itemId);
        byte[] GetUsersPasswordNeverExpiresListFile(int itemId);
        /// <summary>
        /// Each of the twelve int thresholds has a matching string parameter with the same stem and
        /// an IsMore suffix, and the twelve strings appear in the same order as the ints. The three
        /// bools sit among the ints. Every int is the same type, as is every string, so swapping
        /// two arguments still compiles; named arguments guard against that.
        /// </summary>
        byte[] GetOrganizationsListFile(int minimumlength, int maximumlength,
            int enforcePasswordHistory, int notificationDays,
            int maxPasswordAge, int minPasswordAge,
            bool sendPasswordChangeNotification, bool enableLockoutSettings,
            int accountLockoutDuration, int accountLockoutThresholdParameter,
            int resetAccountLockoutCounterAfter, bool enablePasswordComplexity,
            int uppercaseLetters, int numbers, int nonAlphanumericSymbols,
            string minimumlengthIsMore, string maximumlengthIsMore,
            string enforcePasswordHistoryIsMore, string notificationDaysIsMore,
            string maxPasswordAgeIsMore, string minPasswordAgeIsMore,
            string accountLockoutDurationIsMore, string accountLockoutThresholdIsMore,
            string resetAccountLockoutCounterAfterIsMore, string uppercaseLettersIsMore,
            string numbersIsMore, string nonAlphanumericSymbolsIsMore);

        /// <summary>
        /// Unlike the neighbouring members, this takes a packageID as well as the item id, plus a
        /// target directory and file name, and returns nothing.
        /// </summary>
        void GenerateUsersListReport(int itemID, int packageID, string directory, string file);

        OrganizationUserExtra[] GetOrganizationUsersWithLastLoginDate(int itemId);

        OrganizationUserExtra[] GetOrganizationUsersExtra(int itemId);

        /// <summary>
        /// Takes preloaded data instead of an item id: a list of initial user data, a thread-safe
        /// ConcurrentDictionary of organization data keyed by int, and a LockingOperations instance
        /// supplied by the caller. addFoldderStatsInfo defaults to true, so callers must pass false
        /// explicitly to leave it out.
        /// </summary>
        OrganizationUserExtra[] GetOrganizationUsersExtraOptimized(int exchangeServiceId, int organizationServiceId, List<ExchangeUsersReport.InitialUserData> initialUsersDatas, ConcurrentDictionary<int, ExchangeUsersReport.InitialOrganizationData> initialOrganizationDatas, EnterpriseServer.Code.HostedSolution.LockingOperations lockingOperations, bool addFoldderStatsInfo = true);
        OrganizationUser[] GetOrganizationAllUsers(int itemId);
        List<OrganizationUser> GetOrganizationO365Users(int itemId);
        OrganizationUserWhenChanged[] GetOrganizationUsersWhenChanged(int itemId);

        /// <summary>
        /// Takes two day counts, daysBeforeExpiration and defaultMaxDays. Both are plain ints with
        /// no defaults and sit side by side, so their order matters at call sites.
        /// </summary>
        List<OrganizationUser> GetOrganizationUsersWithExpiredPassword(int itemId, int daysBeforeExpiration, int defaultMaxDays);
        List<OrganizationUser> GetOrganizationUsersWithPasswordForRenew(int itemId, int autoRenewDays);
        List<OrganizationUser> GetOrganizationUsersWithPasswordResetState(int itemId);
        /// <summary>
        /// phoneTo defaults to null here and on SendUserPasswordRequestSms and the pincode senders
        /// below. Each of these returns a ResultObject, whereas the email counterparts further down
        /// return void.
        /// </summary>
        ResultObject SendResetUserPasswordLinkSms(int itemId, int accountId, string reason, bool finalStep, string phoneTo = null);
        ResultObject SendUserPasswordRequestSms(int itemId, int accountId, string reason, string phoneTo = null);
        /// <summary>
        /// This and the email variant below are keyed only by a Guid token, not by itemId and
        /// accountId. That is the same token type GenerateUserPasswordResetLink hands out through
        /// its out parameter.
        /// </summary>
        ResultObject SendResetUserPasswordPincodeSms(Guid token, string phoneTo = null);
        ResultObject SendResetUserPasswordPincodeEmail(Guid token, string mailTo = null);

        /// <summary>
        /// Returns the pincode as a string, which matches the optional pincode parameter of
        /// GenerateUserPasswordResetLink.
        /// </summary>
        string GeneratePincode();

        /// <summary>
        /// Returns the MessageResource type of the Twilio REST library. toPhoneCountryCode is
        /// optional and defaults to null.
        /// </summary>
        MessageResource SendSms(string to, string body, string toPhoneCountryCode = null);
        void SendResetUserPasswordEmail(int itemId, int accountId, string reason, string mailTo, bool finalStep);
        void SendUserPasswordRequestEmail(int itemId, int accountId, string reason, string mailTo, bool finalStep);
        void SendUserExpirationPasswordEmail(UserInfo owner, OrganizationUser user, string reason, string mailTo);
        void SendResetUserPasswordReminder(UserInfo owner, OrganizationUser user);

        void SendNewO365UserEmail(int itemId, int accountId, bool showPasswordResetLink);
        /// <summary>
        /// bcc defaults to null and showPasswordResetLink defaults to true, so callers get the
        /// reset link unless they pass false.
        /// </summary>
        void SendUserNotificationEmail(UserInfo owner, OrganizationUser user, string reason, string mailTo,
            string settingsName, string taskName, bool finalStep, string bcc = null, bool showPasswordResetLink = true);
        void SendPasswordChangedEmailNotification(int itemId, int accountId, string mailTo = null);
        void SendLoginFailEmailNotification(string login, string ip);
        void SendLoginSuccessEmailNotification(string login, string ip);
        /// <summary>
        /// Tokens are looked up by the pair of Guid and AccessTokenTypes. DeleteAccessToken takes
        /// the same pair, while SetAccessTokenResponse takes only the Guid.
        /// </summary>
        AccessToken GetAccessToken(Guid accessToken, AccessTokenTypes type);
        void DeleteAccessToken(Guid accessToken, AccessTokenTypes type);
        void DeleteAllExpiredTokens();
        SystemSettings GetWebDavSystemSettings();
        /// <summary>
        /// By C# rules every implementation must assign tokenGuid before returning normally, so
        /// callers can rely on it after a successful call. pincode and resetUrl are optional and
        /// default to null.
        /// </summary>
        string GenerateUserPasswordResetLink(int itemId, int accountId, string sendTo, out Guid tokenGuid, string pincode = null, string resetUrl = null);
        AccessToken CreatePasswordResetAccessToken(int itemId, int accountId, string sendTo);
        void SetAccessTokenResponse(Guid accessToken, string response);
        bool CheckPhoneNumberIsInUse(int itemId, string phoneNumber, string userSamAccountName = null);
        void UpdateOrganizationPasswordSettings(int itemId, OrganizationPasswordSettings settings);
        void UpdateOrganizationEmailSignatureSettings(int itemId, EmailSignatureSettings settings);
        /// <summary>
        /// Takes no arguments and returns a string array, unlike the per-item settings members
        /// around it.
        /// </summary>
        string[] RepairOrganizationsPasswordSettings();
        OrganizationPasswordSettings GetOrganizationPasswordSettings(int itemId);
        EmailSignatureSettings GetOrganizationEmailSignatureSettings(int itemId);
        void UpdateOrganizationGeneralSettings(int itemId, OrganizationGeneralSettings settings);
        OrganizationGeneralSettings GetOrganizationGeneralSettings(int itemId);
        void UpdateOrganizationO365Settings(int itemId, OrganizationO365Settings settings);
        OrganizationO365Settings GetOrganizationO365Settings(int itemId);
        /// <summary>
        /// Generic settings read keyed by itemId and a settings name. The caller chooses T, so it
        /// must match whatever is stored under that name.
        /// </summary>
        T GetOrganizationSettings<T>(int itemId, string settingsName);
        /// <summary>
        /// Same generic read as GetOrganizationSettings, but across every stored entry for the name
        /// rather than for one item.
        /// </summary>
        IEnumerable<T> GetAllOrganizationSettings<T>(string settingsName);

        string GetAccountName(string loginName);
        
        /// <summary>
        /// accountName is passed by ref, so callers must initialise the variable, and an
        /// implementation may replace its value. screenConnectAllowed and deviceProfileOverride are
        /// nullable, so null is a distinct third state. The trailing parameters are optional, with
        /// withLog defaulting to true.
        /// </summary>
        int CreateUser(int itemId, string displayName, string name, string domain, string password,
            string subscriberNumber, bool enabled, bool sendNotification, string to, ref string accountName, bool isO365Account, string twoFactorProvider, bool? screenConnectAllowed, int? deviceProfileOverride,
           string alternateEmailAddress = null, ImportInfo importInfo = null, bool withLog = true);

        void RenewPasswordForUser(int accountId, int itemId);
        /// <summary>
        /// Overload that takes the already-loaded user, both settings objects and a customer id,
        /// where the other form takes only account and item ids. Note that the id order differs
        /// between the two forms: accountId comes first in the short one.
        /// </summary>
        void RenewPasswordForUser(OrganizationUser user, int itemId, OrganizationPasswordSettings organizationPasswordSettings, OrganizationO365Settings o365Settings, int customerId);

        void SetUserPasswordAutorenewed(int itemId, string upn, string password);

        /// <summary>
        /// knownObject is optional and defaults to null here, on BuildAccountNameWithOrgId and on
        /// AccountExists.
        /// </summary>
        string BuildAccountNameEx(Organization org, string name, string knownObject = null);
        /// <summary>
        /// Takes both the source and destination item ids, plus the account's new display name,
        /// account name, domain and password.
        /// </summary>
        int MoveUserAnotherOrganization(int oldItemId, int destinationItemID, int accountId, string displayName, string accountName, string domainName, string password);
        int ImportUser(int itemId, string accountName, string displayName, string name, string domain, string password, string subscriberNumber);

        string BuildAccountNameWithOrgId(Organization org, string name, string knownObject = null);
        bool AccountExists(string accountName, Organization org, string knownObject = null);
        void SendDeleteAccountSuccessMessage(int itemId, int accountId, int userId, int deletedBy, string organizationName, string deletedAccountDisplayName, string linkToDeletedAccountDetails);
        void SendDeleteAccountFailMessage(int userId, int deletedBy, string organizationName, string deletedAccountDisplayName, string exceptionMessage);


        /// <summary>
        /// EnableUser has two overloads, one taking loaded Organization and ExchangeAccount objects
        /// and one taking an item id with an account name. DisableUser offers only the object form.
        /// </summary>
        void EnableUser(Organization org, ExchangeAccount account);
        void EnableUser(int itemId, string accountName);
        void DisableUser(Organization org, ExchangeAccount account);
        /// <summary>
        /// Because scheduleTaskParameters is a params array, callers can list zero or more
        /// ScheduleTaskParameterInfo values directly after scheduleTypeId.
        /// </summary>
        int AddScheduleTask(int packageId, string taskId, string taskName, string scheduleTypeId, params ScheduleTaskParameterInfo[] scheduleTaskParameters);
        /// <summary>
        /// Both bools are required and positional, with no defaults, unlike the optional flags on
        /// DeleteOrganization.
        /// </summary>
        int DeleteUser(int itemId, int accountId, bool leaveUserInO365, bool deleteFromRemoteAd);
        OrganizationDeletedUser GetDeletedUser(int accountId);
        /// <summary>
        /// deletedById is nullable and defaults to null, so callers may omit who performed the
        /// deletion.
        /// </summary>
        int AddDeletedUser(OrganizationDeletedUser deletedUser, bool archivingRequired, int? deletedById = null);
        void RemoveDeletedUser(int id);
        void RemoveRDSCollectonUsersByAccountId(int id);
        /// <summary>
        /// withLog defaults to true here, the reverse of the statistics members.
        /// </summary>
        OrganizationUser GetAccount(int itemId, int userId, bool withLog = true);
        OrganizationUser GetAccountByAccountName(int itemId, string AccountName);
        OrganizationUser GetAccountDeleted(int itemId, string accountName);
        OrganizationUser GetAccountByUserPrincipalName(string userPrincipalName);
        OrganizationUser GetUserGeneralSettings(int itemId, int accountId);
        OrganizationUser GetUserGeneralSettingsWithErrors(int itemId, int accountId);

        /// <summary>
        /// This overload takes account ids; the one that follows takes already-loaded
        /// OrganizationUser objects.
        /// </summary>
        List<OrganizationUser> GetUsersGeneralSettings(int itemId, List<int> accountIds);

        List<OrganizationUser> GetUsersGeneralSettings(int itemId, List<OrganizationUser> accounts);

        /// <summary>
        /// This overload and the string one that follows both accept null. Passing a bare null
        /// literal is therefore ambiguous in C# and will not compile without a cast or a typed
        /// variable.
        /// </summary>
        void AddOrUpdateOrganizationUserProperty(int accountId, UserProperty property, DateTime? value);
        void AddOrUpdateOrganizationUserProperty(int accountId, UserProperty property, string value);
        DateTime? GetOrganizationUserDateProperty(int accountId, UserProperty property);
        string GetOrganizationUserStringProperty(int accountId, UserProperty property);
        OrganizationUser GetUserGeneralSettingsWithExtraData(int itemId, int accountId, bool withLog = true);
        /// <summary>
        /// Overload for callers that already hold the OrganizationUser and the organization's
        /// service id and identifier, so they can pass those in directly.
        /// </summary>
        OrganizationUser GetUserGeneralSettingsWithExtraData(int itemId, int organizationServiceId, string organizationId, OrganizationUser account);
        /// <summary>
        /// Batch form keyed by organizationServiceId. The Azure role assignments are supplied by
        /// the caller in a dictionary keyed by int.
        /// </summary>
        OrganizationUser[] GetUsersGeneralSettingsWithExtraData(int organizationServiceId, List<ExchangeUsersReport.InitialUserData> initialUserDatas, Dictionary<int, IEnumerable<AzureUserRoleAssignment>> azureUsers);

        int SetUserCountry(int itemId, int accountId, string country);

        /// <summary>
        /// Every argument here is positional and required, including many adjacent strings and
        /// bools. A misordered string or bool still compiles, so named arguments are the practical
        /// guard when changing call sites. screenConnectAllowed and deviceProfileOverride are
        /// nullable, as in CreateUser.
        /// </summary>
        int SetUserGeneralSettings(int itemId, int accountId, string displayName, string alternateEmailAddress,
            string password, bool hideAddressBook, bool disabled, bool locked, bool excludedFromIUReport,
            string firstName, string initials, string lastName,
            string address, string city, string state, string zip, string country,
            string jobTitle, string company, string department, string office, string managerAccountName,
            string businessPhone, string fax, string homePhone, string mobilePhone, string pager, string webPage, string notes, string externalEmail, string subscriberNumber,

            int levelId, bool isVIP, bool userMustChangePassword, bool passwordNeverExpires, int locationId, string twoFactorProvider, bool excludeFromMailchimpSync, bool? screenConnectAllowed, int? deviceProfileOverride, bool autoRenewPassword, bool savePasswordToVault,
            bool excludeFromUsersWithoutManagerReport);

        int SetUserPasswordNeverExpires(int itemId, int accountId, bool passwordNeverExpires);

        int SetUserServiceLevel(int itemId, int accountId, int levelId);

        void UpdateProxyAddress(Organization org, ExchangeAccount account);
        /// <summary>
        /// Returns an int and also reports a ResultObject through an out parameter. Implementations
        /// must assign result on every normal return.
        /// </summary>
        int SetUserAzureSettings(int itemId, int accountId, string displayName,
            string firstName, string lastName,
            string address, string city, string state, string zip, string country,
            string jobTitle, string department, string office, string managerAccountName,
            string businessPhone, string fax, string mobilePhone, out ResultObject result);


        int SetUserPrincipalName(int itemId, int accountId, string userPrincipalName, InheritUPN inherit);

        /// <summary>
        /// syncWithRemoteAd defaults to true, so callers must pass false explicitly to leave it
        /// out.
        /// </summary>
        int SetUserPassword(int itemId, int accountId, string password, bool syncWithRemoteAd = true);

        void UpdateAccount(ExchangeAccount account);

        List<OrganizationUser> SearchAccounts(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeMailboxes);

        int GetAccountIdByUserPrincipalName(int itemId, string userPrincipalName);

        ExchangeEmailAddress[] GetAccountEmailAddresses(int itemId, int accountId);

        #region Mailboxes

        ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId);
        int AddMailboxEmailAddress(int itemId, int accountId, string emailAddress);
        int SetMailboxPrimaryEmailAddress(int itemId, int accountId, string emailAddress);
        int DeleteMailboxEmailAddresses(int itemId, int accountId, string[] emailAddresses);

        #endregion

        #region Domains

        /// <summary>
        /// withLog defaults to true.
        /// </summary>
        List<OrganizationDomainName> GetOrganizationDomains(int itemId, bool withLog = true);

        OrganizationDomainName GetOrganizationDomainByDomain(string domainName);

        OrganizationDomainName GetOrganizationDomain(int itemId, int domainId);

        List<OrganizationDomainName> GetOrganizationO365Domains(int itemId);

        #endregion

        PasswordPolicyResult GetPasswordPolicy(int itemId);

        bool CheckRequiredManager(int itemId);
        bool NotifyMissingManager(int itemId);
        List<AdditionalGroup> GetAdditionalGroups(int userId);

        void UpdateAdditionalGroup(int groupId, string groupName);

        void DeleteAdditionalGroup(int groupId);

        int AddAdditionalGroup(int userId, string groupName);

        # region Security Groups
        
        int CreateSecurityGroup(int itemId, string displayName, ImportInfo importInfo = null);
        /// <summary>
        /// notesOnly defaults to false and withLog defaults to true.
        /// </summary>
        OrganizationSecurityGroup GetSecurityGroupGeneralSettings(int itemId, int accountId, bool notesOnly = false, bool withLog = true);
        int DeleteSecurityGroup(int itemId, int accountId);
        /// <summary>
        /// memberAccounts is a string array of account names rather than ids, unlike the id-based
        /// parameters elsewhere.
        /// </summary>
        int SetSecurityGroupGeneralSettings(int itemId, int accountId, string displayName, string[] memberAccounts,
            string notes, int organizationLocationId);

        ExchangeAccountsPaged GetOrganizationSecurityGroupsPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, int organizationLocationId);

        int AddObjectToSecurityGroup(int itemId, int accountId, string groupName);
        int DeleteObjectFromSecurityGroup(int itemId, int accountId, string groupName);
        /// <summary>
        /// onlyO365Groups defaults to false.
        /// </summary>
        ExchangeAccount[] GetSecurityGroupsByMember(int itemId, int accountId, bool onlyO365Groups = false);

        /// <summary>
        /// throwIfException defaults to false.
        /// </summary>
        bool ValidateCredentials(string login, string password, bool throwIfException = false);
        List<ExchangeAccount> SearchOrganizationAccounts(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeOnlySecurityGroups);
        List<ExchangeAccount> SearchOrganizationAccountsWithFoldersPermissions(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeOnlySecurityGroups);
        List<ExchangeAccount> GetAccountsWithPermissions(List<ExchangeAccount> tmpAccounts, int itemId);

        string GenerateSecurityGroupReport(int itemId);

        # endregion

        int AddSupportServiceLevel(string levelName, string levelDescription, string color);

        /// <summary>
        /// Delete returns a ResultObject, while Add returns an int and Update returns nothing, so
        /// callers check each outcome differently.
        /// </summary>
        ResultObject DeleteSupportServiceLevel(int levelId);

        void UpdateSupportServiceLevel(int levelID, string levelName, string levelDescription, string color);

        ServiceLevel[] GetSupportServiceLevels();


        ServiceLevel GetSupportServiceLevel(int levelID);

        bool CheckIsServiceLevelRequired(int itemId);

        bool UserPasswordIsValid(string samAccountName, string passsword);
        void SetUsersOffice(int itemId, string office, string oldOffice);

        /// <summary>
        /// addToTaskOnFail defaults to false.
        /// </summary>
        void PasswordChangeNotify(string samAccountName, string password, bool addToTaskOnFail = false);
        List<ExchangeAccountsPasswordChangeRequest> GetAllExchangeAccountsPasswordChangeRequests();

        void AddExchangeAccountPasswordChangeRequest(int itemId, int accountId, string password);
        void DeleteExchangeAccountPasswordChangeRequest(int itemId, int accountId);

        DataSet GetOrganizationObjectsByDomain(int itemId, string domainName);

        StorageSpaceFileItem ExportMailbox(Organization organization, ExchangeAccount account,
            int itemId);

        /// <summary>
        /// Takes a batchName in addition to the objects ExportMailbox takes, and puts itemId first
        /// rather than last.
        /// </summary>
        StorageSpaceFileItem ExportMailboxAsync(int itemId, string batchName, Organization org, ExchangeAccount account);

        /// <summary>
        /// spaceId is nullable, and grantAdditionalAccounts lists the share permissions to apply.
        /// </summary>
        StorageSpaceFolder GetOrCreateSpaceFolder(Organization org, int? spaceId, FolderType spaceFolderType,
            SharePermission[] grantAdditionalAccounts);


        List<ArchiveWizardOrg> GetOrgsWithArchiving(int storageSpaceId, string filter, string sort);

        void CreateNewArchiveFolders(int spaceId, int[] orgIds);
        void RewriteArchiveFolderPaths(int spaceId, int[] orgIds);
        
        void AddAccountPasswordResetState(PasswordResetState passwordResetState);
        /// <summary>
        /// Removal takes a bool isPasswordReseted alongside the account id.
        /// </summary>
        void RemoveAccountPasswordResetState(int accountId, bool isPasswordReseted);
        bool IsExistsAccountPasswordResetState(int accountId);

        OrganizationLocation GetOrganizationLocation(int itemId, int id);
        OrganizationLocation GetOrganizationLocationFast(int id);

        OrganizationLocation GetDefaultLocationByUserId(int userId);
        List<OrganizationLocation> GetOrganizationLocations(int itemId);

        /// <summary>
        /// withDefault defaults to true.
        /// </summary>
        List<OrganizationLocation> GetOrganizationLocationsFromDb(int itemId, bool withDefault = true);
        List<OrganizationLocation> GetOrganizationLocationsFromDbOnly(int itemId);

        List<EmailSignature> GetOrganizationEmailSignatures(int itemId);
        EmailSignature GetEmailSignatureById(int id);
        void AddEmailSignature(EmailSignature signature);
        void UpdateEmailSignature(EmailSignature signature);
        void DeleteEmailSignature(int signatureId, int itemId);
        /// <summary>
        /// isSetupToDefault defaults to false.
        /// </summary>
        void UpdateOrganizationUsersSignatures(int itemId, bool isSetupToDefault = false);
        void UpdateExchangeAccountEmailSignature(int accountId, int itemId);

        List<OrganizationLocation> GetPeerAvailableOrganizationLocations(int peerUserId);

        int AddOrganizationLocation(int itemId, OrganizationLocation location);
        int UpdateOrganizationLocation(int itemId, OrganizationLocation location);
        int DeleteOrganizationLocation(int itemId, int id);
        int SetExchangeAccountLocationId(int itemId, int accountId, int newOrganizationLocationId);
        int GetExchangeAccountLocationId(int itemId, int AccountID);

        DirectoryEntryForImport[] GetOrgDirectoryEntriesForImport(int itemId, int locationId, DirectoryEntryForImportFilter filter);
        DirectoryEntryForImport[] GetAllDirectoryEntriesForImport(int itemId, DirectoryEntryForImportFilter filter);
        int ImportDirectoryEntries(int itemId, List<DirectoryEntryForImport> entries, int locationId, int serviceLevelId);
        /// <summary>
        /// The callback is an Action that takes three int arguments and returns nothing. Its
        /// argument order is fixed by whichever implementation invokes it.
        /// </summary>
        void ProcessActionForAllOrganizations(int userId, Action<int, int, int> action);

        void RemoveArchives(bool removeEmptyArchives, bool removeArchivesOlderThan);

        List<ExchangeAccountArchive> GetExchangeAccountArchives(int itemId, int accountId);
        List<ExchangeAccountArchive> GetExchangeAccountArchivesWithAdditionalChecking(int itemId, int accountId);

        ExchangeAccountArchive GetExchangeAccountArchivesById(int accountId, int archiveId);
        /// <summary>
        /// RemoveExchangeAccountArchive has two overloads: this one takes an account id and archive
        /// id, and the later one adds package and item ids with a deleted-account id.
        /// </summary>
        void RemoveExchangeAccountArchive(int accountId, int archiveId);

        /// <summary>
        /// offset is a long while length is an int. Positions beyond the int range can therefore be
        /// addressed, but each request is bounded by the int length.
        /// </summary>
        byte[] GetArchiveFileBinaryChunkById(int packageId, int itemId, int deleteAccountId, int archiveId, long offset,
            int length);

        void RemoveExchangeAccountArchive(int packageId, int itemId, int deleteAccountId, int archiveId);
        SystemFile GetMailboxArchiveFileInfo(int packageId, int itemId, int deleteAccountId, int archiveId);
        /// <summary>
        /// Same parameters as GetMailboxArchiveFileInfo. The separate method exists alongside it,
        /// in the same way as the additional-checking archive list above.
        /// </summary>
        SystemFile GetMailboxArchiveFileInfoWithAdditionalChecking(int packageId, int itemId, int deleteAccountId, int archiveId);

        /// <summary>
        /// Issues are listed per serviceId. The fix takes that serviceId together with an OU path
        /// string.
        /// </summary>
        AclTestResult[] GetServiceAclIssues(int serviceId);
        void FixServiceAclIssue(int serviceId, string ouPath);

        /// <summary>
        /// Per-item counterpart of the service-level ACL members: check returns a single
        /// AclTestResult and fix takes only itemId.
        /// </summary>
        AclTestResult CheckAclIssues(int itemId);
        void FixAclIssues(int itemId);

        Organization[] GetAllOrganizations();

        Organization[] GetAllOrganizationsByUserId(int userId);

        UserlessKeySetting GetWindowsAgentUserlessKey(int itemId);
        void SetWindowsAgentUserlessKey(int itemId, UserlessKeySetting settings);

        /// <summary>
        /// Keyed by login string; the following member is keyed by account id.
        /// </summary>
        bool GetTwoFactorRequiredByLogin(string login);
        bool IsExternalLoginMfaEnabled(int accountId);

        bool GetTwoFactorRequired();

        string GetTwoFactorRequiredDefault();

        void SendTwoFactorCode(string login, string code);
        bool IsO365Organization(int orgId);

        /// <summary>
        /// Scheduling and executing user creation share one CreateUserTaskExecuteDataModel type.
        /// Scheduling returns an int; execution returns nothing.
        /// </summary>
        int SetCreateNewUserTask(CreateUserTaskExecuteDataModel data);
        void CreateUserTaskExecute(CreateUserTaskExecuteDataModel data);

        void SendCreateNewUserSuccessMessage(int itemId, int userId, int createdBy, string organizationName, string createdUserDisplayName);

        void SendCreateNewUserFinishedWithErrorsMessage(int itemId, int userId, int createdBy, string organizationName, string createdUserDisplayName, string errorsMessage);

        /// <summary>
        /// Deletion mirrors the creation pair, with one DeleteUserTaskExecuteDataModel type shared
        /// by SetDeletedUser and DeleteUserTaskExecute.
        /// </summary>
        int SetDeletedUser(DeleteUserTaskExecuteDataModel data);

        void DeleteUserTaskExecute(DeleteUserTaskExecuteDataModel data);
        #endregion

    }
}
