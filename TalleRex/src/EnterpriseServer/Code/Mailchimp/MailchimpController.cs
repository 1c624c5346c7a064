/*
 * Pushes the users of the organisations in a user's packages into Mailchimp audience lists and can
 * email a report of the outcome. SyncMailchimpMembers runs the work as a logged task: it collects
 * the organisation ids, loads their users, then for each list syncs merge fields and adds or
 * updates members that differ. Deletion of unmatched subscribers runs only when every organisation
 * loaded. Each outcome is appended to one shared list of MailchimpSyncResultItem, which
 * SendMailchimpSyncReport can turn into a templated email.
 */
using TalleRex.CoreEnterpriseServer;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common;
using TalleRex.Extensions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    /// <summary>
    /// Mailchimp Controller.
    /// </summary>
    public class MailchimpController : Singleton<MailchimpController>, IMailchimpController
    {
        #region Constructor

        /// <summary>
        /// Holds each dependency as a Lazy, so a controller is resolved only on the first use of
        /// its Value in a sync or report call.
        /// </summary>
        public
        MailchimpController
        (
            Lazy<IPackageController> packageController,
            Lazy<IUserController> userController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IReportController> reportController,
            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Lazy<IExchangeOnlineController> exchangeOnlineController,
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper
        )
        {
            _packageController = packageController;
            _userController = userController;
            _organizationController = organizationController;
            _reportController = reportController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _exchangeOnlineController = exchangeOnlineController;
            _exchangeServerController = exchangeServerController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

    #endregion

    #region Fields
    private readonly Lazy<IPackageController> _packageController;
    private readonly Lazy<IUserController> _userController;
    private readonly Lazy<IOrganizationController> _organizationController;
    private readonly Lazy<IReportController> _reportController;
    private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly Lazy<IExchangeOnlineController> _exchangeOnlineController;
    private readonly Lazy<IExchangeServerController> _exchangeServerController;
    private readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
    private readonly Lazy<ITaskManager> _taskManager;
    private readonly Lazy<IMailHelper> _mailHelper;
    /// <summary>
    /// Suffix matched against lowercased primary addresses in GetOrganizationUsers to drop tenant
    /// default-domain addresses from the sync.
    /// </summary>
    private const string OnMicrosoftCom = ".onmicrosoft.com";

    #endregion

    #region Methods

    /// <summary>
    /// Returns one result item per add, update, delete or per-user error across all listIds; users
    /// whose fields and tags already match produce no item. The list is filled by the action passed
    /// to RunActionInsideTask and returned after that call.
    /// </summary>
    public List<MailchimpSyncResultItem> SyncMailchimpMembers(int userId, string[] listIds)
    {
        var result = new List<MailchimpSyncResultItem>();
        
        _taskManager.Value.RunActionInsideTask("MAILCHIMP_SERVICE", "SyncMailchimpMembers", () =>
        {
            var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

            var packages = _packageController.Value.GetMyPackages(user.Id);
            var organizationItemIds = CollectOrganizations(packages);
            // The out flag is false when any organisation threw while loading, and it gates the
            // delete pass below.
            var allCynedexUsers = GetAllCynedexUsers(organizationItemIds, out var allOrganizationsLoaded);

            // Excluded users are dropped before both passes, so a subscribed member with an
            // excluded user's address counts as unmatched in the delete pass.
            allCynedexUsers = allCynedexUsers.Where(u => !u.ExcludeFromMailchimpSync).ToList();

            var mailchimpPolicySettings = _userController.Value.GetUserSettings(user.Id, "MailchimpPolicy");
            // The API key comes from the user's "MailchimpPolicy" settings, and one client and one
            // merge-fields manager are shared by every list in this run.
            var mailchimpClient = new MailchimpApiClient(mailchimpPolicySettings["MailchimpPolicyApiKey"]);
            var mergeFieldsManager = new MergeFieldsManager(mailchimpClient);

            foreach (var listId in listIds)
            {
                try
                {
                    // A merge-field sync failure is rethrown with only the API's error detail,
                    // which ends the whole run, so lists after this one are not processed.
                    mergeFieldsManager.SyncMergeFields(listId);
                }
                catch (MailChimpApiException mEx)
                {
                    throw new ApplicationException(mEx.ErrorResponse.Detail);
                }

                // Fetched once per list; the same snapshot drives both matching in add/update and
                // the search for members to delete.
                var allMailchimpMembers = mailchimpClient.GetMembers(listId);

                AddOrUpdateMailchimpMembers(allCynedexUsers, allMailchimpMembers, mergeFieldsManager, mailchimpClient, result, listId);
                // Deletion runs after add/update and uses the member list fetched before it, so
                // members added in this pass are not in that list and cannot be picked up for
                // deletion. It is skipped when an organisation's users could not be loaded, as
                // their members would then look orphaned.
                if (allOrganizationsLoaded)
                    DeleteMailchimpMembers(mailchimpClient, allCynedexUsers, allMailchimpMembers, result, listId);
                else
                    _taskManager.Value.WriteWarning($"Delete skipped for listId={listId}: not every organisation's users were loaded.");
            }
        });

        return result;
    }

    private void DeleteMailchimpMembers(MailchimpApiClient mailchimpClient, List<OrganizationUserExtra> allCynedexUsers, List<JObject> allMailchimpMembers, List<MailchimpSyncResultItem> result, string listId)
    {
        // Only members with status "subscribed" (case-insensitive) are candidates, so unsubscribed
        // or cleaned members are never deleted here.
        var mailchimpSubscribedUsers = allMailchimpMembers.Where(m => m.Value<string>("status").EqualsCI("subscribed"));
        // A subscribed member is deleted only when no collected user has that primary address,
        // compared case-insensitively.
        var mailchimpUsersForDelete = mailchimpSubscribedUsers.Where(m => allCynedexUsers.All(u => !u.PrimaryEmailAddress.EqualsCI(m.Value<string>("email_address"))));

        // Each delete is tried on its own; an API error or any other exception is recorded with
        // its message and the loop goes on to the next member.
        foreach (var mailchimpUserForDelete in mailchimpUsersForDelete)
        {
            var memberEmail = mailchimpUserForDelete.Value<string>("email_address");
            try
            {
                mailchimpClient.DeleteMember(memberEmail, listId);
                // Delete items carry no organisation name and put the member's email address where
                // other items put the user principal name.
                result.Add(new MailchimpSyncResultItem("Delete", string.Empty, memberEmail, null, listId));
                _taskManager.Value.Write($"Delete '{memberEmail}': Success");
            }
            catch (MailChimpApiException mEx)
            {
                result.Add(new MailchimpSyncResultItem("Delete", string.Empty, memberEmail, mEx.ErrorResponse.Detail, listId));
                _taskManager.Value.WriteWarning($"Delete '{memberEmail}': {mEx.ErrorResponse.Detail}");
            }
            catch (Exception e)
            {
                result.Add(new MailchimpSyncResultItem("Delete", string.Empty, memberEmail, e.Message, listId));
                _taskManager.Value.WriteWarning($"Delete '{memberEmail}': {e.Message}");
            }
        }
    }

    /// <summary>
    /// Concatenates the users of every organisation in the given order, with no de-duplication
    /// across organisations.
    /// </summary>
    private List<OrganizationUserExtra> GetAllCynedexUsers(List<int> organizationItemIds, out bool allOrganizationsLoaded)
    {
        var result = new List<OrganizationUserExtra>();
        allOrganizationsLoaded = true;
        foreach (var itemId in organizationItemIds)
        {
            OrganizationUserExtra[] orgUsers;
            try
            {
                // GetOrganizationUsers returns the whole array before any user is added, so a
                // failing organisation adds none of its users.
                orgUsers = GetOrganizationUsers(itemId);
                foreach (var usr in orgUsers)
                {
                    result.Add(usr);
                }
            }
            catch (Exception ex)
            {
                // A failing organisation is logged and skipped so the others still sync; the
                // delete pass is then skipped, so its subscribers are not taken for orphans.
                _taskManager.Value.WriteError(ex, $"ItemId = {itemId}");
                allOrganizationsLoaded = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Walks the users one by one for a single list and writes start and end markers for it in the
    /// task log.
    /// </summary>
    private void AddOrUpdateMailchimpMembers(List<OrganizationUserExtra> allCynedexUsers, List<JObject> allMailchimpMembers, MergeFieldsManager mergeFieldsManager, MailchimpApiClient mailchimpClient, List<MailchimpSyncResultItem> result, string listId)
    {
        _taskManager.Value.Write("Start sync with Mailchimp listId=" + listId);
        foreach (var orgUser in allCynedexUsers)
        {
            // The organisation and its package owner are looked up again for every user; an
            // exception from these two calls is not caught in this method and ends the run.
            var org = _organizationController.Value.GetOrganization(orgUser.ItemId, false);
            var customer = _packageController.Value.GetPackageOwner(org.PackageId);

            SyncOrgUserWithMailchimp(allMailchimpMembers, mergeFieldsManager, mailchimpClient, result, listId, orgUser, org, customer);
        }
        _taskManager.Value.Write("End sync with Mailchimp listId=" + listId);
    }

    /// <summary>
    /// Builds the wanted merge fields, O365 resource groups and tags, finds the Mailchimp member by
    /// primary address case-insensitively, and writes to Mailchimp only when something differs.
    /// </summary>
    private void SyncOrgUserWithMailchimp(List<JObject> allMailchimpMembers, MergeFieldsManager mergeFieldsManager, MailchimpApiClient mailchimpClient, List<MailchimpSyncResultItem> result, string listId, OrganizationUserExtra orgUser, Organization org, UserInfo customer)
    {
        try
        {
            // Any exception while building fields, groups or tags falls to the outer catch, which
            // records an item with an empty operation and logs the error.
            var memberFields = mergeFieldsManager.GetUserMergeFields(orgUser, org, customer);
            var memberO365Resources = GetUserO365ResourceGroups(orgUser.AccountId, org.Id);
            var memberTags = mergeFieldsManager.GetUserTags(orgUser, memberO365Resources);

            var existingMember = allMailchimpMembers.FirstOrDefault(m => m.Value<string>("email_address").EqualsCI(orgUser.PrimaryEmailAddress));
            var existingMergeFields = existingMember?.Value<JObject>("merge_fields");
            // Reads tag names from the member's "tags" array; when the member or array is missing
            // this stays null and is handed to CompareTags as is.
            var existingTags = existingMember?.Value<JArray>("tags")?.Select(t => t.Value<string>("name"))
                .ToArray();

            if (existingMember == null ||
                !mergeFieldsManager.CompareMergeFields(memberFields, existingMergeFields) ||
                !mergeFieldsManager.CompareTags(memberTags, existingTags))
            {
                //if user is new for Mailchimp or has FirstName, LastName or Tags change then call update
                var operation = existingMember == null ? "Add" : "Update";
                try
                {
                    // Always sends status Subscribed, so an update also resubscribes a member
                    // Mailchimp holds as unsubscribed.
                    mailchimpClient.AddOrUpdateMember(orgUser.PrimaryEmailAddress, SubscriberStatus.Subscribed,
                        memberFields, memberTags, listId);
                    result.Add(new MailchimpSyncResultItem(operation, org.Name, orgUser.UserPrincipalName, null, listId));
                    _taskManager.Value.Write($"{operation} '{org.Name}' {orgUser.UserPrincipalName}: Success");
                }
                catch (MailChimpApiException mcEx)
                {
                    result.Add(new MailchimpSyncResultItem(operation, org.Name, orgUser.UserPrincipalName, mcEx.ErrorResponse.Detail, listId));
                    _taskManager.Value.WriteWarning($"{operation} '{org.Name}' {orgUser.UserPrincipalName}: {mcEx.ErrorResponse.Detail}");
                }
                catch (Exception e)
                {
                    result.Add(new MailchimpSyncResultItem(operation, org.Name, orgUser.UserPrincipalName, e.Message, listId));
                    _taskManager.Value.WriteWarning($"{operation} '{org.Name}' {orgUser.UserPrincipalName}: {e.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            result.Add(new MailchimpSyncResultItem(string.Empty, org.Name, orgUser.UserPrincipalName, ex.Message, listId));
            _taskManager.Value.WriteError(ex, $"Sync user Error upn='{orgUser.UserPrincipalName}'; PrimaryEmailAddress='{orgUser.PrimaryEmailAddress}'");
        }
    }

    /// <summary>
    /// Builds report data for one organisation, filters it to users who should be mailed, and loads
    /// their extended details.
    /// </summary>
    private OrganizationUserExtra[] GetOrganizationUsers(int itemId)
    {
        _taskManager.Value.Write("Start getting Users");

        var initialUserDatas = new List<ExchangeUsersReport.InitialUserData>();
        var initialOrganizationDatas = new ConcurrentDictionary<int, ExchangeUsersReport.InitialOrganizationData>();

        _reportController.Value.AddInitialUsersDataFromOrganization(itemId, initialUserDatas, false);
        _reportController.Value.AddInitialOrganizationDataForOrganization(itemId, null, initialOrganizationDatas);

        _taskManager.Value.Write("Start getting Users with mailboxes only");
        initialUserDatas = GetMailboxesOnly(itemId, initialUserDatas.Where(u => !u.User.PrimaryEmailAddress.ToLower().Contains(OnMicrosoftCom)).ToList());

        var organizationUsers = new OrganizationUserExtra[0];
        // An organisation left with no users returns an empty array and never reaches the
        // extended-details call.
        if (!initialUserDatas.Any()) return organizationUsers;

        // The Exchange service and organisation ids are taken from the first entry and used for
        // all entries.
        var exchangeServiceId = initialUserDatas.First().ExchangeServiceId;
        var exchangeOrganizationId = initialUserDatas.First().OrganizationServiceId;

        _taskManager.Value.Write("Start getting Users General settings");
        organizationUsers = _organizationController.Value.GetOrganizationUsersExtraOptimized(exchangeServiceId, exchangeOrganizationId, initialUserDatas, initialOrganizationDatas, new LockingOperations(), false);

        return organizationUsers;
    }

    /// <summary>
    /// Maps each of the user's O365 licences to its offer and gathers the offer's resource group
    /// names as enum values.
    /// </summary>
    public O365ResourceGroups[] GetUserO365ResourceGroups(int accountId, int itemId)
    {
        var licenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId, false, false);
        var result = new List<O365ResourceGroups>();

        foreach (var license in licenses)
        {
            // Licences with no offer id, and offers that are null or have no resource groups, add
            // nothing.
            if (!license.OfferId.IsNullOrEmpty())
            {
                var offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId);
                if (offer?.ResourceGroups != null)
                {
                    // Enum.Parse is case-sensitive and throws for a name that matches no
                    // O365ResourceGroups member, which fails the caller's sync of that user.
                    result.AddRange(offer.ResourceGroups.Select(r => (O365ResourceGroups)Enum.Parse(typeof(O365ResourceGroups), r.Name)));
                }
            }
        }

        // Distinct collapses a group granted by several licences; two licences both giving the
        // same group yield one entry.
        return result.Distinct().ToArray();
    }

    /// <summary>
    /// Keeps every account whose type is not User; a User account is kept only when it is an O365
    /// account with a mailbox among the organisation's Exchange Online mailboxes.
    /// </summary>
    private List<ExchangeUsersReport.InitialUserData> GetMailboxesOnly(int itemId, List<ExchangeUsersReport.InitialUserData> initialUserDatas)
    {
        var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        var onlineMailboxes = new List<ExchangeOnlineMailboxTableItem>();
        // Without a tenant id the mailbox list stays empty, so every User-type account in the
        // organisation is dropped.
        if (organizationO365Settings?.TenantId != null)
        {
            // Page from 0 to int.MaxValue requests every mailbox in one call. An error is passed
            // on so the caller reports the organisation as failed.
            onlineMailboxes = _exchangeOnlineController.Value.GetExchangeOnlineMailboxes(itemId, null, null, null, null, 0, int.MaxValue, false, false, false).Items;
        }

        initialUserDatas =
            initialUserDatas.Where(u => u.User.AccountType != ExchangeAccountType.User || (u.User.IsO365Account && onlineMailboxes.Any(m => m.AccountId == u.User.AccountId)))
                .ToList();
        return initialUserDatas;
    }

    /// <summary>
    /// Flattens the Exchange organisations of each package into a list of item ids, ordered by
    /// package and then by organisation.
    /// </summary>
    private List<int> CollectOrganizations(List<PackageInfo> packages)
    {
        var organizationItemIds = new List<int>();
        foreach (var package in packages)
        {
            var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
            foreach (var organization in organizations)
            {
                organizationItemIds.Add(organization.Id);
            }
        }
        return organizationItemIds;
    }

    /// <summary>
    /// Renders the "MailChimpSyncReportLetter" template from the user's mail templates with the
    /// sync outcome and sends it.
    /// </summary>
    public void SendMailchimpSyncReport(UserInfo user, IEnumerable<MailchimpSyncResultItem> reportItems, string email, string listName, string listId)
    {
        var mailTemplate = _userController.Value.GetMailTemplate(user.UserId, "MailChimpSyncReportLetter");

        var from = mailTemplate.From;
        var cc = mailTemplate.CC;
        var priority = mailTemplate.Priority;
        var subject = mailTemplate.Subject;

        // The user's HtmlMail flag picks the HTML or text body here and is also passed to
        // SendMessage.
        var messageBody = user.HtmlMail ? mailTemplate.HtmlBody : mailTemplate.TextBody;
        // Only operation, organisation name, principal name and error go into the letter; each
        // item's ListId is not copied, and the list name and id come from the arguments instead.
        var mailTemplateModel = new MailchimpSyncReportLetter { ListName = listName, ListId = listId, LogItems = reportItems.Select(ri => new MailchimpSyncReportItem { Action = ri.Operation, OrganizationName = ri.OrgName, UserPrincipalName = ri.UserPrincipalName, ErrorMessage = ri.ErrorMessage }).ToArray()};
        var hashtable = mailTemplateModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

        // Placeholders are filled in both the body and the subject from the same hashtable.
        messageBody = _packageController.Value.EvaluateTemplate(messageBody, hashtable);
        subject = _packageController.Value.EvaluateTemplate(subject, hashtable);

        // A null or empty email argument sends the report to the user's own address.
        var messageTo = string.IsNullOrEmpty(email) ? user.Email : email;

        _taskManager.Value.WriteParameter("to", messageTo);
        _taskManager.Value.WriteParameter("subject", subject);

        _mailHelper.Value.SendMessage(from, messageTo, cc, subject, messageBody, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail);
    }

    #endregion
}

/// <summary>
/// One outcome of the sync, where ErrorMessage is null on success and holds the API detail or
/// exception message on failure.
/// </summary>
public class MailchimpSyncResultItem
{
    public string ListId { get; set; }

    /// <summary>
    /// "Add", "Update" or "Delete" for member actions, or empty when the user's data could not be
    /// built.
    /// </summary>
    public string Operation { get; set; }

    public string OrgName { get; set; }

    public string UserPrincipalName { get; set; }

    public string ErrorMessage { get; set; }


    /// <summary>
    /// The argument order differs from the property order: operation comes first and listId last.
    /// </summary>
    public MailchimpSyncResultItem(string operation, string orgName, string userPrincipalName, string errorMessage, string listId)
    {
        ListId = listId;
        Operation = operation;
        OrgName = orgName;
        UserPrincipalName = userPrincipalName;
        ErrorMessage = errorMessage;
    }
}

}
