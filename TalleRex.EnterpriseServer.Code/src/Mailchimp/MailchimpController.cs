/*
 * Synchronizes the mailbox users of a customer's hosted organizations into one or more Mailchimp
 * lists, and can mail a report of the outcome. SyncMailchimpMembers runs as a task. It collects
 * every organization under the customer's packages and loads each organization's person mailboxes
 * that have a primary address, dropping users excluded from sync. Then, for each list, it aligns
 * merge fields, adds or updates members whose fields or tags differ, and removes subscribed
 * members that match no user. Each step appends a MailchimpSyncResultItem to one shared result
 * list, which SendMailchimpSyncReport can render through a mail template.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    /// <summary>
    /// Dependencies are held as Defer wrappers and read through .Value at each use. The task
    /// manager is used directly for log lines, task parameters and interruption points.
    /// </summary>
    public class MailchimpController : IMailchimpController, IController
    {
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IReportController> _reportController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IMailHelper> _mailHelper;

        public MailchimpController(
            Defer<IPackageController> packageController,
            Defer<IUserController> userController,
            Defer<IOrganizationController> organizationController,
            Defer<IReportController> reportController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            ITaskManager taskManager,
            Defer<IMailHelper> mailHelper
            )
        {
            _packageController = packageController;
            _userController = userController;
            _organizationController = organizationController;
            _reportController = reportController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _exchangeServerController = exchangeServerController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

        private const string OnMicrosoftCom = ".onmicrosoft.com";

        /// <summary>
        /// The result list is captured by the task action and filled while it runs, then returned
        /// once RunActionInsideTask comes back. Users are loaded once and reused for every list id.
        /// One API client, built from the MAILCHIMP_POLICY key in this user's settings, serves all
        /// lists.
        /// </summary>
        public List<MailchimpSyncResultItem> SyncMailchimpMembers(int userId, string[] listIds)
        {
            var result = new List<MailchimpSyncResultItem>();
            _taskManager.RunActionInsideTask("MAILCHIMP_SERVICE", "SyncMailchimpMembers", () =>
            {
                var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                var packages = _packageController.Value.GetMyPackages(user.Id);
                var organizationIds = CollectOrganizations(packages);
                var allCynedexUsers = GetAllCynedexUsers(organizationIds, out var allOrganizationsLoaded);
                // Excluded users are removed before any list is handled, so they are never added
                // or updated, and they do not protect a matching subscriber from deletion.
                allCynedexUsers = allCynedexUsers.Where(u => !u.ExcludeFromMailchimpSync).ToList();
                var mailchimpClient = new MailchimpApiClient(_userController.Value.GetUserSettings(user.Id, UserSettings.MAILCHIMP_POLICY)[UserSettings.MAILCHIMP_POLICY_API_KEY]);
                var mergeFieldsManager = new MergeFieldsManager(mailchimpClient);

                foreach (var listId in listIds)
                {
                    // Checked once per list. The same call appears once per user and once per
                    // deleted member, so a stop request takes effect between single API calls.
                    _taskManager.InterruptionPoint();
                    try
                    {
                        // Merge fields are aligned before members are read, so that later
                        // merge-field comparisons and writes use the list's current field set.
                        mergeFieldsManager.SyncMergeFields(listId);
                    }
                    catch (MailChimpApiException ex)
                    {
                        // A Mailchimp API error here ends the whole sync, including any lists not
                        // yet processed, and surfaces only the API's detail text. Other exception
                        // types pass through unwrapped.
                        throw new BasePanelException(ex.ErrorResponse.Detail);
                    }
                    // Members are fetched once per list and shared by add/update and delete. The
                    // delete pass therefore sees the list as it was before this pass added anyone.
                    var allMailchimpMembers = mailchimpClient.GetMembers(listId);
                    AddOrUpdateMailchimpMembers(allCynedexUsers, allMailchimpMembers, mergeFieldsManager, mailchimpClient, result, listId);
                    // Deletion runs after add/update for the same list. A member is deleted only
                    // if no synced user shares its address, so users who are excluded from sync or
                    // who fail to sync still have their subscriptions removed. It is skipped when
                    // an organization's users could not be loaded, as their members would then
                    // look orphaned.
                    if (allOrganizationsLoaded)
                        DeleteMailchimpMembers(mailchimpClient, allCynedexUsers, allMailchimpMembers, result, listId);
                    else
                        _taskManager.WriteWarning($"Delete skipped for listId={listId}: not every organization's users were loaded.");
                }
            }, false);
            return result;
        }

        /// <summary>
        /// Licenses with an empty OfferId are skipped. For each remaining license the offer's
        /// resource group names are mapped to enum values, and names that match no enum member are
        /// dropped. Distinct collapses duplicates across licenses: two licenses whose offers both
        /// name the same group yield one entry.
        /// </summary>
        public O365ResourceGroups[] GetUserO365ResourceGroups(int accountId, int itemId)
        {
            var licenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId, false, false);
            var rg = new List<O365ResourceGroups>();

            foreach (var license in licenses)
            {
                if (!string.IsNullOrEmpty(license.OfferId))
                {
                    var offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId, false);
                    if (offer?.ResourceGroups != null)
                    {
                        // Parse runs only on names that TryParse has already accepted, so the cast
                        // never sees an unparseable name.
                        rg.AddRange(offer.ResourceGroups
                            .Where(r => Enum.TryParse<O365ResourceGroups>(r.Name, out _))
                            .Select(r => (O365ResourceGroups)Enum.Parse(typeof(O365ResourceGroups), r.Name)));
                    }
                }
            }

            return rg.Distinct().ToArray();
        }

        /// <summary>
        /// A null user throws before any template lookup. The template "MailChimpSyncReportLetter"
        /// is loaded for this user, and its HTML or text body is chosen by user.HtmlMail. A
        /// non-empty email argument replaces the user's own address as the recipient.
        /// </summary>
        public void SendMailchimpSyncReport(UserInfo user, IEnumerable<MailchimpSyncResultItem> reportItems, string email, string listName, string listId)
        {
            ArgumentNullException.ThrowIfNull(user, nameof(user));
            var template = _userController.Value.GetMailTemplate(user.UserId, "MailChimpSyncReportLetter");
            var from = template.From;
            var cc = template.CC;
            var priority = template.Priority;
            var subject = template.Subject;
            var body = user.HtmlMail ? template.HtmlBody : template.TextBody;
            var vars = new MailchimpSyncReportLetter
            {
                ListName = listName,
                ListId = listId,
                LogItems = reportItems.Select(ri => new MailchimpSyncReportItem
                {
                    Action = ri.Operation,
                    OrganizationName = ri.OrgName,
                    UserPrincipalName = ri.UserPrincipalName,
                    ErrorMessage = ri.ErrorMessage
                }).ToArray()
            }.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            // Body and subject are evaluated against the same variable table, so list name and id
            // placeholders work in both.
            var parsedMessage = _packageController.Value.EvaluateTemplate(body, vars);
            var parsedSubject = _packageController.Value.EvaluateTemplate(subject, vars);
            var toAddr = string.IsNullOrEmpty(email) ? user.Email : email;
            // The recipient and the evaluated subject are recorded on the task before sending, so
            // they are logged even if sending fails.
            _taskManager.WriteParameter("to", toAddr);
            _taskManager.WriteParameter("subject", parsedSubject);

            _mailHelper.Value.SendMessage(from, toAddr, cc, parsedSubject, parsedMessage, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail, null, null, null, null);
        }

        /// <summary>
        /// A member is deleted only if its status equals Subscribed, ignoring case, and its
        /// email_address matches no user's primary address, ignoring case. Every member is checked
        /// against every user. Delete results carry an empty organization name and put the address
        /// where the user principal name goes.
        /// </summary>
        private void DeleteMailchimpMembers(MailchimpApiClient mailchimpClient, IEnumerable<OrganizationUserExtra> allCynedexUsers, IEnumerable<JObject> allMailchimpMembers,
            ICollection<MailchimpSyncResultItem> result, string listId)
        {
            foreach (var member in allMailchimpMembers
                         .Where(m => m.Value<string>("status").EqualsCI(SubscriberStatus.Subscribed.ToString()))
                         .Where(m => allCynedexUsers.All(u => !u.PrimaryEmailAddress.EqualsCI(m.Value<string>("email_address")))))
            {
                _taskManager.InterruptionPoint();
                var emailAddress = member.Value<string>("email_address");
                // Each failure is recorded with its message and logged as a warning, and the loop
                // continues with the next member.
                try
                {
                    mailchimpClient.DeleteMember(emailAddress, listId);

                    result.Add(new MailchimpSyncResultItem("Delete", "", emailAddress, null, listId));
                    _taskManager.Write($"Delete '{emailAddress}': Success");
                }
                catch (MailChimpApiException ex)
                {
                    result.Add(new MailchimpSyncResultItem("Delete", "", emailAddress, ex.ErrorResponse.Detail, listId));
                    _taskManager.WriteWarning($"Delete '{emailAddress}': {ex.ErrorResponse.Detail}");
                }
                catch (Exception ex)
                {
                    result.Add(new MailchimpSyncResultItem("Delete", "", emailAddress, ex.Message, listId));
                    _taskManager.WriteWarning($"Delete '{emailAddress}': {ex.Message}");
                }
            }
        }

        /// <summary>
        /// The out flag starts true and turns false if any organization throws. Users already
        /// gathered from other organizations are kept either way. Users who appear in more than one
        /// organization are added once per organization.
        /// </summary>
        private List<OrganizationUserExtra> GetAllCynedexUsers(List<int> organizationItemIds, out bool allOrganizationsLoaded)
        {
            var allCynedexUsers = new List<OrganizationUserExtra>();
            allOrganizationsLoaded = true;
            foreach (var orgItemId in organizationItemIds)
            {
                try
                {

                    // Users without a primary email address are skipped, because matching and
                    // deletion both rely on it. A failure in one organization is logged and does
                    // not stop the others; the delete pass is then skipped, so that
                    // organization's subscribers are not treated as orphaned.
                    foreach (var user in GetOrganizationUsers(orgItemId).Where(u => !string.IsNullOrEmpty(u.PrimaryEmailAddress)))
                    {
                        allCynedexUsers.Add(user);
                    }

                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"ItemId = {orgItemId}");
                    allOrganizationsLoaded = false;
                }
            }

            return allCynedexUsers;
        }

        /// <summary>
        /// Organization and package owner are looked up per user. These lookups sit outside
        /// SyncOrgUserWithMailchimp's try, so an exception from them is not recorded per user; it
        /// leaves this method.
        /// </summary>
        private void AddOrUpdateMailchimpMembers(List<OrganizationUserExtra> allCynedexUsers, List<JObject> allMailchimpMembers, MergeFieldsManager mergeFieldsManager,
            MailchimpApiClient mailchimpClient, List<MailchimpSyncResultItem> result, string listId)
        {
            _taskManager.Write("Start sync with Mailchimp listId=" + listId);
            var memberTagSnapshots = new List<string[]>();
            foreach (var orgUser in allCynedexUsers)
            {
                _taskManager.InterruptionPoint();
                var org = _organizationController.Value.GetOrganization(orgUser.ItemId, false);
                var customer = _packageController.Value.GetPackageOwner(org.PackageId);
                // A null return means the user failed. Only users left in sync contribute tag
                // snapshots, so the "members" figure in the count line can be lower than the
                // number of users.
                var tags = SyncOrgUserWithMailchimp(allMailchimpMembers, mergeFieldsManager, mailchimpClient, result, listId, orgUser, org, customer);
                if (tags != null)
                    memberTagSnapshots.Add(tags);
            }
            _taskManager.Write(FormatTagCounts(listId, memberTagSnapshots));
            _taskManager.Write("End sync with Mailchimp listId=" + listId);
        }

        /// <summary>
        /// Formats tag counts after sync for audit logs.
        /// </summary>
        public static string FormatTagCounts(string listId, IReadOnlyCollection<string[]> memberTags)
        {
            // Only names in MergeFieldsManager.TagNames are counted, by exact string match; other
            // tags are ignored. Example: snapshots [["A","B"],["B"]] with TagNames ["A","B","C"]
            // give "Tag counts listId=L: members=2, A=1, B=2, C=0".
            ArgumentNullException.ThrowIfNull(memberTags);

            var countParts = MergeFieldsManager.TagNames
                .Select(tag => $@"{tag}={memberTags.Count(tags => tags.Contains(tag))}");

            return $"Tag counts listId={listId}: members={memberTags.Count}, {string.Join(", ", countParts)}";
        }

        /// <summary>
        /// The desired merge fields and tags are built first, then compared with the existing
        /// member found by address. A write is sent only if the member is missing or its fields or
        /// tags differ. The method returns the desired tags when the member already matches or the
        /// write succeeds, and null on any failure.
        /// </summary>
        private string[] SyncOrgUserWithMailchimp(List<JObject> allMailchimpMembers, MergeFieldsManager mergeFieldsManager, MailchimpApiClient mailchimpClient, 
            List<MailchimpSyncResultItem> result, string listId, OrganizationUserExtra orgUser, Organization org, UserInfo customer)
        {
            try
            {
                var userMergeFields = mergeFieldsManager.GetUserMergeFields(orgUser, org, customer);
                var o365Licenses = GetUserO365ResourceGroups(orgUser.AccountId, org.Id);
                var userTags = mergeFieldsManager.GetUserTags(orgUser, o365Licenses);
                // Find returns the first member whose address matches ignoring case, so only that
                // member is compared and updated.
                var member = allMailchimpMembers.Find(m => m.Value<string>("email_address").EqualsCI(orgUser.PrimaryEmailAddress));
                var memberMergeFields = member?.Value<JObject>("merge_fields");
                // memberTags is null when there is no member or the member has no tags array.
                // CompareTags then receives null.
                var memberTags = member?.Value<JArray>("tags")?.Select(t => t.Value<string>("name")).ToArray();

                if (member == null || !mergeFieldsManager.CompareMergeFields(userMergeFields, memberMergeFields) || !mergeFieldsManager.CompareTags(userTags, memberTags))
                {
                    // The label depends only on whether a member was found. A user whose address
                    // is absent from the list is reported as "Add", while any differing field or
                    // tag is reported as "Update".
                    var operation = member == null ? "Add" : "Update";
                    try
                    {
                        // The same call serves both add and update, and it always passes
                        // Subscribed as the status.
                        mailchimpClient.AddOrUpdateMember(orgUser.PrimaryEmailAddress, SubscriberStatus.Subscribed, userMergeFields, userTags, listId);

                        result.Add(new MailchimpSyncResultItem(operation, org.Name, orgUser.UserPrincipalName, null, listId));
                        _taskManager.Write($"{operation} '{org.Name}:{listId}' {orgUser.UserPrincipalName}: Success");
                    }
                    catch (MailChimpApiException ex)
                    {
                        result.Add(new MailchimpSyncResultItem(operation, org.Name, orgUser.UserPrincipalName, ex.ErrorResponse.Detail, listId));
                        _taskManager.WriteWarning($"{operation} '{org.Name}:{listId}' {orgUser.UserPrincipalName}: {ex.GetType()} {ex.ErrorResponse.Detail}");
                        // The merge fields and tags that were sent are logged as indented JSON, so
                        // a rejected payload can be inspected from the task log.
                        _taskManager.WriteWarning($"{operation} '{org.Name}:{listId}' {orgUser.UserPrincipalName}: fields:{JsonConvert.SerializeObject(userMergeFields, Formatting.Indented)}");
                        _taskManager.WriteWarning($"{operation} '{org.Name}:{listId}' {orgUser.UserPrincipalName}: tags:{JsonConvert.SerializeObject(userTags, Formatting.Indented)}");
                        return null;
                    }
                    catch (Exception ex)
                    {
                        result.Add(new MailchimpSyncResultItem(operation, org.Name, orgUser.UserPrincipalName, ex.Message, listId));
                        _taskManager.WriteWarning($"{operation} '{org.Name}:{listId}' {orgUser.UserPrincipalName}: {ex.GetType()} {ex.Message}");
                        return null;
                    }
                }
                return userTags;
            }
            catch (Exception ex)
            {
                result.Add(new MailchimpSyncResultItem("", org.Name, orgUser.UserPrincipalName, ex.Message, listId));
                _taskManager.WriteError(ex, $"Sync user Error upn='{orgUser.UserPrincipalName}'; PrimaryEmailAddress='{orgUser.PrimaryEmailAddress}'");
                return null;
            }
        }

        /// <summary>
        /// The status string is parsed ignoring case, so "SUBSCRIBED" gives Subscribed. A string
        /// that names no enum member falls back to Subscribed instead of throwing.
        /// </summary>
        private static SubscriberStatus GetMemberStatus(JToken member)
        {
            try
            {
                return Enum.Parse<SubscriberStatus>(member.Value<string>("status"), true);
            }
            catch (ArgumentException)
            {
                return SubscriberStatus.Subscribed;
            }
        }

        /// <summary>
        /// Users and organization data come from the report controller. The user list is cut to
        /// users with a primary address that lacks the onmicrosoft suffix, then to person
        /// mailboxes. Extended records are loaded only if someone remains.
        /// </summary>
        private OrganizationUserExtra[] GetOrganizationUsers(int itemId)
        {
            _taskManager.Write("StartGettingUsers. ItemId=" + itemId);
            var initialUserDatas = new List<ExchangeUsersReport.InitialUserData>();
            // This dictionary is filled by AddInitialOrganizationDataForOrganization and passed on
            // to GetOrganizationUsersExtraOptimized.
            var initialOrganizationData = new ConcurrentDictionary<int, ExchangeUsersReport.InitialOrganizationData>();
            _reportController.Value.AddInitialUsersDataFromOrganization(itemId, initialUserDatas);

            _reportController.Value.AddInitialOrganizationDataForOrganization(itemId, null, initialOrganizationData);
            _taskManager.Write("Start getting Users with mailboxes only. ItemId=" + itemId);
            initialUserDatas = GetMailboxesOnly(
                itemId,
                initialUserDatas.Where(u => !string.IsNullOrEmpty(u.User.PrimaryEmailAddress) && !u.User.PrimaryEmailAddress.Contains(OnMicrosoftCom, StringComparison.InvariantCultureIgnoreCase)).ToList());
            var organizationUsers = Array.Empty<OrganizationUserExtra>();
            // With no users left, the method returns an empty array and makes no extended-user
            // call, so the first-entry lookups below never see an empty list.
            if (!initialUserDatas.Any()) return organizationUsers;

            // The Exchange and organization service ids are read from the first remaining entry
            // and used for the whole organization.
            var exchangeServiceId = initialUserDatas[0].ExchangeServiceId;
            var organizationServiceId = initialUserDatas[0].OrganizationServiceId;

            _taskManager.Write("Start getting Users General settings. ItemId=" + itemId);
            organizationUsers = _organizationController.Value.GetOrganizationUsersExtraOptimized(
                exchangeServiceId, organizationServiceId, initialUserDatas, initialOrganizationData, new LockingOperations(), false);

            return organizationUsers;
        }

        private List<ExchangeUsersReport.InitialUserData> GetMailboxesOnly(int itemId, List<ExchangeUsersReport.InitialUserData> initialUserDatas)
        {
            var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            // Pure read-only means the settings exist, have a tenant id, grant read-only app
            // permissions and disallow user management. Null settings fail the property pattern
            // and give false.
            var isPureReadOnly = organizationO365Settings is { TenantId: not null, AppPermissionsReadOnly: true, AppPermissionsAllowUserManagement: false };

            return initialUserDatas
                .Where(u => IncludeInMailboxesOnly(u.User.AccountType, u.User.IsO365Account, isPureReadOnly))
                .ToList();
        }

        /// <summary>
        /// Determines whether a user should be included in the Mailchimp mailboxes-only sync.
        /// O365SharedMailbox: only for O365 accounts with app read-only + no user management; other person mailboxes: always.
        /// </summary>
        public static bool IncludeInMailboxesOnly(ExchangeAccountType accountType, bool isO365Account, bool isPureReadOnlyOrganization)
        {
            // Non-person types are rejected first. OnlineSharedMailbox is kept only for an O365
            // account in a pure read-only organization, and any other type is kept. For example,
            // OnlineSharedMailbox with isO365Account true but a non-read-only organization gives
            // false, while a type outside both checks gives true.
            if (IsNonPersonMailboxType(accountType))
                return false;
            return accountType != ExchangeAccountType.OnlineSharedMailbox
                || (isO365Account && isPureReadOnlyOrganization);
        }

        /// <summary>
        /// SharedMailbox is always excluded here. OnlineSharedMailbox is not on this list;
        /// IncludeInMailboxesOnly decides it conditionally.
        /// </summary>
        private static bool IsNonPersonMailboxType(ExchangeAccountType accountType) => accountType is
            ExchangeAccountType.Room or
            ExchangeAccountType.Equipment or
            ExchangeAccountType.SharedMailbox or
            ExchangeAccountType.Contact or
            ExchangeAccountType.DistributionList or
            ExchangeAccountType.OnlineRoomMailbox;

        /// <summary>
        /// Organization ids are flattened from each package's Exchange organizations in package
        /// order. An organization returned for more than one package is listed, and later loaded,
        /// once per package.
        /// </summary>
        private List<int> CollectOrganizations(List<PackageInfo> packages)
        {
            var organizationIds = new List<int>();
            foreach (var package in packages)
            {
                var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                foreach (var organization in organizations)
                {
                    organizationIds.Add(organization.Id);
                }
            }
            return organizationIds;
        }
    }
}
