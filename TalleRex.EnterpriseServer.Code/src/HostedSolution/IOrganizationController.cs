/*
 * Declares, as a single C# interface, the members an implementation must supply for organizations,
 * domains, users, groups, deletion and restore, password and verification messages, settings,
 * archives, conditional-access group membership, privileged access requests, pending user requests
 * and lookup lists. An interface holds no instance fields, so this type shares no state between
 * calls, and any state or required call order lives in the implementing class. Members mix plain
 * synchronous signatures with Task-returning ones, and a caller must await the latter to get their
 * result or see their exception. The alias directives in this file bind simple names such as
 * OrganizationUser or ExchangeAccount to one namespace each, because an alias wins over the same
 * name brought in by a namespace import.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.CustomFields;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeUsersReport;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.AutomationIntegration;
using TalleRex.Providers.Base.HostedSolution.Import;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Web;
using Twilio.Rest.Api.V2010.Account;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrphanedAdUser = TalleRex.EnterpriseServer.Base.HostedSolution.OrphanedAdUser;
using OrganizationAzureSecuritySettings = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationAzureSecuritySettings;
using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;
using OrganizationO365TenantInfo = TalleRex.Providers.Base.HostedSolution.OrganizationO365TenantInfo;
using OrganizationDomainName = TalleRex.Providers.Base.HostedSolution.OrganizationDomainName;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using OrganizationUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUsersPaged;
using OrganizationUserWhenChanged = TalleRex.Providers.HostedSolution.OrganizationUserWhenChanged;
using OrganizationUserProjectionsPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserProjectionsPaged;
using OrganizationUserIncludesPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserIncludesPaged;
using OrganizationUserSummariesPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserSummariesPaged;
using UserAdvancedCriteria = TalleRex.Providers.Base.HostedSolution.UserAdvancedCriteria;
using UserSearchResult = TalleRex.Providers.Base.HostedSolution.UserSearchResult;
using UserFieldInfo = TalleRex.Providers.Base.HostedSolution.UserFieldInfo;
using OrganizationUserSummary = TalleRex.Providers.Base.HostedSolution.OrganizationUserSummary;
using OrganizationUserFacets = TalleRex.Providers.Base.HostedSolution.OrganizationUserFacets;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using ExchangeAccountArchive = TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchive;
using ExchangeAccountsPaged = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPaged;
using ExchangeAccountsPasswordChangeRequest = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPasswordChangeRequest;
using StorageSpaceFileItem = TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFileItem;
using OrganizationDeletedUser = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser;
using OrganizationDeletedUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUsersPaged;
using PasswordPolicyResult = TalleRex.Providers.ResultObjects.PasswordPolicyResult;
using DirectoryEntryForImportFilter = TalleRex.Providers.HostedSolution.DirectoryEntryForImportFilter;
using SyncGroupWithO365Result = TalleRex.Providers.Base.MicrosoftOnlineServices.SyncGroupWithO365Result;
using PasswordResetState = TalleRex.EnterpriseServer.Base.Users.PasswordResetState;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
/// <summary>
/// No member here has a body, so every implementing class must supply each one, including every
/// overload. Adding a member breaks every existing implementer until it adds that member too.
/// Optional-parameter defaults declared here are the ones used for calls made through an
/// IOrganizationController reference, even if the implementing class declares different defaults on
/// its own methods.
/// </summary>
public interface IOrganizationController
{
/// <summary>
/// The three bool parameters sit next to each other, so swapping pmm, emailMode and signup in a
/// positional call still compiles. Named arguments keep such calls readable and safe to reorder.
/// </summary>
UserSummaryLetter GetOrganizationUserSummuryLetter(int itemId, int accountId, bool pmm, bool emailMode, bool signup);
/// <summary>
/// to and cc are separate strings. The int result is passed straight back to the caller, and this
/// signature gives it no further meaning.
/// </summary>
int SendSummaryLetter(int itemId, int accountId, bool signup, string to, string cc);
bool OrganizationIdentifierExists(string organizationId);
/// <summary>
/// orgServiceLevelId is an int?, so a caller can pass null, which is a different value from 0 or
/// any real id.
/// </summary>
int CreateOrganization(int packageId, string organizationId, string organizationName, string domainName, int? orgServiceLevelId);
int DeleteOrganizationDomain(int itemId, int domainId);
bool CheckDomainUsedByHostedOrganization(int itemId, int domainId);
string[] CheckDomainsUsedByHostedOrganization(int itemId, string[] domainNames);
/// <summary>
/// Both flags default to false, and C# copies those defaults into each call site when the call is
/// compiled. If a default here changes, callers must be recompiled to pick it up.
/// </summary>
int DeleteOrganization(int itemId, bool leaveUsersInO365 = false, bool removePartnerRelationship = false);
/// <summary>
/// Unlike DeleteOrganization, both flags are required here, so every caller must state
/// leaveUsersInO365 and removePartnerRelationship.
/// </summary>
int DeleteOrganizationInDeleteCustomerScope(int itemId, bool leaveUsersInO365, bool removePartnerRelationship);
OrganizationsProxy GetOrganizationProxy(int serviceId);
List<Organization> GetOrganizations(int packageId, bool recursive);
List<Organization> GetOrganizationsDevices();
List<Organization> GetCloudFoldersOrganizationsByUserId(int userId);
List<Organization> GetCloudFoldersOrganizationsByUsers(List<UserInfo> users);
/// <summary>
/// Overloaded by delegate arity with the three-int version further down. A lambda with two
/// parameters binds here, and one with three binds to the other overload.
/// </summary>
void ProcessActionForAllOrganizations(int userId, Action<int, int> action);
/// <summary>
/// Returns an untyped DataSet rather than typed objects, so callers read columns by name. startRow
/// and maximumRows are plain ints and are not validated by the signature.
/// </summary>
DataSet GetRawOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
List<Organization> GetOrganizationsByServiceId(int serviceId);
Organization GetOrganizationById(string organizationId);
/// <summary>
/// Overloaded with GetOrganization(int, bool). Neither overload has optional parameters, so a
/// one-argument call always binds here.
/// </summary>
Organization GetOrganization(int itemId);
OrganizationByDomainResult GetOrganizationByDomain(string domainOrAddress);
/// <summary>
/// Binds only when a second bool argument is given.
/// </summary>
Organization GetOrganization(int itemId, bool withLog);
string GetOrganizationName(int itemId);
/// <summary>
/// The method has the same name as its return type, which C# allows for an interface member. All
/// three flags default to false, so a call with only itemId passes false for each of them.
/// </summary>
OrganizationStatisticsSelectively OrganizationStatisticsSelectively(int itemId, bool getO365BasicInfo = false, bool getO365OffersInfo = false, bool getBasicOrgStatistics = false);
/// <summary>
/// withLog defaults to false here and in GetOrganizationStatistics, while GetOrganizationDomains
/// defaults its withLog to true.
/// </summary>
OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId, bool withLog = false);
OrganizationStatistics GetOrganizationStatistics(int itemId, bool withLog = false);
Organization[] GetOrganizationsByIds(int[] itemIds);
OrganizationStatisticsByOrg[] GetOrganizationStatisticsByOrgs(int[] itemIds);
int ChangeOrganizationDomainType(int itemId, int domainId, ExchangeAcceptedDomainType newDomainType);
int AddOrganizationDomain(int itemId, string domainName);
int SetOrganizationDefaultDomain(int itemId, int domainId);
void SetDefaultOrganization(int newDefaultOrganizationId, int currentDefaultOrganizationId);
List<OrganizationDeletedUser> GetOrganizationDeletedUsers(int itemId);
/// <summary>
/// The four count members return Task&lt;int&gt;. The count is only available after the task is
/// awaited, and any exception surfaces at that await.
/// </summary>
Task<int> GetOrganizationDeletedUsersCountAsync(int itemId);
Task<int> GetOrganizationUsersCountAsync(int itemId);
Task<int> GetOrganizationActiveUsersCountAsync(int itemId);
Task<int> GetOrganizationDisabledUsersCountAsync(int itemId);
OrganizationDeletedUser GetOrganizationDeletedUser(int itemId, int accountId);
bool IsUserRestorableFromAzureRecycleBin(int itemId, int accountId);
/// <summary>
/// This member and the next three take the same (itemId, accountId, restoredBy) triple of ints and
/// return List&lt;string&gt;. Because all three arguments are ints, a positional call with them
/// swapped still compiles.
/// </summary>
List<string> RestoreAccountRecord(int itemId, int accountId, int restoredBy);
List<string> RestoreAdLogin(int itemId, int accountId, int restoredBy);
List<string> RestoreGroupsRolesRdsAndFolderAccess(int itemId, int accountId, int restoredBy);
List<string> RestoreSettingsFlagsAndOneDriveOwnership(int itemId, int accountId, int restoredBy);
/// <summary>
/// Returns LicenseRestoreMatch entries, while RestoreLicenses takes selectedOfferIds as a string
/// array together with an explicit confirmBillableSeats flag.
/// </summary>
List<LicenseRestoreMatch> MatchLicensesForRestore(int itemId, int accountId);
List<string> RestoreLicenses(int itemId, int accountId, int restoredBy, string[] selectedOfferIds, bool confirmBillableSeats);
/// <summary>
/// SetRestoredUser and RestoreUserTaskExecute take the same RestoreUserTaskExecuteDataModel type.
/// One returns an int, the other returns nothing.
/// </summary>
int SetRestoredUser(RestoreUserTaskExecuteDataModel data);
void RestoreUserTaskExecute(RestoreUserTaskExecuteDataModel data);
/// <summary>
/// Looks up a BackgroundTask by accountId alone, with no organization item id.
/// </summary>
BackgroundTask GetRestoreUserTask(int accountId);
OrganizationDeletedUsersPaged GetOrganizationDeletedUsersPaged(int itemId, DataQueryOptions dataQueryOptions);
List<OrganizationUser> GetOrganizationUsers(int itemId);
List<OrganizationUser> GetOrganizationAccounts(int itemId);
/// <summary>
/// Overloads the one-argument GetOrganizationAccounts with a filter of ExchangeAccountType values
/// passed as an array.
/// </summary>
List<OrganizationUser> GetOrganizationAccounts(int itemId, ExchangeAccountType[] accountTypes);
/// <summary>
/// Ten of the twelve parameters are optional. With only the first six given, organizationLocationId
/// is -1, userStatus is 0, the two OneDrive flags are false and organizationUserIds is null. These
/// defaults are compiled into each call site, and the result comes back as a Task that must be
/// awaited.
/// </summary>
Task<OrganizationUsersPaged> GetOrganizationUsersPaged(
int itemId,
string filterColumn,
string filterValue,
string sortColumn,
int startRow,
int maximumRows,
int organizationLocationId = -1,
bool isNeedGetOneDriveInfo = false,
bool isNeedOneDriveItemsNumber = false,
int userStatus = 0,
string[] organizationUserIds = null,
string userStatusParam = "");
/// <summary>
/// jobTitle and department come before the optional parameters and have no defaults, so every call
/// must pass them. In a positional call the seventh and eighth arguments are strings, while in
/// GetOrganizationUsersPaged the seventh is the int organizationLocationId. The compiler therefore
/// rejects a call copied positionally from one member to the other.
/// </summary>
Task<OrganizationUsersPaged> GetOrganizationUsersPagedSimple(int itemId,
string filterColumn,
string filterValue,
string sortColumn,
int startRow,
int maximumRows,
string jobTitle,
string department,
int organizationLocationId = -1,
bool isNeedGetOneDriveInfo = false,
bool isNeedOneDriveItemsNumber = false,
int userStatus = 0,
string[] organizationUserIds = null,
string userStatusParam = "");
/// <summary>
/// Same optional tail as GetOrganizationUsersPaged, but without the two OneDrive flags, so
/// location, status, ids and status parameter keep the defaults -1, 0, null and the declared
/// string.
/// </summary>
Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesPaged(int itemId,
string filterColumn,
string filterValue,
string sortColumn,
int startRow,
int maximumRows,
int organizationLocationId = -1,
int userStatus = 0,
string[] organizationUserIds = null,
string userStatusParam = "");
/// <summary>
/// facets is a string array. organizationLocationId has no default here, unlike the paged members.
/// </summary>
Task<OrganizationUserFacets> GetUserFacets(int itemId, int organizationLocationId, string[] facets);
/// <summary>
/// Fetches summaries by accountIds asynchronously, while GetOrganizationUserSummariesByUpns below
/// is synchronous, takes UPN strings and returns a plain array.
/// </summary>
Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesByIds(int itemId, int[] accountIds);
OrganizationUserSummary[] GetOrganizationUserSummariesByUpns(string[] userPrincipalNames);
/// <summary>
/// Paging here is cursor-based, using a string cursor and an int pageSize, instead of the startRow
/// and maximumRows pair used by the paged members. orgItemIds is an array, so one call spans
/// several organizations.
/// </summary>
Task<UserSearchResult> SearchUsers(int[] orgItemIds, UserAdvancedCriteria criteria, string[] fields, string[] include, string sort, string cursor, int pageSize);
/// <summary>
/// Takes no arguments and returns UserFieldInfo entries, which gives callers the field catalog that
/// the string field lists of other members can be built from.
/// </summary>
UserFieldInfo[] GetUserFieldCatalog();
/// <summary>
/// Every parameter is required, including fields and expandManager, so no call can rely on
/// defaults.
/// </summary>
Task<OrganizationUserProjectionsPaged> GetOrganizationUserProjectionsPaged(
int itemId,
string filterColumn,
string filterValue,
string sortColumn,
int startRow,
int maximumRows,
int organizationLocationId,
string[] fields,
bool expandManager);
/// <summary>
/// Takes a UserAdvancedCriteria object for a single organization, while the next member takes the
/// same criteria type across an array of organization item ids.
/// </summary>
Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesByCriteria(int itemId, int organizationLocationId, UserAdvancedCriteria criteria, int startRow, int maximumRows);
Task<OrganizationUserSummariesPaged> GetOrganizationUserSummariesAcrossOrgs(int[] orgItemIds, UserAdvancedCriteria criteria, int startRow, int maximumRows);
/// <summary>
/// include is a string array, and the result is the OrganizationUserIncludesPaged type rather than
/// a plain summaries page.
/// </summary>
Task<OrganizationUserIncludesPaged> GetOrganizationUserSummariesWithIncludes(int itemId, int organizationLocationId, string[] include, int startRow, int maximumRows);
/// <summary>
/// Takes all thirteen parameters with no defaults. userStatusParam, jobTitle and department are
/// three adjacent strings, so a positional call that swaps them still compiles. Named arguments
/// avoid that.
/// </summary>
Task<OrganizationUsersPaged> GetOrganizationUsersPagedUnified(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUserIds, string userStatusParam, string jobTitle, string department, string[] include);
string GetExchangeAccountDisplayName(int itemId, int accountId);
/// <summary>
/// This member and the next two return ExchangeAccount arrays keyed by orgItemId: all accounts, one
/// ExchangeAccountType, or several types passed as an array.
/// </summary>
ExchangeAccount[] GetAllOrganizationAccounts(int orgItemId);
ExchangeAccount[] GetOrganizationAccountsByType(int orgItemId, ExchangeAccountType accountType);
ExchangeAccount[] GetOrganizationAccountsByTypes(int orgItemId, ExchangeAccountType[] accountTypes);
bool CheckIfLicenseWithEMSResourceGroupExistForAccount(int itemId, int accountId);
/// <summary>
/// Takes an O365ResourceGroups value, while the EMS-specific member above takes none.
/// GetAccountIdsWithResourceGroup returns a HashSet&lt;int&gt;, so checking membership for each
/// account costs constant time.
/// </summary>
bool CheckIfLicenseWithResourceGroupExistForAccount(int itemId, int accountId, O365ResourceGroups o365ResourceGroup);
HashSet<int> GetAccountIdsWithResourceGroup(int itemId, O365ResourceGroups resourceGroup);
/// <summary>
/// Configured through a single DisableMailboxesOptions object. The result is delivered as a Task
/// and must be awaited.
/// </summary>
Task<MailboxAccountsMaintenanceResult> MailboxAccountsMaintenanceAsync(DisableMailboxesOptions options);
/// <summary>
/// Takes the already-loaded OrganizationUser and Organization objects instead of ids, so the caller
/// supplies the data the check runs against.
/// </summary>
bool CheckThatMailboxExists(string email, OrganizationUser user, Organization organization);
void DisableOrganizationUserAccount(int orgItemId, string userPrincipalName);
DisableUserOptionsTemplate GetDisableUserOptionsTemplate(int orgItemId);
Task DisableOrganizationUserAccountForCaller(int orgItemId, int accountId, DisableUserOptions options);
/// <summary>
/// fireActivationNotifications defaults to true. A caller that leaves it out gets true, which is
/// compiled into its call site.
/// </summary>
Task DisableOrganizationUserAccountExt(int orgItemId, int accountId, DisableUserOptions options, bool fireActivationNotifications = true);
/// <summary>
/// errors is a List&lt;BusinessError&gt; owned by the caller and passed by reference, so anything
/// the implementation adds to it is visible to the caller once the task completes.
/// </summary>
Task ImplementAllDisableUserOptions(int orgItemId, int accountId, DisableUserOptions options, List<BusinessError> errors, OrganizationUser account);
/// <summary>
/// Takes the full OrganizationUser and DisableUserOptions objects and returns an int.
/// ImplementAllDisableUserOptions instead takes an accountId and returns a Task.
/// </summary>
int RunImplementAllDisableUserOptionsTask(int itemId, OrganizationUser account, DisableUserOptions options);
bool DoNotDisableUserOnUkgStatus(int accountId);
/// <summary>
/// Getter and setter pair keyed only by accountId, with no organization item id.
/// </summary>
void SetDoNotDisableUserOnUkgStatus(int accountId, bool doNotDisableUserOnUkgStatus);
void RevokeSignInSessions(int orgItemId, int accountId);
void RevokeAllUserSessions(int orgItemId, int accountId);
void DisableUserDevices(int orgItemId, int accountId);
void RemoveFromAllGroups(int orgItemId, int accountId);
/// <summary>
/// The three orphaned-user members chain by type: the array from GetOrphanedAdUsers can feed the
/// Excel report builder, whose byte array can then be passed with the users to
/// SendOrphanedUsersReport.
/// </summary>
OrphanedAdUser[] GetOrphanedAdUsers(int itemId, int userId);
byte[] GenerateOrphanedAdUsersExcelReport(IEnumerable<OrphanedAdUser> orphanedAdUsers);
Task SendOrphanedUsersReport(IEnumerable<OrphanedAdUser> orphanedAdUsers, byte[] reportData, string email);
/// <summary>
/// Every parameter except itemId is optional, and the reference-type ones default to null.
/// initialOrganizationsData is a ConcurrentDictionary, which lets several threads add or read
/// organization data while it is shared.
/// </summary>
Task<OrganizationUsersReportData> GetUsersListReportData(int itemId, List<InitialUserData> initialUsersData = null, ConcurrentDictionary<int, InitialOrganizationData> initialOrganizationsData = null, OrganizationUserExtra[] users = null, bool skipFolderStats = false, bool bypassFolderStatsCache = false);
/// <summary>
/// orgAadLicense is an out parameter of a nullable type, so it may come back null. A method with an
/// out parameter cannot be async in C#, so this member stays synchronous.
/// </summary>
OrganizationUser[] GetAadUsersWithLastSignInData(int itemId, out AzureADLicenseEnum? orgAadLicense);
/// <summary>
/// Returns the file bytes through a Task, while GetUsersPasswordNeverExpiresListFile returns its
/// bytes synchronously.
/// </summary>
Task<byte[]> GetUsersListFile(int itemId);
byte[] GetUsersPasswordNeverExpiresListFile(int itemId);
/// <summary>
/// Takes twenty-seven positional parameters: twelve ints, three bools interleaved with them, then
/// twelve strings whose names pair, in the same order, with the twelve ints
/// (accountLockoutThresholdParameter pairs with accountLockoutThresholdIsMore). Long runs of ints
/// and of strings mean a misplaced argument still compiles, so named arguments are the practical
/// way to call it.
/// </summary>
byte[] GetOrganizationsListFile(int minimumlength, int maximumlength, int enforcePasswordHistory, int notificationDays, int maxPasswordAge, int minPasswordAge, bool sendPasswordChangeNotification, bool enableLockoutSettings, int accountLockoutDuration, int accountLockoutThresholdParameter, int resetAccountLockoutCounterAfter, bool enablePasswordComplexity, int uppercaseLetters, int numbers, int nonAlphanumericSymbols, string minimumlengthIsMore, string maximumlengthIsMore,
string enforcePasswordHistoryIsMore, string notificationDaysIsMore, string maxPasswordAgeIsMore, string minPasswordAgeIsMore, string accountLockoutDurationIsMore, string accountLockoutThresholdIsMore, string resetAccountLockoutCounterAfterIsMore, string uppercaseLettersIsMore, string numbersIsMore, string nonAlphanumericSymbolsIsMore);
/// <summary>
/// directory and file are separate strings, and the work is returned as a Task.
/// </summary>
Task GenerateUsersListReport(int itemId, int packageId, string directory, string file);
OrganizationUserExtra[] GetOrganizationUsersWithLastLoginDate(int itemId);
OrganizationUserExtra[] GetOrganizationUsersExtra(int itemId);
/// <summary>
/// addFolderStatsInfo defaults to true, unlike the skipFolderStats flag of GetUsersListReportData,
/// which defaults to false. Callers must pass the LockingOperations instance and both initial-data
/// collections.
/// </summary>
OrganizationUserExtra[] GetOrganizationUsersExtraOptimized(int exchangeServiceId, int organizationServiceId, List<InitialUserData> initialUsersData, ConcurrentDictionary<int, InitialOrganizationData> initialOrganizationsData, LockingOperations lockingOperations, bool addFolderStatsInfo = true);
Task<OrganizationUser[]> GetOrganizationAllUsers(int itemId);
/// <summary>
/// Takes accountTypes as a single string defaulting to null, unlike GetOrganizationAccounts, which
/// takes an ExchangeAccountType array.
/// </summary>
List<OrganizationUser> GetOrganizationAllUsersOptimized(int itemId, string accountTypes = null, int organizationLocationId = -1);
List<OrganizationUser> GetOrganizationO365Users(int itemId);
OrganizationUserWhenChanged[] GetOrganizationUsersWhenChanged(int itemId);
/// <summary>
/// daysBeforeExpiration, daysAfterExpiration and defaultMaxDays are three adjacent ints, so their
/// order in a positional call is not checked by the compiler.
/// </summary>
Task<List<OrganizationUser>> GetOrganizationUsersWithExpiredPassword(int itemId, int daysBeforeExpiration, int daysAfterExpiration, int defaultMaxDays);
string[] GetOrganizationPasswordNeverExpiresAccounts(int itemId);
Task<List<OrganizationUser>> GetOrganizationUsersWithPasswordForRenew(int itemId, int autoRenewDays);
Task<List<OrganizationUser>> GetOrganizationUsersWithPasswordResetStateAsync(int itemId);
/// <summary>
/// Returns a string array of values for the named property, one property name per call.
/// </summary>
string[] GetPropertyValuesForAllUsersInOrganization(int orgItemId, string propertyName);
/// <summary>
/// phoneTo defaults to null here and in SendUserPasswordRequestSms. In SendUserVerificationSms it
/// has no default, because required parameters follow it.
/// </summary>
ResultObject SendResetUserPasswordLinkSms(int itemId, int accountId, string reason, string phoneTo = null);
ResultObject SendUserPasswordRequestSms(int itemId, int accountId, string reason, string phoneTo = null);
/// <summary>
/// allowVerifiedId defaults to false, the same default as SendUserVerificationEmail.
/// </summary>
ResultObject SendUserVerificationSms(int itemId, int accountId, string reason, string phoneTo, bool enableSmsVerification, bool allowVerifiedId = false);
/// <summary>
/// This member and the verification members below are keyed by a Guid token rather than by item and
/// account ids.
/// </summary>
ResultObject SendUserVerificationPinCodeSms(Guid token);
bool CheckUserVerificationPinCode(Guid token, string code);
void CreateUserVerification(int accountId, UserVerificationMethod verificationMethod, UserVerificationStatus status);
void SendUSerVerificationNotificationEmail(Guid accessTokenId, bool isSuccess);
VerifiedIdPresentationInfo CreateVerifiedIdPresentationRequest(Guid token);
VerifiedIdPresentationInfo GetVerifiedIdPresentationStatus(Guid token);
bool IsVerifiedIdAllowedForToken(Guid token);
/// <summary>
/// Returns the code as a string. Sending it is left to the separate email and SMS members.
/// </summary>
string GeneratePincode();
/// <summary>
/// Returns Twilio's MessageResource type from Twilio.Rest.Api.V2010.Account, so every caller and
/// implementer of this interface depends on the Twilio package. toPhoneCountryCode defaults to
/// null.
/// </summary>
MessageResource SendSms(string to, string body, string toPhoneCountryCode = null);
void SendResetUserPasswordEmail(int itemId, int accountId, string reason, string mailTo);
void SendUserVerificationEmail(int itemId, int accountId, string reason, string mailTo, bool enableSmsVerification, bool allowVerifiedId = false);
void SendUserPasswordRequestEmail(int itemId, int accountId, string reason, string mailTo);
void SendUserExpirationPasswordEmail(UserInfo owner, OrganizationUser user, string reason, string mailsTo);
void SendResetUserPasswordReminder(UserInfo owner, OrganizationUser user, string email);
void SendNewO365UserEmail(int itemId, int accountId, bool showPasswordResetLink);
/// <summary>
/// Three optional parameters follow the required ones. cc defaults to null, while
/// showPasswordResetLink defaults to true and useExtenedUserLetterModel to false. The int result is
/// returned to the caller.
/// </summary>
int SendUserNotificationEmail(UserInfo owner, OrganizationUser user, string reason, string mailTo, string settingsName, string taskName, string cc = null, bool showPasswordResetLink = true, bool useExtenedUserLetterModel = false);
void SendPasswordChangedEmailNotification(int itemId, int accountId, string mailTo, string cc);
void SendLoginFailEmailNotification(string login, string ip);
void SendLoginSuccessEmailNotification(string login, string ip);
/// <summary>
/// Access tokens are identified by a Guid together with an AccessTokenTypes value in both the
/// getter and DeleteAccessToken.
/// </summary>
AccessToken GetAccessToken(Guid accessToken, AccessTokenTypes type);
void DeleteAccessToken(Guid accessToken, AccessTokenTypes type);
string GetPasswordResetTokenUserName(Guid token);
void DeleteAllExpiredTokens();
SystemSettings GetWebDavSystemSettings();
/// <summary>
/// tokenGuid is an out parameter, so the implementation must assign it before returning normally,
/// and the caller receives both the link string and the Guid. resetUrl defaults to null.
/// </summary>
string GenerateUserPasswordResetLink(int itemId, int accountId, string sendTo, out Guid tokenGuid, string resetUrl = null);
/// <summary>
/// Returns the whole AccessToken object instead of a link and an out Guid.
/// </summary>
AccessToken CreatePasswordResetAccessToken(int itemId, int accountId, string sendTo);
void SetAccessTokenResponse(Guid accessToken, string response);
/// <summary>
/// userSamAccountName defaults to null, so a call with only itemId and phoneNumber passes null for
/// it.
/// </summary>
bool CheckPhoneNumberIsInUse(int itemId, string phoneNumber, string userSamAccountName = null);
void UpdateOrganizationPasswordSettings(int itemId, OrganizationPasswordSettings settings);
/// <summary>
/// updateAccountsWithoutSignatures is a required flag next to the settings object.
/// </summary>
void UpdateOrganizationEmailSignatureSettings(int itemId, EmailSignatureSettings settings, bool updateAccountsWithoutSignatures);
string[] RepairOrganizationsPasswordSettings();
OrganizationPasswordSettings GetOrganizationPasswordSettings(int itemId);
EmailSignatureSettings GetOrganizationEmailSignatureSettings(int itemId);
/// <summary>
/// The account-id lookups by signature or disclaimer return int arrays through Task, and
/// UpdateEmailSignatureAccounts takes the matching int array.
/// </summary>
Task<int[]> GetOrganizationAccountsBySignatureId(int orgItemId, int signatureId);
Task UpdateEmailSignatureAccounts(int orgItemId, int signatureId, int[] accountIds);
Task<EmailSignatureGroupAccount[]> GetEmailSignatureGroupAccounts(int orgItemId, int signatureId);
Task<int[]> GetOrganizationAccountsByDisclaimerId(int orgItemId, int disclaimerId);
Task<int[]> GetOrganizationAccountsWithDisclaimer(int orgItemId);
/// <summary>
/// noteId and accountId are both ints, and initialContent is a plain string passed with an
/// ObjectAuditLogActionType.
/// </summary>
void SetUserNoteLogging(int orgItemId, int accountId, int noteId, ObjectAuditLogActionType actionType, string initialContent);
int UpdateOrganizationGeneralSettings(int itemId, OrganizationGeneralSettings settings);
/// <summary>
/// One of three overloads. A call with only itemId binds here rather than to the three-parameter
/// overload, because C# prefers the candidate that needs no default value filled in.
/// </summary>
OrganizationGeneralSettings GetOrganizationGeneralSettings(int itemId);
/// <summary>
/// A call such as GetOrganizationGeneralSettings(id, true) binds here, not to the overload with
/// withLicensesOverride. Reaching that overload needs a third argument or a named
/// withLicensesOverride argument.
/// </summary>
OrganizationGeneralSettings GetOrganizationGeneralSettings(int itemId, bool includeAzureKeyVaultParameters);
/// <summary>
/// withLicensesOverride: the settings with the organization's license overrides applied (esOrganizations'
/// GetOrganizationGeneralSettingsExtended).
/// </summary>
OrganizationGeneralSettings GetOrganizationGeneralSettings(int itemId, bool includeAzureKeyVaultParameters = false, bool withLicensesOverride = false);
string GetMigrationSourceOrganizationName(int destinationOrgItemId);
string GetOrganizationDisplayNameForReports(int itemId);
void UpdateOrganizationO365Settings(int itemId, OrganizationO365Settings settings);
/// <summary>
/// Sits next to GetOrganizationO365Settings with the same signature, and the names alone separate
/// the two.
/// </summary>
OrganizationO365Settings GetOrganizationO365SettingsWithoutCache(int itemId);
OrganizationO365Settings GetOrganizationO365Settings(int itemId);
/// <summary>
/// Returns Guid?, so the caller must handle a null result.
/// </summary>
Guid? GetOrganizationO365TenantId(int itemId);
OrganizationO365TenantInfo GetOrganizationO365TenantInfo(int itemId);
/// <summary>
/// T appears only in the return type, so C# cannot infer it from the arguments, and each call must
/// name it explicitly, e.g. GetOrganizationSettings&lt;MySettings&gt;(itemId, name).
/// </summary>
T GetOrganizationSettings<T>(int itemId, string settingsName);
/// <summary>
/// Each Tuple carries the organization item id in Item1 and the typed settings in Item2. As with
/// the other generic settings members, T must be given explicitly.
/// </summary>
IEnumerable<Tuple<int, T>> GetOrganizationSettingsByIdsWithOrgId<T>(int[] itemIds, string settingsName);
IEnumerable<T> GetAllOrganizationSettings<T>(string settingsName);
IEnumerable<Tuple<int, T>> GetAllOrganizationSettingsWithOrgId<T>(string settingsName);
string GetAccountName(string loginName);
/// <summary>
/// Takes both an account name and a user principal name and returns one string.
/// </summary>
string GetAccountNamePreferUpn(string accountName, string userPrincipalName);
/// <summary>
/// accountName is passed by ref, so the caller must pass an assigned variable and may read a
/// changed value from it after the call. The four trailing parameters are optional:
/// alternateEmailAddress and importInfo default to null, withLog to true and skipEmailExistsCheck
/// to false.
/// </summary>
int CreateUser(int itemId, string displayName, string name, string domain, string password, string subscriberNumber, bool enabled, bool sendNotification, string to, ref string accountName, bool isO365Account, string twoFactorProvider, int? deviceProfileOverride, string alternateEmailAddress = null, ImportInfo importInfo = null, bool withLog = true, bool skipEmailExistsCheck = false);
/// <summary>
/// The website and FTP variants take a StringDictionary of settings. Only the website variant
/// returns a string.
/// </summary>
string CreateUserForWebsite(WebSite site, StringDictionary webSettings);
void CreateUserForFtp(FtpAccount ftpAccount, StringDictionary ftpSettings);
void SetAccountBlockingExcluding(int accountId, bool exclude);
bool GetAccountBlockingExcluding(int accountId);
/// <summary>
/// destinationAccountId is int?, so null can be passed, and GetMigrationDestinationAccountId
/// returns int? in the same way.
/// </summary>
void SetMigrationDestinationAccountId(int accountId, int? destinationAccountId);
int? GetMigrationDestinationAccountId(int accountId);
string GetMigrationDestinationUpn(int accountId);
bool IsMigrationDestinationOfOrganization(int orgItemId, int destinationAccountId);
/// <summary>
/// This overload takes accountId before itemId, the reverse of most members here. Both are ints, so
/// swapping them compiles silently.
/// </summary>
void RenewPasswordForUser(int accountId, int itemId);
/// <summary>
/// The second overload takes the loaded user, both settings objects, a customerId and
/// mailboxExists, so the caller supplies the data that the two-int overload leaves to be found.
/// </summary>
void RenewPasswordForUser(OrganizationUser user, int itemId, OrganizationPasswordSettings organizationPasswordSettings, OrganizationO365Settings o365Settings, int customerId, bool mailboxExists);
void SetUserPasswordAutorenewed(int itemId, string upn, string password);
/// <summary>
/// BuildAccountNameEx and BuildAccountNameWithOrgId share one signature with knownObject defaulting
/// to null, and AccountExists takes the same three values in a different order.
/// </summary>
string BuildAccountNameEx(Organization org, string name, string knownObject = null);
/// <summary>
/// oldItemId and destinationItemID are adjacent ints, followed by four strings, so argument order
/// matters and is only partly checked by the compiler.
/// </summary>
int MoveUserAnotherOrganization(int oldItemId, int destinationItemID, int accountId, string displayName, string accountName, string domainName, string password);
int ImportUser(int itemId, string accountName, string displayName, string name, string domain, string password, string subscriberNumber);
string BuildAccountNameWithOrgId(Organization org, string name, string knownObject = null);
bool AccountExists(string accountName, Organization org, string knownObject = null);
/// <summary>
/// The success message takes item, account, user and deletedBy ids, while the fail message drops
/// itemId and accountId and adds exceptionMessage.
/// </summary>
void SendDeleteAccountSuccessMessage(int itemId, int accountId, int userId, int deletedBy, string organizationName, string deletedAccountDisplayName, string linkToDeletedAccountDetails);
void SendDeleteAccountFailMessage(int userId, int deletedBy, string organizationName, string deletedAccountDisplayName, string exceptionMessage);
/// <summary>
/// EnableUser and DisableUser each have two overloads, chosen by argument types: loaded
/// Organization and ExchangeAccount objects, or an int item id with an account name string.
/// </summary>
void EnableUser(Organization org, ExchangeAccount account);
void EnableUser(int itemId, string accountName);
void DisableUser(Organization org, ExchangeAccount account);
void DisableUser(int itemId, string accountName);
/// <summary>
/// scheduleTaskParameters is a params array, so a caller may list parameters inline or give none,
/// in which case an empty array, not null, is passed.
/// </summary>
int AddScheduleTask(int packageId, string taskId, string taskName, string scheduleTypeId, params ScheduleTaskParameterInfo[] scheduleTaskParameters);
/// <summary>
/// Both flags are required, and leaveUserInO365 comes before deleteFromRemoteAd.
/// </summary>
int DeleteUser(int itemId, int accountId, bool leaveUserInO365, bool deleteFromRemoteAd);
OrganizationDeletedUser GetDeletedUser(int accountId);
/// <summary>
/// deletedById defaults to null, and archivingRequired must always be given.
/// </summary>
int AddDeletedUser(OrganizationDeletedUser deletedUser, bool archivingRequired, int? deletedById = null);
void RemoveDeletedUser(int accountId);
void RemoveRDSCollectonUsersByAccountId(int id);
/// <summary>
/// withLog defaults to false. GetAccountByUserPrincipalName below takes no organization item id.
/// </summary>
OrganizationUser GetAccount(int itemId, int accountId, bool withLog = false);
OrganizationUser GetAccountByAccountName(int itemId, string AccountName);
OrganizationUser GetAccountDeleted(int itemId, string accountName);
List<OrganizationUser> GetAccountsDeleted(int itemId);
OrganizationUser GetAccountByUserPrincipalName(string userPrincipalName);
OrganizationUser GetUserGeneralSettings(int itemId, int accountId);
byte[] GetUserThumbnailPhoto(int itemId, int accountId);
OrganizationUser GetUserGeneralSettingsWithErrors(int itemId, int accountId);
/// <summary>
/// Two overloads, told apart by the list element type: account ids here, loaded OrganizationUser
/// objects in the next one, which also has includeFailedUsers defaulting to true.
/// </summary>
List<OrganizationUser> GetUsersGeneralSettings(int itemId, List<int> accountIds);
List<OrganizationUser> GetUsersGeneralSettings(int itemId, List<OrganizationUser> accounts, bool includeFailedUsers = true);
/// <summary>
/// Overloaded with a string-valued version below. The static type of the value argument picks
/// DateTime? or string storage.
/// </summary>
void AddOrUpdateOrganizationUserProperty(int accountId, UserProperty property, DateTime? value);
UserSettings GetHostedOrganizationPolicy(int userId);
void AddOrUpdateOrganizationUserProperty(int accountId, UserProperty property, string value);
/// <summary>
/// Separate typed getters match the two setter overloads.
/// </summary>
DateTime? GetOrganizationUserDateProperty(int accountId, UserProperty property);
string GetOrganizationUserStringProperty(int accountId, UserProperty property);
/// <summary>
/// Overloaded with a four-parameter version that takes organizationServiceId, organizationId and a
/// loaded account. withLog here defaults to false.
/// </summary>
OrganizationUser GetUserGeneralSettingsWithExtraData(int itemId, int accountId, bool withLog = false);
/// <summary>
/// Declares the same two ints as the overload above without the optional flag.
/// </summary>
OrganizationUser GetUserGeneralSettingsWithExtraDataOrThrow(int itemId, int accountId);
OrganizationUser GetUserGeneralSettingsWithExtraData(int itemId, int organizationServiceId, string organizationId, OrganizationUser account);
OrganizationUser[] GetAllUsersGeneralSettingsWithExtraData(int itemId);
/// <summary>
/// Takes organizationServiceId and a list of InitialUserData instead of an organization item id.
/// </summary>
OrganizationUser[] GetUsersGeneralSettingsWithExtraData(int organizationServiceId, List<InitialUserData> initialUserDatas);
int SetUserCountry(int itemId, int accountId, string country);
/// <summary>
/// Takes fifty-one positional parameters, many of them adjacent strings or bools, with no defaults,
/// so a misplaced argument usually still compiles. Named arguments are the practical way to call or
/// change it. locationId and deviceProfileOverride are int?, and
/// exclusionReasonMFAComplianceUpdatedBy is int?.
/// </summary>
int SetUserGeneralSettings(int itemId, int accountId, string displayName, string alternateEmailAddress, string password, bool hideAddressBook, bool disabled, bool locked, bool excludedFromIUReport, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string extension1, string directPhone, string extension2, string pager, string webPage, string notes, string externalEmail, string subscriberNumber, int levelId, bool isVIP, bool userMustChangePassword, bool passwordNeverExpires, int? locationId, string twoFactorProvider, bool excludeFromMailchimpSync, int? deviceProfileOverride, bool autoRenewPassword, bool savePasswordToVault, bool excludeFromUsersWithoutManagerReport, bool excludeFromMFACompliance, string exclusionReasonMFACompliance, int? exclusionReasonMFAComplianceUpdatedBy, bool excludeFromMFAEnforcement, bool excludeFromBlockLegacyAuthentication, bool ignoreOversizedMailboxCondition);
/// <summary>
/// Its thirty-eight parameters match the first thirty-eight of SetUserGeneralSettings in order and
/// type, so a call to this member is a positional prefix of a call to the full one.
/// </summary>
int SetUserGeneralSettingsSimple(int itemId, int accountId, string displayName, string alternateEmailAddress, string password, bool hideAddressBook, bool disabled, bool locked, bool excludedFromIuReport, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string extension1, string directPhone, string extension2, string pager, string webPage, string notes, string externalEmail, string subscriberNumber, int levelId, bool isVip, bool userMustChangePassword, bool passwordNeverExpires);
/// <summary>
/// custom1 through custom10 are ten adjacent strings, so their order is not checked by the
/// compiler.
/// </summary>
void UpdateUserCustomData(int itemId, int accountId, string custom1, string custom2, string custom3, string custom4, string custom5, string custom6, string custom7, string custom8, string custom9, string custom10);
int SetUserPasswordNeverExpires(int itemId, int accountId, bool passwordNeverExpires);
int SetUserServiceLevel(int itemId, int accountId, int levelId);
ServiceLevelMissingLicense[] GetUserServiceLevelMissingLicenses(int itemId, int accountId, int levelId);
/// <summary>
/// accountIds is an array applied with one managerAccountId, and the int result is returned through
/// Task.
/// </summary>
Task<int> SetUsersManager(int itemId, int[] accountIds, int managerAccountId);
void UpdateProxyAddress(Organization org, ExchangeAccount account);
/// <summary>
/// result is an out ResultObject that must be assigned before a normal return, alongside the int
/// return value. isTestMode is a required bool.
/// </summary>
int SetUserAzureSettings(int itemId, int accountId, string displayName, string firstName, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string department, string office, string managerAccountName, string businessPhone, string extension, string fax, string mobilePhone, bool isTestMode, out ResultObject result);
/// <summary>
/// Takes an InheritUPN value alongside the new name.
/// </summary>
int SetUserPrincipalName(int itemId, int accountId, string userPrincipalName, InheritUPN inherit);
/// <summary>
/// The photo is passed as raw bytes, and the result comes back as a ResultObject.
/// </summary>
ResultObject SetUserThumbnailPhoto(int itemId, int accountId, byte[] photo);
/// <summary>
/// syncWithRemoteAd and mailboxExists both default to true, so a three-value call passes true for
/// each.
/// </summary>
int SetUserPassword(int itemId, int accountId, string password, bool syncWithRemoteAd = true, bool mailboxExists = true);
void UpdateAccountDisabledByCustomer(ExchangeAccount account);
void UpdateAccount(ExchangeAccount account);
/// <summary>
/// includeMailboxes is required. SearchOrganizationAccounts below takes a different flag,
/// includeOnlySecurityGroups.
/// </summary>
List<OrganizationUser> SearchAccounts(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeMailboxes);
int GetAccountIdByUserPrincipalName(int itemId, string userPrincipalName);
/// <summary>
/// Account and mailbox addresses have separate getters, and deletion takes a string array so
/// several addresses go in one call.
/// </summary>
ExchangeEmailAddress[] GetAccountEmailAddresses(int itemId, int accountId);
ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId);
int AddMailboxEmailAddress(int itemId, int accountId, string emailAddress);
int SetMailboxPrimaryEmailAddress(int itemId, int accountId, string emailAddress);
int DeleteMailboxEmailAddresses(int itemId, int accountId, string[] emailAddresses);
/// <summary>
/// withLog defaults to true here, unlike the statistics and account getters, where it defaults to
/// false.
/// </summary>
List<OrganizationDomainName> GetOrganizationDomains(int itemId, bool withLog = true);
OrganizationDomainName GetOrganizationOnMicrosoftComDomain(int itemId);
/// <summary>
/// Looks a domain up by name alone with no item id, while GetOrganizationDomain needs both itemId
/// and domainId.
/// </summary>
OrganizationDomainName GetOrganizationDomainByDomain(string domainName);
OrganizationDomainName GetOrganizationDomain(int itemId, int domainId);
/// <summary>
/// Takes a loaded OrganizationDomainName together with its ids and returns nothing.
/// </summary>
void CompareWithOnlineValuesAndFix(int itemId, int domainId, OrganizationDomainName domain);
List<OrganizationDomainName> GetOrganizationO365Domains(int itemId);
/// <summary>
/// PasswordPolicyResult binds through the alias to TalleRex.Providers.ResultObjects, not to any
/// same-named type in the imported namespaces.
/// </summary>
PasswordPolicyResult GetPasswordPolicy(int itemId);
bool CheckRequiredManager(int itemId);
bool NotifyMissingManager(int itemId);
List<AdditionalGroup> GetAdditionalGroups(int userId);
/// <summary>
/// Returns int?, so a caller must handle a null owner id.
/// </summary>
int? GetAdditionalGroupOwnerId(int groupId);
void UpdateAdditionalGroup(int groupId, string groupName);
void DeleteAdditionalGroup(int groupId);
int AddAdditionalGroup(int userId, string groupName);
/// <summary>
/// importInfo defaults to null, the same default as in CreateUser.
/// </summary>
int CreateSecurityGroup(int itemId, string displayName, ImportInfo importInfo = null);
/// <summary>
/// Only itemId and accountId are required. notesOnly defaults to false, withLog to true, and the
/// preloaded organizationAccounts and guestUsers lists to null.
/// </summary>
OrganizationSecurityGroup GetSecurityGroupGeneralSettings(int itemId, int accountId, bool notesOnly = false, bool withLog = true, List<OrganizationUser> organizationAccounts = null, GuestUser[] guestUsers = null);
int DeleteSecurityGroup(int itemId, int accountId);
ResultObject RemoveSecurityGroupIfOrphaned(int itemId, ExchangeAccount securityGroup);
int SetSecurityGroupGeneralSettings(int itemId, int accountId, string displayName, string[] memberAccounts, string notes, int organizationLocationId);
ExchangeAccountsPaged GetOrganizationSecurityGroupsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId);
/// <summary>
/// Overloaded with a three-parameter version that has no optional parameters, so a three-argument
/// call always binds to that one and this overload needs the bool explicitly.
/// DeleteObjectFromSecurityGroup has the same pairing.
/// </summary>
int AddObjectToSecurityGroup(int itemId, int accountId, string groupName, bool addToEntraId);
int AddObjectToSecurityGroup(int itemId, int accountId, string groupName);
int DeleteObjectFromSecurityGroup(int itemId, int accountId, string groupName);
int DeleteObjectFromSecurityGroup(int itemId, int accountId, string groupName, bool deleteFromEntraId);
/// <summary>
/// loadAdData is required, and onlyO365Groups defaults to false here and in the Fast variant.
/// </summary>
ExchangeAccount[] GetSecurityGroupsByMember(int itemId, int accountId, bool loadAdData, bool onlyO365Groups = false);
ExchangeAccount[] GetSecurityGroupsByMemberFast(int itemId, int accountId, bool onlyO365Groups = false);
/// <summary>
/// orgItemId is int?, so null can be passed for it. throwIfException defaults to false.
/// </summary>
bool ValidateCredentials(string login, string password, int? orgItemId, bool throwIfException = false);
/// <summary>
/// Returns int?, the same shape as GetOrganizationItemIdByLogin, so a caller must handle null.
/// </summary>
int? GetUserOrgItemId(string login);
List<ExchangeAccount> SearchOrganizationAccounts(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeOnlySecurityGroups);
List<ExchangeAccount> SearchOrganizationAccountsWithFoldersPermissions(int itemId, string filterColumn, string filterValue, string sortColumn, bool includeOnlySecurityGroups);
/// <summary>
/// Takes an already-built account list and returns a list of the same element type.
/// </summary>
List<ExchangeAccount> GetAccountsWithPermissions(List<ExchangeAccount> tmpAccounts, int itemId);
byte[] GenerateSecurityGroupReport(int itemId);
int AddSupportServiceLevel(ServiceLevel serviceLevel);
/// <summary>
/// Deletion returns a ResultObject, while add returns an int id and update returns nothing.
/// </summary>
ResultObject DeleteSupportServiceLevel(int levelId);
void UpdateSupportServiceLevel(ServiceLevel serviceLevel);
ServiceLevel[] GetSupportServiceLevels();
ServiceLevel GetSupportServiceLevel(int levelID);
bool CheckIsServiceLevelRequired(int itemId);
/// <summary>
/// The organization service level members are all Task-returning.
/// GetOrganizationServiceLevelByOrgId is the only synchronous one in that group.
/// </summary>
Task<List<OrganizationServiceLevel>> GetOrganizationServiceLevels();
Task<List<OrganizationServiceLevel>> GetOrganizationServiceLevelsWithAssignedCount();
Task<OrganizationServiceLevel> GetOrganizationServiceLevel(int orgServiceLevelId);
OrganizationServiceLevel GetOrganizationServiceLevelByOrgId(int orgId);
Task<int> AddOrganizationServiceLevel(OrganizationServiceLevel orgServiceLevel);
Task UpdateOrganizationServiceLevel(OrganizationServiceLevel orgServiceLevel);
Task DeleteOrganizationServiceLevel(int orgServiceLevelId);
bool UserPasswordIsValid(string samAccountName, string passsword);
void SetUsersOffice(int itemId, string office, string oldOffice);
/// <summary>
/// addToTaskOnFail defaults to false.
/// </summary>
void PasswordChangeNotify(string samAccountName, string password, bool addToTaskOnFail = false);
List<ExchangeAccountsPasswordChangeRequest> GetAllExchangeAccountsPasswordChangeRequests();
void AddExchangeAccountPasswordChangeRequest(int itemId, int accountId, string password);
void DeleteExchangeAccountPasswordChangeRequest(int itemId, int accountId);
/// <summary>
/// Returns an untyped DataSet, like GetRawOrganizationsPaged.
/// </summary>
DataSet GetOrganizationObjectsByDomain(int itemId, string domainName);
StorageSpaceFileItem ExportMailbox(Organization organization, ExchangeAccount account, int itemId);
/// <summary>
/// Despite the name, it returns a StorageSpaceFileItem directly rather than a Task, so from the
/// caller's side it is an ordinary call that cannot be awaited.
/// </summary>
StorageSpaceFileItem ExportMailboxAsync(int itemId, string batchName, Organization org, ExchangeAccount account);
/// <summary>
/// The partly qualified names starting with Providers resolve through the enclosing TalleRex
/// namespace to TalleRex.Providers, because C# looks a name up in each enclosing namespace in turn.
/// spaceId is int?.
/// </summary>
Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder GetOrCreateSpaceFolder(Organization org, int? spaceId, Providers.Base.HostedSolution.CynedexStorageSpaces.FolderType spaceFolderType, Providers.Base.HostedSolution.CynedexStorageSpaces.SharePermission[] grantAdditionalAccounts);
List<ArchiveWizardOrg> GetOrgsWithArchiving(int storageSpaceId, string filter, string sort);
/// <summary>
/// This member and the next take a storage space id and an array of organization ids.
/// </summary>
void CreateNewArchiveFolders(int spaceId, int[] orgIds);
void RewriteArchiveFolderPaths(int spaceId, int[] orgIds);
/// <summary>
/// PasswordResetState binds through the alias to TalleRex.EnterpriseServer.Base.Users. The remove
/// member takes an isPasswordReseted flag.
/// </summary>
void AddAccountPasswordResetState(PasswordResetState passwordResetState);
void RemoveAccountPasswordResetState(int accountId, bool isPasswordReseted);
bool IsExistsAccountPasswordResetState(int accountId);
OrganizationLocation GetOrganizationLocation(int itemId, int id);
/// <summary>
/// The Fast variant takes only the location id, with no item id.
/// </summary>
OrganizationLocation GetOrganizationLocationFast(int id);
OrganizationLocation GetDefaultLocationByUserId(int userId);
List<OrganizationLocation> GetOrganizationLocations(int itemId);
/// <summary>
/// withDefault defaults to true, while GetOrganizationLocationsFromDbOnly takes no such flag.
/// </summary>
List<OrganizationLocation> GetOrganizationLocationsFromDb(int itemId, bool withDefault = true);
List<OrganizationLocation> GetOrganizationLocationsFromDbOnly(int itemId);
List<EmailSignature> GetOrganizationEmailSignatures(int itemId);
Task<EmailSignature[]> GetPersonalEmailSignatures(int itemId, int accountId);
/// <summary>
/// accountId is int?, and pageSize comes before pageIndex. Both are ints, so swapping them
/// compiles. GetSignatureGroupsPaged uses the same order.
/// </summary>
Task<PagedData<EmailSignature>> GetEmailSignaturesPaged(int orgItemId, int? accountId, bool includeOrganization, int pageSize, int pageIndex, string searchInput, string searchField, string orderBy);
EmailSignature GetEmailSignatureById(int id);
void AddEmailSignature(EmailSignature signature);
void UpdateEmailSignature(EmailSignature signature);
/// <summary>
/// Deletion takes signatureId first and itemId second.
/// </summary>
void DeleteEmailSignature(int signatureId, int itemId);
/// <summary>
/// isSetupToDefault defaults to false.
/// </summary>
void UpdateOrganizationUsersSignatures(int itemId, bool isSetupToDefault = false);
void UpdateExchangeAccountEmailSignature(int accountId, int itemId);
Task<PagedData<EmailSignatureGroup>> GetSignatureGroupsPaged(int orgItemId, int pageSize, int pageIndex, string searchInput, string searchField, string orderBy);
Task<EmailSignatureGroup> GetSignatureGroup(int groupId);
Task<int> CreateSignatureGroup(EmailSignatureGroup group);
Task UpdateSignatureGroup(EmailSignatureGroup group);
Task DeleteSignatureGroup(int groupId);
List<OrganizationLocation> GetPeerAvailableOrganizationLocations(int peerUserId);
int AddOrganizationLocation(int itemId, OrganizationLocation location);
int UpdateOrganizationLocation(int itemId, OrganizationLocation location, bool fromAddNew = false);
/// <summary>
/// Unlike add and update, deletion returns its int through a Task.
/// </summary>
Task<int> DeleteOrganizationLocation(int itemId, int id);
/// <summary>
/// newOrganizationLocationId is int?, so null can be passed. GetExchangeAccountLocationId returns a
/// plain int.
/// </summary>
int SetExchangeAccountLocationId(int itemId, int accountId, int? newOrganizationLocationId);
int GetExchangeAccountLocationId(int itemId, int AccountID);
/// <summary>
/// This member and the next share one signature: itemId, a List&lt;int&gt; of account ids,
/// locationId and createdBy.
/// </summary>
void SetLocationForMultipleAccountsBackground(int itemId, List<int> accountsIds, int locationId, int createdBy);
void SetLocationForMultipleAccountsBackgroundTask(int itemId, List<int> accountsIds, int locationId, int createdBy);
/// <summary>
/// DirectoryEntryForImportFilter binds through the alias to TalleRex.Providers.HostedSolution, not
/// to the Base namespace.
/// </summary>
DirectoryEntryForImport[] GetOrgDirectoryEntriesForImport(int itemId, int locationId, DirectoryEntryForImportFilter filter);
DirectoryEntryForImport[] GetAllDirectoryEntriesForImport(int itemId, DirectoryEntryForImportFilter filter);
/// <summary>
/// locationId and serviceLevelId are adjacent ints.
/// </summary>
int ImportDirectoryEntries(int itemId, List<DirectoryEntryForImport> entries, int locationId, int serviceLevelId);
/// <summary>
/// Overload of ProcessActionForAllOrganizations for three-int delegates. A lambda's parameter count
/// decides which overload binds.
/// </summary>
void ProcessActionForAllOrganizations(int userId, Action<int, int, int> action);
/// <summary>
/// The organization id comes last here, after the options object and isTestMode.
/// </summary>
void ArchiveMaintenance(ArchiveMaintenanceOptions archiveMaintenanceOptions, bool isTestMode, int organizationId);
/// <summary>
/// Overloaded by parameter count: with itemId it returns a List, and with accountId alone it
/// returns an array.
/// </summary>
List<ExchangeAccountArchive> GetExchangeAccountArchives(int itemId, int accountId);
ExchangeAccountArchive[] GetExchangeAccountArchives(int accountId);
/// <summary>
/// Returns a long id, and the size members take sizes as long.
/// </summary>
long AddExchangeAccountArchive(ExchangeAccountArchive archive);
void UpdateExchangeAccountArchiveSizeIfNeed(int archiveId, long size);
void UpdateExchangeAccountArchivePath(int archiveId, string newArchivePath, long size);
void UpdateExchangeAccountArchiveSize(int itemId, string userPrincipalName, string storePath);
List<ExchangeAccountArchive> GetExchangeAccountArchivesWithAdditionalChecking(int itemId, int accountId);
/// <summary>
/// accountId comes before archiveId here and in RemoveExchangeAccountArchiveFromDb. Both are ints,
/// so swapping them compiles.
/// </summary>
ExchangeAccountArchive GetExchangeAccountArchivesById(int accountId, int archiveId);
void RemoveExchangeAccountArchiveFromDb(int accountId, int archiveId);
long? GetLocalArchiveFileSize(int itemId, string archivePath);
/// <summary>
/// offset is a long and length an int, so one call reads at most int.MaxValue bytes from a position
/// that can lie beyond the 32-bit range.
/// </summary>
byte[] GetArchiveFileBinaryChunkById(int packageId, int itemId, int deleteAccountId, int archiveId, long offset, int length);
/// <summary>
/// Returns a Uri, while the chunk reader returns raw bytes for the same archive ids.
/// </summary>
Uri GetArchiveFileSasUri(int itemId, int deleteAccountId, int archiveId);
void RemoveExchangeAccountArchive(int packageId, int itemId, int deleteAccountId, int archiveId);
SystemFile GetMailboxArchiveFileInfo(int packageId, int itemId, int deleteAccountId, int archiveId);
void CleanupExpiredEDiscoverySearchResults();
/// <summary>
/// Service-level checks take a serviceId, while the organization-level checks take an itemId.
/// </summary>
AclTestResult[] GetServiceAclIssues(int serviceId);
void FixServiceAclIssue(int serviceId, string ouPath);
AclTestResult CheckAclIssues(int itemId);
void FixAclIssues(int itemId);
Organization[] GetAllOrganizations();
Organization[] GetAllOrganizationsForActor(int actorId);
Organization[] GetAllOrganizationsByUserId(int userId);
/// <summary>
/// The two agent setting pairs each take the item id and the settings object they set.
/// </summary>
UserlessKeySetting GetWindowsAgentUserlessKey(int itemId);
void SetWindowsAgentUserlessKey(int itemId, UserlessKeySetting settings);
WindowsAgentIntuneDeploySettings GetWindowsAgentIntuneDeploySettings(int orgItemId);
void SetWindowsAgentIntuneDeploySettings(int orgItemId, WindowsAgentIntuneDeploySettings settings);
bool GetTwoFactorRequiredByLogin(string login);
bool IsExternalLoginMfaEnabled(int accountId);
bool GetTwoFactorRequired();
string GetTwoFactorRequiredDefault();
/// <summary>
/// selectedProvider defaults to TwoFactorProvider.Undefined.
/// </summary>
TwoFactorSendingResult SendTwoFactorCode(string login, string code, TwoFactorProvider selectedProvider = TwoFactorProvider.Undefined);
/// <summary>
/// Returns int?, so a login with no matching organization can yield null.
/// </summary>
int? GetOrganizationItemIdByLogin(string login);
bool IsO365Organization(int orgId);
/// <summary>
/// The create-user members take one CreateUserTaskExecuteDataModel. The set member returns an int,
/// and the execute member returns a Task.
/// </summary>
int SetCreateNewUserTask(CreateUserTaskExecuteDataModel data);
Task CreateUserTaskExecute(CreateUserTaskExecuteDataModel data);
int SetUserExternalEmail(int itemId, int accountId, string externalEmail);
void SendCreateNewUserSuccessMessage(int itemId, int userId, int createdBy, string organizationName, string createdUserDisplayName);
void SendCreateNewUserFinishedWithErrorsMessage(int itemId, int userId, int createdBy, string organizationName, string createdUserDisplayName, string errorsMessage);
/// <summary>
/// The delete-user task members mirror the create-user ones with DeleteUserTaskExecuteDataModel.
/// </summary>
int SetDeletedUser(DeleteUserTaskExecuteDataModel data);
BackgroundTask GetDeletedOrArchivedUserTask(int accountId);
Task DeleteUserTaskExecute(DeleteUserTaskExecuteDataModel data);
void RestoreUserStateAfterCancelDeleting(int itemId, int accountId);
void DeleteTenantAdmin(int itemId, string adminPrincipalName);
void DeleteUserInOU(int orgServiceId, string accountName, string ou);
/// <summary>
/// The background and direct variants share one signature except for the optional taskName.
/// </summary>
void UpdateActiveUsersOrgLocationInfoBackgroundTask(int itemId, OrganizationLocation location, OrganizationLocation oldLocation);
void UpdateActiveUsersOrgLocationInfo(int itemId, OrganizationLocation location, OrganizationLocation oldLocation, string taskName = null);
ExchangeAccountType GetExchangeAccountTypeByEmail(int itemId, string emailAddress);
OrganizationUser GetAccountByEmail(string email);
/// <summary>
/// userEntraLevels defaults to null.
/// </summary>
void UpdateMFAGroupMembershipForConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, Dictionary<int, SecurityComplianceUserEntraAdLevel> userEntraLevels = null);
/// <summary>
/// Each per-user policy update has three shapes: by account id, by loaded ExchangeAccount, and an
/// InternalBackground variant with the same ExchangeAccount signature.
/// </summary>
void UpdateEnforceMFAConditionalAccessForO365User(int itemId, int accountId);
void UpdateEnforceMFAConditionalAccessForUser(int itemId, ExchangeAccount account);
void UpdateEnforceMFAConditionalAccessForUserInternalBackground(int itemId, ExchangeAccount account);
/// <summary>
/// Three overloads: by settings object, by item id, and by item id with an out bool that must be
/// assigned before a normal return.
/// </summary>
bool IsO365SettingsSetUp(OrganizationO365Settings settings);
bool IsO365SettingsSetUp(int itemId);
bool IsO365SettingsSetUp(int itemId, out bool isSubscriptionExists);
bool CheckIfUserIsPAMAuthorizer(int customerId, int userId);
CreatePamRequestResult CreatePrivilegedAccessManagementRequest(CreatePAMRequestData requestData);
PrivilegedAccessManagementRequestData GetPrivilegedAccessManagementRequestData(Guid accessToken);
PrivilegedAccessManagementUserData GetPrivilegedAccessManagementUserData(int accessUserId);
PamResponseData GetPamResponseData();
/// <summary>
/// updatedBy and timeToLeave are adjacent ints, and ipAddress is a trailing string.
/// </summary>
int EvaluateUserPermissionsToPAM(Guid accessToken, bool isApproved, string comment, int updatedBy, int timeToLeave, string ipAddress);
int RemoveUserPermissionsToPAM(int accessUserId, int groupId, int updatedBy);
int RevokePamAccess(Guid accessToken, int revokedBy);
void SetPamCurrentAccessStatusRevoked(int requestId, int updatedBy);
/// <summary>
/// Returns an EntraAccessAssignmentRemovingType value and takes the access item id as a string.
/// </summary>
EntraAccessAssignmentRemovingType RemoveUserEntraAccessAssignment(int accessUserId, string accessItemId, int pamRequestId, int updatedBy, PimAccessItemType accessItemType);
int SendPrivilegedAccessCreationConfirmEmail(Guid accessTokenGuid, int userId);
int SendPrivilegedAccessCreationConfirmSms(Guid accessTokenGuid, int userId);
void PAMRequestReviewedSendNotificationsBackgroundTask(PrivilegedAccessManagementRequest request, string ipAddress);
/// <summary>
/// Takes all request data, token, authorizer ids and the shadow group and PIM collections as
/// separate arguments.
/// </summary>
void PAMRequestCreatedSendNotificationsBackgroundTask(CreatePAMRequestData requestData, Guid accessTokenGuid, int[] pamAuthorizersIds, IList<ServicePAMShadowGroup> shadowGroups, DirectoryRole[] pimRoles, PimEligibleEntraGroup[] pimGroups);
/// <summary>
/// Each conditional-access group update has a synchronous and a Task-returning variant with the
/// same parameters.
/// </summary>
void UpdateGroupMembershipForBlockLegacyAuthenticationConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings);
Task UpdateGroupMembershipForBlockLegacyAuthenticationConditionalAccessPolicyAsync(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings);
void UpdateBlockLegacyAuthenticationAccessForO365User(int itemId, int accountId);
void UpdateBlockLegacyAuthenticationAccessForUser(int itemId, ExchangeAccount account);
void UpdateBlockLegacyAuthenticationAccessForUserInternalBackground(int itemId, ExchangeAccount account);
List<ExchangeAccount> GetOrganizationGlobalAdministratorUsers(int itemId);
List<Organization> GetOrganizationsWithO365Settings(int userId);
List<OrganizationUser> GetOrganizationAllDeletedUsers(int itemId);
OrgEntities[] GetAllOrgUsers(int[] orgItemIds);
string GetOrgUserDisplayName(int orgUserId);
OrganizationUserExtra[] PopulateOrganizationUsersByLastLoginDate(Organization organization, List<OrganizationUser> organizationUsers);
OrganizationAzureSecuritySettings GetOrganizationAzureSecuritySettings(int itemId);
int UpdateOrganizationAzureSecuritySettings(int itemId, OrganizationAzureSecuritySettings settings);
int ResetOrganizationConnectWiseSettingsToServiceLevel(int itemId);
EsOrganizationMicrosoft365SecuritySettingsModel GetOrganizationMicrosoft365SecuritySettings(int itemId);
int UpdateOrganizationMicrosoft365SecuritySettings(int itemId, EsOrganizationMicrosoft365SecuritySettingsModel settings);
/// <summary>
/// Takes the service level array and the PackageContext from the caller.
/// </summary>
ServiceLevel GetUserServiceLevel(OrganizationUser user, ServiceLevel[] serviceLevels, PackageContext cntx);
int AddSecurityComplianceBaselinePolicySettingState(SecurityComplianceBaselinePolicySettingState securityComplianceBaselinePolicySettingState);
void UpdateSecurityComplianceBaselinePolicySettingState(SecurityComplianceBaselinePolicySettingState securityComplianceBaselinePolicySettingState);
IEnumerable<SecurityComplianceBaselinePolicySettingState> GetSecurityComplianceBaselinePolicySettingsState(int itemId);
void SetExchangeAccountEmailSignature(int accountId, int? signatureId);
/// <summary>
/// The custom field members take a nullable organization id, so null can be passed in place of an
/// id.
/// </summary>
CustomField[] GetCustomFields(int? itemId);
int AddCustomFields(int? orgItemId, CustomField[] customFields);
int UpdateCustomFields(int? orgItemId, CustomField[] customFields);
int DeleteCustomFields(int? orgItemId, int[] ids);
/// <summary>
/// Stores a token hash string, and ValidateRdsToken takes a hash with the login and organization
/// id.
/// </summary>
void SetExchangeAccountsRdsToken(int accontId, string tokenHash);
ValidateRdsTokenResult ValidateRdsToken(string login, string tokenHash, int orgItemId);
void UpdateOrganizationEmailDisclaimerSettings(int itemId, ExchangeDisclaimerSettings settings);
ExchangeDisclaimerSettings GetOrganizationEmailDisclaimerSettings(int itemId);
/// <summary>
/// accountIdsWithP2 is a HashSet&lt;int&gt; defaulting to null. The same five-member shape (sync,
/// async, by account id, by account, InternalBackground) repeats for each identity-protection
/// policy below.
/// </summary>
void UpdateGroupMembershipForLowRiskySignInRequireMfaConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null);
Task UpdateGroupMembershipForLowRiskySignInRequireMfaConditionalAccessPolicyAsync(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null);
void UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(int itemId, int accountId);
void UpdateIdentityProtectionLowRiskySignInRequireMfaForUser(int itemId, ExchangeAccount account);
void UpdateIdentityProtectionLowRiskySignInRequireMfaForUserInternalBackground(int itemId, ExchangeAccount account);
/// <summary>
/// Same five-member shape as the low-risk sign-in family.
/// </summary>
void UpdateGroupMembershipForLowRiskyUserRequirePwChangeConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null);
Task UpdateGroupMembershipForLowRiskyUserRequirePwChangeConditionalAccessPolicyAsync(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null);
void UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(int itemId, int accountId);
void UpdateIdentityProtectionLowRiskyUserRequirePwChangeForUser(int itemId, ExchangeAccount account);
void UpdateIdentityProtectionLowRiskyUserRequirePwChangeForUserInternalBackground(int itemId, ExchangeAccount account);
/// <summary>
/// Same five-member shape as the other risk families.
/// </summary>
void UpdateGroupMembershipForMedHighRiskySignInBlockConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null);
Task UpdateGroupMembershipForMedHighRiskySignInBlockConditionalAccessPolicyAsync(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null);
void UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(int itemId, int accountId);
void UpdateIdentityProtectionMedHighRiskySignInBlockForUser(int itemId, ExchangeAccount account);
void UpdateIdentityProtectionMedHighRiskySignInBlockForUserInternalBackground(int itemId, ExchangeAccount account);
/// <summary>
/// Same five-member shape as the other risk families.
/// </summary>
void UpdateGroupMembershipForMedHighRiskyUserBlockConditionalAccessPolicy(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null);
Task UpdateGroupMembershipForMedHighRiskyUserBlockConditionalAccessPolicyAsync(int itemId, OrganizationAzureSecuritySettings azureSecuritySettings, HashSet<int> accountIdsWithP2 = null);
void UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(int itemId, int accountId);
void UpdateIdentityProtectionMedHighRiskyUserBlockForUser(int itemId, ExchangeAccount account);
void UpdateIdentityProtectionMedHighRiskyUserBlockForUserInternalBackground(int itemId, ExchangeAccount account);
OrganizationUser GetAccountById(int id);
/// <summary>
/// Adds an actorId before the account id, with both as ints.
/// </summary>
OrganizationUser GetAccountByIdForActor(int actorId, int id);
/// <summary>
/// Returns DateTimeOffset? through Task, so the awaited value may be null.
/// </summary>
Task<DateTimeOffset?> GetUserLastLogonDate(FtpAccount ftpAccount, StringDictionary ftpSettings);
Task SetOrganizationUserIsVip(int itemId, int accountId, bool isVip);
/// <summary>
/// result and allschedules are reference-type arguments owned by the caller, so any changes the
/// implementation makes to them are visible to the caller. The user-sync variant shares this
/// signature.
/// </summary>
void CreateScheduledTaskByPolicyForOrg(int userId, Organization org, ResultObject result, int packageId, List<ScheduleInfo> allschedules);
void CreateUserSyncTaskByPolicyForOrg(int userId, Organization org, ResultObject result, int packageId, List<ScheduleInfo> allschedules);
void UpdateIntuneScheduleForAllOrgs(int userId);
bool OrgHasOfferWithIntuneResourceGroup(int orgItemId);
void RemoveUserSyncTaskSchedulesForOrg(int orgItemId, int packageId);
void ReconcileRepairOneDriveShortcutsTaskForOrg(int orgItemId);
void ReconcileActiveUserRolesComplianceCheckTaskForOrg(int orgItemId);
void UpdateSecurityComplianceMfaStateForUser(int itemId, int accountId);
void UpdateSecurityComplianceMfaStateForUserInternal(int itemId, int accountId);
void SendResetUserPasswordPincodeEmail(OrganizationUser user, string pincode, string ip);
void SendResetUserPasswordPincodeSms(OrganizationUser user, string pincode, string ip);
Task<EmailSignature[]> GetEmailSignaturesByAccountId(int orgItemId, int accountId, bool personal);
Task<EmailSignature[]> GetAllEmailSignaturesByAccountId(int orgItemId, int accountId);
/// <summary>
/// createInRemoteAdDeviceId is int?, and newRemoteAdMappedUsers is a List that the caller passes
/// in.
/// </summary>
void SetupRemoteAdMapping(int? createInRemoteAdDeviceId, int itemId, int accountId, string passwordString, List<RemoteAdUser> newRemoteAdMappedUsers, bool isRemoteAdAllowed);
SyncGroupWithO365Result SyncEntraIdGroupWithAdGroupMembers(int itemId, OrganizationSecurityGroup groupAccount, ExchangeAccount[] entraIdGroupMembers, ExchangeAccount[] adGroupO365Members);
Task ExecuteOrgUserDeferredOnOff(int accountId, bool activate, CreateUserTaskExecuteDataModel data);
/// <summary>
/// The scheduling member returns an int, while cancel and get return ScheduleInfo by account id.
/// </summary>
int ScheduleOrgUserDeferredOnOff(int orgItemId, int accountId, DateTime scheduleDate, bool activate, CreateUserTaskExecuteDataModel data);
ScheduleInfo CancelScheduledOrgUserDeferredOnOff(int accountId);
ScheduleInfo GetScheduledOrgUserDeferredOnOff(int accountId);
List<ScheduleInfo> GetAllOrgUserDeferredOnOffSchedules(int orgItemId);
Task<PagedData<PendingActiveUserRequest>> GetPendingActiveUserRequests(int organizationId, DataQueryOptions queryOptions);
Task<ActiveUserRequestDetails> GetActiveUserRequestById(int requestId);
Task<int?> GetActiveUserRequestOrganizationId(int requestId);
bool IsPendingActiveUserRequestsEnabled();
/// <summary>
/// Each request kind has two overloads, with and without an ActiveUserRequestSource, and both
/// return Result&lt;int&gt; through Task.
/// </summary>
Task<Result<int>> AddCreateUserRequestAsync(CreateActiveUserRequestData data);
Task<Result<int>> AddCreateUserRequestAsync(CreateActiveUserRequestData data, ActiveUserRequestSource source);
Task<Result<int>> AddUpdateUserRequestAsync(UpdateActiveUserRequestData data);
Task<Result<int>> AddUpdateUserRequestAsync(UpdateActiveUserRequestData data, ActiveUserRequestSource source);
Task<Result<int>> AddDisableUserRequestAsync(DisableActiveUserRequestData data);
Task<Result<int>> AddDisableUserRequestAsync(DisableActiveUserRequestData data, ActiveUserRequestSource source);
/// <summary>
/// Takes the approval decision and a rejection reason string in one call.
/// </summary>
Task ProcessActiveUserRequest(int requestId, bool isApproved, string rejectionReason);
CreateUserAutomationIntegrationRequiredFields GetCreateUserAutomationIntegrationRequiredFields(int orgId);
bool GetOrganizationAutomationIntegrationAutoApproveSettings(int orgId, ActiveUserRequestType requestType);
/// <summary>
/// Lookup members return LookupItem&lt;int&gt; or LookupItem&lt;string&gt; lists. Only the country
/// and state lookups are Task-returning.
/// </summary>
List<LookupItem<int>> GetOrganizationsLookup();
List<LookupItem<int>> GetLocationsLookup(int orgId);
List<LookupItem<int>> GetServiceLevelsLookup(int orgId);
List<LookupItem<int>> GetDisclaimersLookup(int orgId);
List<LookupItem<int>> GetEmailSignaturesLookup(int orgId);
List<LookupItem<int>> GetDeviceProfilesLookup(int orgId);
List<LookupItem<int>> GetOrgUsersLookup(int orgId);
List<LookupItem<string>> GetOrgDomainsLookup(int orgId);
List<LookupItem<string>> GetQuotedOffersLookup(int orgId);
Task<List<LookupItem<int>>> GetCountriesLookup();
Task<List<LookupItem<string>>> GetStatesLookup(int countryId);
/// <summary>
/// Returns an OrganizationUser array for an organization item id.
/// </summary>
OrganizationUser[] GetMigrationDestinationUsers(int orgItemId);
}
}
