/*
 * Runs the admin-consent approval workflow for apps found in customers' Azure tenants. A scan
 * calls ProcessOrgConsentRequests once per organization. It opens pending requests for new apps
 * that need admin consent, emails approvers and notification groups with timed reminders, and
 * raises ConnectWise tickets. It also closes requests whose app was consented, blocked or removed
 * in Azure. Manager and login-link entry points send approve or deny decisions to Decide, which
 * grants consent in the tenant before saving, writes an audit task, mails a confirmation and
 * closes the ticket. Approvers cascade from organization settings over the package owner's
 * compliance policy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using TalleRex.Providers.Base.HostedSolution;
using System.Threading.Tasks;
using System.Net.Mail;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// The only mutable state of an instance is the two warning guards and the values cached by the
    /// two Lazy fields. So "once" in the warnings below means once per controller instance.
    /// </summary>
    public class AzureAppConsentApprovalController : IAzureAppConsentApprovalController
    {
        /// <summary>
        /// Fallback reminder interval. It is used when the owner's policy has no value, or has a
        /// value of zero or less.
        /// </summary>
        private const int DefaultResendAfterDays = 3;
        /// <summary>
        /// Lifetime of each personal login link. Each time a reminder reuses an existing link, its
        /// expiry is moved to this many days from now.
        /// </summary>
        private const int ApprovalLinkExpiryDays = 14;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly IClock _clock;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Defer<IPublicLinksController> _publicLinksController;
        private readonly Defer<ISystemController> _systemController;
        private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
        private readonly IAzureIndexTicketImporter _azureIndexTicketImporter;
        /// <summary>
        /// These are created in the constructor but evaluated only on the first ticket work. An
        /// organization pass with no tickets to raise or close never reads the ConnectWise policy.
        /// A Lazy built from a factory caches an exception thrown by that factory, so a failed
        /// client build fails the same way on every later access in this instance.
        /// </summary>
        private readonly Lazy<ConnectWisePolicySettingsModel> _connectWisePolicySettings;
        private readonly Lazy<ConnectWiseApiClient> _connectWiseApiClient;
        /// <summary>
        /// Relative path appended to the portal URL in ticket descriptions. Tickets carry this
        /// general page, not a personal login link.
        /// </summary>
        private const string ConsentApprovalsPortalPath = "settings/azure-consent-approvals";
        /// <summary>
        /// Cap on bulleted permission lines in a ticket description. FormatRequestedPermissions
        /// adds a single remainder line for anything beyond it.
        /// </summary>
        private const int MaxPermissionsInTicket = 60;
        /// <summary>
        /// Set both by the client-initialization failure path and by WarnCwUnconfiguredOnce.
        /// Whichever logs first silences the other for the rest of this instance.
        /// </summary>
        private bool _cwUnconfiguredWarned;
        /// <summary>
        /// Organization item ids already warned about a missing company id. HashSet.Add returns
        /// false for a repeat, so each customer is warned at most once per instance.
        /// </summary>
        private readonly HashSet<int> _cwNoCompanyIdWarnedItemIds = new();

        public AzureAppConsentApprovalController(
            IDbContextFactory dbContextFactory,
            IClock clock,
            ITaskManager taskManager,
            Defer<IOrganizationController> organizationController,
            Defer<IUserController> userController,
            Defer<IPackageController> packageController,
            Defer<IMailHelper> mailHelper,
            Defer<INotificationGroupProcessor> notificationGroupProcessor,
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Defer<IPublicLinksController> publicLinksController,
            Defer<ISystemController> systemController,
            Defer<IConnectWisePolicy> connectWisePolicy,
            IAzureIndexTicketImporter azureIndexTicketImporter)
        {
            _dbContextFactory = dbContextFactory;
            _clock = clock;
            _taskManager = taskManager;
            _organizationController = organizationController;
            _userController = userController;
            _packageController = packageController;
            _mailHelper = mailHelper;
            _notificationGroupProcessor = notificationGroupProcessor;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _publicLinksController = publicLinksController;
            _systemController = systemController;
            _connectWisePolicy = connectWisePolicy;
            _azureIndexTicketImporter = azureIndexTicketImporter;
            // The settings are read only on first access and then reused for both ticket creation
            // and closing. A later settings change is not seen by this instance.
            _connectWisePolicySettings = new Lazy<ConnectWisePolicySettingsModel>(() => { return _connectWisePolicy.Value.GetSettings(); });
            _connectWiseApiClient = new Lazy<ConnectWiseApiClient>(GetConnectWiseApiClient);
        }

        /// <summary>
        /// Reconciles one organization's tenant app links with its stored consent requests. One
        /// DbContext stays open for both phases, so tracked entity changes made in phase 2 are
        /// written by the final SaveChanges. Ticket closures run only after that save succeeds, so
        /// no ticket is closed for a status that failed to persist.
        /// </summary>
        public void ProcessOrgConsentRequests(int orgItemId, string orgName, int packageId, int scheduleId)
        {
            // One timestamp is used for the whole pass. Every request created or updated here gets
            // the same Created, Updated and LastReminderSent value.
            var now = _clock.GetCurrentInstant().ToDateTimeUtc();

            using var db = _dbContextFactory.Create();

            // A null owner (lookup failed) leaves the compliance settings null. Approvers can then
            // come only from organization settings, and the contact address and notification
            // groups are skipped, because NotifyApprovers needs the owner for those.
            var ownerUser = ResolveOwnerUser(packageId);
            var complianceSettings = ownerUser != null
                ? _userController.Value.GetUserSettings(ownerUser.UserId, UserSettings.SECURITY_COMPLIANCE_POLICY)
                : null;
            var orgSecuritySettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(orgItemId);

            // Approvers: the customer organization's own settings cascade over the Package Owner's Security Compliance
            // Policy settings, so an individual customer can override who gets asked for admin-consent approvals.
            var orgApproverPeers = orgSecuritySettings?.ConsentApproverPeerIds;
            var approverPeerIds = (orgApproverPeers != null && orgApproverPeers.Length > 0)
                ? orgApproverPeers
                : complianceSettings?.GetIntArray(UserSettings.SECURITY_COMPLIANCE_POLICY_AZURE_CONSENT_APPROVER_PEERS) ?? Array.Empty<int>();
            var contactEmail = string.IsNullOrWhiteSpace(orgSecuritySettings?.ConsentApproverContactEmail)
                ? complianceSettings?[UserSettings.SECURITY_COMPLIANCE_POLICY_AZURE_CONSENT_APPROVER_CONTACT]
                : orgSecuritySettings.ConsentApproverContactEmail;
            // Example: no policy value gives 3. A stored 0 or -2 is reset to 3 on the next line. A
            // stored 7 stays 7.
            var resendAfterDays = complianceSettings?.GetInt(UserSettings.SECURITY_COMPLIANCE_POLICY_AZURE_CONSENT_RESEND_AFTER_DAYS, DefaultResendAfterDays) ?? DefaultResendAfterDays;
            if (resendAfterDays <= 0) resendAfterDays = DefaultResendAfterDays;

            // This list is materialized before phase 1 adds rows. Requests created in this pass
            // are not reminded or closed until the next pass. Status 1 is the pending state, the
            // only one Decide accepts.
            var pending = db.AzureAppConsentApprovalRequest.Where(r => r.ItemId == orgItemId && r.Status == 1).ToList();
            // Holds every request ever stored for the organization, decided or not. An app that
            // was once approved, denied or removed is therefore not asked about again, even if it
            // needs consent anew. Matching ignores case.
            var knownAppIds = db.AzureAppConsentApprovalRequest.Where(r => r.ItemId == orgItemId).Select(r => r.AppId).ToList().ToHashSet(StringComparer.OrdinalIgnoreCase);

            // Each tenant link is joined to its catalog entry to get the app id and name. Only the
            // fields the two phases read are projected.
            var freshLinks = db.AzureApplicationTenantLink.Where(l => l.ItemId == orgItemId)
                .Join(db.AzureApplicationCatalog, l => l.ApplicationId, c => c.Id,
                    (l, c) => new
                    {
                        l.ApplicationId,
                        c.AppId,
                        c.DisplayName,
                        l.Status,
                        l.AdminConsented,
                        l.RequiresAdminConsent,
                        l.RequestedPermissionsJson
                    })
                .ToList();

            // When several links share an app id (compared ignoring case), the first one decides
            // the outcome for a pending request in phase 2.
            var linksByAppId = freshLinks
                .GroupBy(x => x.AppId, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

            // 1) Open a request for every newly detected app that needs admin consent and is still pending.
            foreach (var link in freshLinks)
            {
                // Skips apps that do not need consent, that already have it, or that are blocked.
                // Blocked means status 2, which Decide also writes on a denial. Also skips apps
                // that already have a request, including one added earlier in this loop for a
                // duplicate link.
                if (!link.RequiresAdminConsent || link.AdminConsented || link.Status == 2 || knownAppIds.Contains(link.AppId))
                    continue;

                var request = new AzureAppConsentApprovalRequestEntity
                {
                    ItemId = orgItemId,
                    AppId = link.AppId,
                    DisplayName = link.DisplayName,
                    ApplicationId = link.ApplicationId,
                    RequestingUser = null,
                    RequestedPermissions = link.RequestedPermissionsJson,
                    Status = 1,
                    CreatedDateUtc = now,
                    UpdatedDateUtc = now,
                    ReminderCount = 0
                };

                db.AzureAppConsentApprovalRequest.Add(request);
                knownAppIds.Add(link.AppId);
                // Saved before notifying so the request has its database Id. CreateApprovalLink
                // returns the bare portal URL for an id of zero or less, so without this save no
                // personal links could be issued.
                db.SaveChanges();

                var sentTo = NotifyApprovers(ownerUser, orgName, request, approverPeerIds, contactEmail, scheduleId);
                // The reminder clock only starts when at least one recipient was reached. A
                // request that nobody was notified about keeps LastReminderSentUtc null and is
                // sent again by the loop below on a later pass.
                if (sentTo > 0)
                {
                    request.LastReminderSentUtc = now;
                    request.ReminderCount = 1;
                }

                _taskManager.Write($"ConsentApproval: created approval request for '{request.DisplayName ?? request.AppId}' ({orgName}); notified {sentTo} recipient(s).");

                // Raise a ConnectWise ticket so the approval is tracked and tied to the customer. The id is persisted on the
                // request, so on a ticket-creation failure this block retries on the next pass instead of being lost.
                if (TryCreateConsentTicket(request, ownerUser, orgName))
                    db.SaveChanges();
            }

            // 2) Handle pending requests that we already know about.
            var toCloseTicket = new List<(AzureAppConsentApprovalRequestEntity Request, AzureAppConsentApprovalStatus Status, string DecidedBy)>();
            // Each pending request ends one of four ways, checked in order: app gone, app blocked,
            // consent present, or still waiting. The first three set a final status and queue a
            // ticket closure. Their reason strings become the decider shown in the ticket note.
            foreach (var request in pending)
            {
                // A missing key leaves link null, which the next check treats as the app having
                // left the tenant.
                linksByAppId.TryGetValue(request.AppId, out var link);

                if (link == null)
                {
                    // The final status is set here without going through Decide. No audit task,
                    // confirmation mail or decider id is recorded for these automatic closures.
                    request.Status = (byte)AzureAppConsentApprovalStatus.NoLongerPresent;
                    request.UpdatedDateUtc = now;
                    toCloseTicket.Add((request, AzureAppConsentApprovalStatus.NoLongerPresent, "TalleRex (the application is no longer present in the customer's tenant)"));
                    continue;
                }

                if (link.Status == 2)
                {
                    // Explicitly blocked in Azure since we asked - treat it as a denial.
                    request.Status = (byte)AzureAppConsentApprovalStatus.Denied;
                    request.UpdatedDateUtc = now;
                    toCloseTicket.Add((request, AzureAppConsentApprovalStatus.Denied, "TalleRex (the application was blocked for this customer)"));
                    continue;
                }

                // A link that no longer requires consent also counts as approved, the same as one
                // consented directly in Azure.
                if (link.AdminConsented || !link.RequiresAdminConsent)
                {
                    request.Status = (byte)AzureAppConsentApprovalStatus.Approved;
                    request.UpdatedDateUtc = now;
                    toCloseTicket.Add((request, AzureAppConsentApprovalStatus.Approved, "TalleRex (admin consent was granted directly in Azure)"));
                    continue;
                }

                // Still waiting - nag the approvers again if the resend interval has elapsed.
                if (!request.LastReminderSentUtc.HasValue ||
                    request.LastReminderSentUtc.Value.AddDays(resendAfterDays) < now)
                {
                    // Example with the default 3 days: a mail last sent at day 0 10:00 is not
                    // resent by passes on day 2 or at day 3 10:00, but is resent by a pass at day
                    // 3 10:01. When nobody is reached, the timestamp does not move and the next
                    // pass tries again.
                    if (NotifyApprovers(ownerUser, orgName, request, approverPeerIds, contactEmail, scheduleId) > 0)
                    {
                        request.LastReminderSentUtc = now;
                        request.ReminderCount = request.ReminderCount + 1;
                        request.UpdatedDateUtc = now;
                    }
                }

                // A request whose ticket could not be created earlier gets it on a later pass; the helper is a no-op
                // once a ticket id is recorded.
                if (TryCreateConsentTicket(request, ownerUser, orgName))
                    db.SaveChanges();
            }

            // Persists all phase-2 status, timestamp and reminder changes. It also persists
            // phase-1 reminder fields of new requests whose ticket creation did not trigger a
            // save.
            db.SaveChanges();

            // TryCloseConsentTicket handles its own failures, so one bad ticket does not stop the
            // rest. The comment passed is whatever DecisionComment the entity holds, which the
            // automatic paths above do not set.
            foreach (var tuple in toCloseTicket)
                TryCloseConsentTicket(tuple.Request, tuple.Status, tuple.DecidedBy, tuple.Request.DecisionComment);
        }

        /// <summary>
        /// Resolves the owner (service) user of a package - the account the per-customer settings cascade from.
        /// </summary>
        private UserInfo ResolveOwnerUser(int packageId)
        {
            // Returns null instead of throwing. A broken package then disables only owner-based
            // settings, contact mail, notification groups and tickets for this pass, rather than
            // aborting the scan.
            try
            {
                return _packageController.Value.GetPackageOwner(packageId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"ConsentApproval: unable to resolve package owner for package {packageId}. {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Emails every eligible approver - the resolved peer users plus the optional additional contact address -
        /// and also the notification group(s) assigned to the scan task's schedule.
        /// </summary>
        private int NotifyApprovers(
            UserInfo ownerUser,
            string orgName,
            AzureAppConsentApprovalRequestEntity req,
            int[] approverPeerIds,
            string contactEmail,
            int scheduleId)
        {
            // Returns the number of recipients reached. Each peer and the contact address count
            // once per send that did not throw, and notification groups add their own count.
            // Callers treat any positive result as a delivered reminder.
            var sentTo = new List<string>();
            // Looked up once per call and shared by every peer link and the contact mail. If it is
            // null, peers get an empty link and the contact letter gets a null link.
            var portalUrl = ResolvePortalUrl();

            // Every approver peer gets a personal login link to the request, valid for 14 days.

            foreach (var peerId in approverPeerIds.Distinct())
            {
                // Distinct means a peer listed twice gets one mail. A peer that fails to load is
                // logged and then skipped, like one without an email address, so one bad entry
                // does not block the others.
                UserInfoInternal peer = null;
                try
                {
                    peer = _userController.Value.GetUserInternally(peerId);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning($"ConsentApproval: approver peer {peerId} could not be loaded. {ex.Message}");
                }

                if (peer == null || string.IsNullOrWhiteSpace(peer.Email))
                    continue;

                // Each peer's link is bound to both the request id and that peer's user id.
                // DecideByLink later uses that id as the deciding user.
                var approvalLink = CreateApprovalLink(req.Id, peerId, portalUrl);
                if (SendLetter(peer, peer.Email, orgName, req, approvalLink))
                    sentTo.Add(peer.Email);
            }

            // The additional contact address gets the plain portal URL, sent on behalf of the owner user.
            if (!string.IsNullOrWhiteSpace(contactEmail) && ownerUser != null &&
                SendLetter(ownerUser, contactEmail, orgName, req, portalUrl))
            {
                sentTo.Add(contactEmail);
            }

            // The addresses collected so far are passed to the group send as exclusions. Group
            // recipients are then added to this total.
            var total = sentTo.Count;

            // The notification group(s) assigned to this scan task's schedule. Recipients already notified above are
            // passed along so they can be excluded.
            if (scheduleId > 0 && ownerUser != null)
                total += SendToNotificationGroup(ownerUser, orgName, req, scheduleId, sentTo.ToArray(), portalUrl);

            // Zero means the reminder clock in ProcessOrgConsentRequests does not advance. This
            // warning therefore repeats on each pass until recipients are configured.
            if (total == 0)
            {
                _taskManager.WriteWarning($"ConsentApproval: no approver recipients resolved for '{req.DisplayName ?? req.AppId}' ({orgName}). " +
                        "Configure consent approvers in the Security Compliance Policy / per customer, or attach a notification group to the scan task.");
            }

            return total;
        }

        /// <summary>
        /// Fills the request template model. The app name falls back to the app id when the catalog
        /// has no display name.
        /// </summary>
        private static AzureAppConsentApprovalRequestLetter BuildLetter(UserInfo recipient, string orgName, AzureAppConsentApprovalRequestEntity req, string approvalLink)
        {
            return new AzureAppConsentApprovalRequestLetter
            {
                User = recipient,
                CustomerName = orgName,
                AppName = req.DisplayName ?? req.AppId,
                AppId = req.AppId,
                RequestedPermissions = req.RequestedPermissions,
                RequestingUser = req.RequestingUser,
                ApprovalLink = approvalLink
            };
        }

        /// <summary>
        /// The recipient is the template user and emailTo is the actual address; for the contact
        /// address the two differ. Any failure is logged and reported as false, so callers count
        /// only sends that did not throw.
        /// </summary>
        private bool SendLetter(UserInfo recipient, string emailTo, string orgName, AzureAppConsentApprovalRequestEntity req, string approvalLink)
        {
            try
            {
                var hashtable = BuildLetter(recipient, orgName, req, approvalLink)
                    .GetTemplateHashtable(_userController.Value, _organizationController.Value);

                _mailHelper.Value.SendMessageBasedOnTemplate(recipient, "AzureAppConsentApprovalRequestLetter", emailTo, hashtable);
                return true;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"ConsentApproval: failed to send approval request email to '{emailTo}'");
                return false;
            }
        }

        /// <summary>
        /// Sends the approval request through the notification group(s) resolved from the scan task's schedule.
        /// The group mails carry the plain portal link instead of a personal login link.
        /// </summary>
        private int SendToNotificationGroup(
            UserInfo ownerUser,
            string orgName,
            AzureAppConsentApprovalRequestEntity req,
            int scheduleId,
            string[] alreadySentEmails,
            string approvalLink)
        {
            try
            {
                // Returns zero early when the schedule has no groups, so the owner's template is
                // not loaded for nothing. The async processor calls are waited on synchronously
                // because this whole path is synchronous.
                if (!_notificationGroupProcessor.Value.HasNotificationGroups(scheduleId).GetAwaiter().GetResult())
                    return 0;

                // The owner's template and HTML/text preference decide the body format for the
                // whole group mail. Placeholders are filled in here because the group send
                // receives finished content.
                var template = _userController.Value.GetMailTemplate(ownerUser.UserId, "AzureAppConsentApprovalRequestLetter");
                var html = ownerUser.HtmlMail;
                var content = html ? template.HtmlBody : template.TextBody;

                // Placeholders are resolved up front so custom fields and user details come through.
                var hashtable = BuildLetter(ownerUser, orgName, req, approvalLink)
                    .GetTemplateHashtable(_userController.Value, _organizationController.Value);
                content = _packageController.Value.EvaluateTemplate(content, hashtable);
                var css = _userController.Value.GetUserGlobalMailCSSSettings(ownerUser.UserId);

                // The addresses already notified are passed along so those people are not mailed
                // twice by the group.
                _notificationGroupProcessor.Value.SendMessage(scheduleId, template.From, template.CC, string.Empty,
                        template.Subject, content, css, template.Priority, html, null, null, alreadySentEmails, null, null)
                    .GetAwaiter().GetResult();

                // The count returned is the length of the schedule's recipient list, read after
                // the send. It is not a count confirmed by the send itself.
                var groups = _notificationGroupProcessor.Value.GetScheduleNotificationGroupRecipients(scheduleId).GetAwaiter().GetResult();
                return groups?.Length ?? 0;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"ConsentApproval: notification-group send failed for '{req.DisplayName ?? req.AppId}' ({orgName})");
                return 0;
            }
        }

        #region Manager operations

        /// <summary>
        /// Server-side paged list of pending consent approval requests.
        /// </summary>
        public async Task<PagedData<AzureAppConsentApprovalRequestInfo>> GetPendingApprovalsPaged(int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
        {
            // Reads only pending (status 1) rows, without change tracking, since nothing is saved.
            await using var db = _dbContextFactory.Create();

            var query = db.AzureAppConsentApprovalRequest.AsNoTracking()
                .Where(r => r.Status == 1);

            if (!string.IsNullOrWhiteSpace(searchInput))
            {
                var term = searchInput.Trim();
                // An unknown or empty searchColumn searches both name and app id. DisplayName is
                // null-checked because apps can lack one.
                query = searchColumn switch
                {
                    "DisplayName" => query.Where(r => r.DisplayName != null && r.DisplayName.Contains(term)),
                    "AppId" => query.Where(r => r.AppId.Contains(term)),
                    _ => query.Where(r => (r.DisplayName != null && r.DisplayName.Contains(term)) || r.AppId.Contains(term))
                };
            }

            // Example: "DisplayName desc" gives column DisplayName, descending. "AppId" alone
            // gives ascending. Null or blank gives CreatedDateUtc ascending. Any second word other
            // than ASC means descending.
            var sortParts = (orderBy ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var sortColumn = sortParts.Length > 0 ? sortParts[0] : "CreatedDateUtc";
            var sortAscending = sortParts.Length < 2 || sortParts[1].Equals("ASC", StringComparison.OrdinalIgnoreCase);

            // An unrecognized column falls back to CreatedDateUtc ascending and ignores the
            // requested direction.
            query = sortColumn switch
            {
                "DisplayName" => sortAscending ? query.OrderBy(r => r.DisplayName) : query.OrderByDescending(r => r.DisplayName),
                "AppId" => sortAscending ? query.OrderBy(r => r.AppId) : query.OrderByDescending(r => r.AppId),
                "CreatedDateUtc" => sortAscending ? query.OrderBy(r => r.CreatedDateUtc) : query.OrderByDescending(r => r.CreatedDateUtc),
                _ => query.OrderBy(r => r.CreatedDateUtc)
            };

            // Counted after filtering but before paging, so Total is the number of matching rows
            // across all pages.
            var total = await query.CountAsync();

            if (pageSize <= 0) pageSize = 25;
            // Example: pageSize 25 and pageIndex 2 skip 50 rows and return rows 51 to 75. A
            // pageSize of zero or less becomes 25 before the skip is computed.
            var rows = await query.Skip(pageIndex * pageSize).Take(pageSize).ToListAsync();

            // This per-call cache means several rows of one customer cause only one organization
            // lookup per page. DecidedByName is passed as null because pending rows have no
            // decider.
            var orgNames = new Dictionary<int, string>();
            var infos = rows.Select(e => ToInfo(e, ResolveCustomerName(orgNames, e.ItemId), null)).ToArray();

            return new PagedData<AzureAppConsentApprovalRequestInfo>
            {
                Data = infos,
                Total = total
            };
        }

        public async Task<AzureAppConsentApprovalRequestInfo> GetApprovalRequest(int id)
        {
            // Returns a request of any status, with customer and decider names resolved. Returns
            // null when the id is unknown.
            await using var db = _dbContextFactory.Create();
            var entity = await db.AzureAppConsentApprovalRequest.AsNoTracking().FirstOrDefaultAsync(r => r.Id == id);
            if (entity == null) return null;
            return ToInfo(entity, ResolveCustomerName(new Dictionary<int, string>(), entity.ItemId), ResolveDeciderName(entity.DecidedByUserId));
        }

        /// <summary>
        /// Checks only authorization, not whether the request is still pending. Decide rejects
        /// already-decided requests on its own.
        /// </summary>
        public bool CanUserApprove(int requestId, int userId)
        {
            using var db = _dbContextFactory.Create();
            var entity = db.AzureAppConsentApprovalRequest.AsNoTracking().FirstOrDefault(r => r.Id == requestId);
            return entity != null && IsAuthorizedApprover(entity.ItemId, userId);
        }

        public void ApproveRequest(int requestId, int decidingUserId, string comment)
        {
            Decide(requestId, decidingUserId, comment, AzureAppConsentApprovalStatus.Approved);
        }

        public void DenyRequest(int requestId, int decidingUserId, string comment)
        {
            Decide(requestId, decidingUserId, comment, AzureAppConsentApprovalStatus.Denied);
        }

        #endregion

        #region Login-link (magic link) flow

        /// <summary>
        /// Returns null both for an unusable link and for a missing request, so the caller cannot
        /// tell the two apart.
        /// </summary>
        public async Task<AzureAppConsentApprovalRequestInfo> GetApprovalRequestByLink(string linkCode, string ipAddress)
        {
            var linkData = ResolveConsentLink(linkCode, ipAddress);
            if (linkData == null)
                return null;

            return await GetApprovalRequest(linkData.RequestId);
        }

        public string DecideByLink(string linkCode, bool approve, string comment, string ipAddress)
        {
            // The approver identity comes from the link data, not from a signed-in session. Decide
            // still checks that this user approves for the organization, so a peer removed from
            // the approver list after the mail went out is refused.
            var linkData = ResolveConsentLink(linkCode, ipAddress);
            if (linkData == null)
                throw new InvalidOperationException("This approval link is invalid or has expired.");

            // Returns the name of the decision taken, such as "Approved". Any failure inside
            // Decide surfaces as an exception instead.
            if (approve)
            {
                ApproveRequest(linkData.RequestId, linkData.ApproverUserId, comment);
                return AzureAppConsentApprovalStatus.Approved.ToString();
            }

            DenyRequest(linkData.RequestId, linkData.ApproverUserId, comment);
            return AzureAppConsentApprovalStatus.Denied.ToString();
        }

        /// <summary>
        /// Loads the consent-approval link data for a login code and verifies it has not expired.
        /// </summary>
        private ConsentApprovalLinkData ResolveConsentLink(string linkCode, string ipAddress)
        {
            // A link is accepted only if it has data, has the consent-approval type and has not
            // expired; otherwise this returns null. Expiry is compared with the system UTC time,
            // not the injected clock.
            if (string.IsNullOrWhiteSpace(linkCode))
                return null;

            var publicLink = _publicLinksController.Value.GetPublicLinkDataByLink<ConsentApprovalLinkData>(linkCode, ipAddress);
            if (publicLink?.Data == null || publicLink.LinkType != PublicLinkType.ConsentApprovalLink)
                return null;

            if (publicLink.ExpirationDate < DateTimeOffset.UtcNow)
                return null;

            return publicLink.Data;
        }

        /// <summary>
        /// Creates (or refreshes) a login link for one approver and one request. Returns the portal URL
        /// that links to <c>/x/{code}</c>, or the bare portal URL when no link can be created.
        /// </summary>
        private string CreateApprovalLink(int requestId, int approverUserId, string portalUrl)
        {
            // For an unsaved request or a non-positive user id, returns the bare portal URL (empty
            // string if that is null). The mail then still goes out, without a personal link.
            if (string.IsNullOrWhiteSpace(portalUrl) || requestId <= 0 || approverUserId <= 0)
                return portalUrl ?? string.Empty;

            try
            {
                // Example: a link created on day 0 expires on day 14. A reminder on day 4 reuses
                // it and moves expiry to day 18, so each approver keeps one live link per request.
                var now = _clock.GetCurrentInstant().ToDateTimeUtc();

                // Reuse an existing, non-expired link for the same approver/request instead of accumulating one per scan run.
                var existing = _publicLinksController.Value.GetPublicLinksDataByType<ConsentApprovalLinkData>(approverUserId, PublicLinkType.ConsentApprovalLink, false)
                    .FirstOrDefault(l => l.Data != null && l.Data.RequestId == requestId);

                string code;
                // A stored record is reused only if it has a code. Otherwise a fresh link is
                // created alongside it.
                if (existing != null && !string.IsNullOrEmpty(existing.Link))
                {
                    existing.ExpirationDate = now.AddDays(ApprovalLinkExpiryDays);
                    _publicLinksController.Value.UpdatePublicLink(existing);
                    code = existing.Link;
                }
                else
                {
                    // 192 random bytes encode to exactly 256 base64 characters with no padding.
                    // The '+', '/' and '=' characters are each replaced by '-' so the code can sit
                    // in a URL path.
                    var link = new PublicLink<ConsentApprovalLinkData>
                    {
                        UserId = approverUserId,
                        Link = Convert.ToBase64String(RandomNumberGenerator.GetBytes(192)).Replace('+', '-').Replace('/', '-').Replace('=', '-'),
                        LinkType = PublicLinkType.ConsentApprovalLink,
                        CreatedDate = now,
                        ExpirationDate = now.AddDays(ApprovalLinkExpiryDays),
                        Data = new ConsentApprovalLinkData
                        {
                            RequestId = requestId,
                            ApproverUserId = approverUserId
                        }
                    };

                    _publicLinksController.Value.CreatePublicLink(link);
                    code = link.Link;
                }

                // A portal URL ending in a slash still yields a single slash before "x", giving
                // "<portal>/x/<code>".
                return portalUrl.TrimEnd('/') + "/x/" + code;
            }
            catch (Exception ex)
            {
                // Falls back to the bare portal URL so the mail is still sent.
                _taskManager.WriteWarning($"ConsentApproval: failed to create approval link for request {requestId}, peer {approverUserId}. {ex.Message}");
                return portalUrl;
            }
        }

        private string ResolvePortalUrl()
        {
            try
            {
                // Trailing slashes are removed so callers can append paths. Returns null when the
                // settings group or value is missing, or on any error.
                return _systemController.Value.GetSystemSettings("AccountSettings")?["PortalUrl"]?.TrimEnd('/');
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("ConsentApproval: could not resolve portal URL. " + ex.Message);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Records a decision on a consent request. When the request is approved, admin consent is granted in the
        /// customer's tenant first; the decision is also recorded on the app/customer relation.
        /// </summary>
        private void Decide(int requestId, int decidingUserId, string comment, AzureAppConsentApprovalStatus status)
        {
            // Checks run in order: request exists, is still pending (status 1), user is
            // authorized, consent grant succeeds. A failing check throws before anything is saved,
            // and the DbContext is discarded with no changes written.
            using var db = _dbContextFactory.Create();

            var req = db.AzureAppConsentApprovalRequest.FirstOrDefault(r => r.Id == requestId);
            if (req == null)
            {
                throw new InvalidOperationException($"Consent approval request {requestId} not found.");
            }

            if (req.Status != 1)
            {
                throw new InvalidOperationException("This consent approval request has already been decided.");
            }

            if (!IsAuthorizedApprover(req.ItemId, decidingUserId))
            {
                throw new InvalidOperationException("You are not an authorized approver for this request.");
            }

            if (status == AzureAppConsentApprovalStatus.Approved)
            {
                // Grant the admin consent BEFORE recording the approval: if the grant fails, the exception keeps the
                // request pending instead of pretending consent happened.
                GrantConsentOrThrow(req);
            }

            var now = _clock.GetCurrentInstant().ToDateTimeUtc();

            req.Status = (byte)status;
            req.DecidedByUserId = decidingUserId;
            req.DecidedDateUtc = now;
            req.DecisionComment = comment;
            req.UpdatedDateUtc = now;

            // Prefers the stored catalog id and falls back to the app id through the Application
            // navigation. No matching relation is not an error; only the request is updated then.
            AzureApplicationTenantLinkEntity relationLink = req.ApplicationId.HasValue
                ? db.AzureApplicationTenantLink.FirstOrDefault(l => l.ItemId == req.ItemId && l.ApplicationId == req.ApplicationId.Value)
                : db.AzureApplicationTenantLink.FirstOrDefault(l => l.ItemId == req.ItemId && l.Application.AppId == req.AppId);

            if (relationLink != null)
            {
                relationLink.LastConsentDecision = (byte)status;
                relationLink.LastConsentDecidedByUserId = decidingUserId;
                relationLink.LastConsentDecidedDateUtc = now;
                relationLink.LastConsentDecisionComment = comment;
                relationLink.LastConsentRequestId = req.Id;
                // Writing 2 on any non-approval makes later scans skip the app as blocked in phase
                // 1. Approval writes 0.
                relationLink.Status = status == AzureAppConsentApprovalStatus.Approved ? (byte)0 : (byte)2;
            }

            // The organization lookup feeds the audit task and the mails. A missing organization
            // gives an empty name and package id 0 rather than an error.
            var org = _organizationController.Value.GetOrganization(req.ItemId);
            var orgName = org?.Name ?? string.Empty;
            var packageId = org?.PackageId ?? 0;
            var decidedBy = ResolveDeciderName(decidingUserId);
            // Example: user "jdoe" with id 42 shows as "jdoe (#42)". If the name cannot be loaded,
            // it shows just "#42".
            var decidedByDisplay = decidedBy != null ? $"{decidedBy} (#{decidingUserId})" : $"#{decidingUserId}";
            var appDisplayName = req.DisplayName ?? req.AppId;

            var taskParameters = new List<BackgroundTaskParameter>
            {
                new("Application", $"{appDisplayName} ({req.AppId})"),
                new("Customer", orgName),
                new("Decision", status.ToString()),
                new("Approver", decidedByDisplay)
            };
            if (!string.IsNullOrWhiteSpace(comment))
                taskParameters.Add(new("Comment", comment));
            if (!string.IsNullOrWhiteSpace(req.RequestedPermissions))
                taskParameters.Add(new("Requested permissions", req.RequestedPermissions));

            var taskName = status == AzureAppConsentApprovalStatus.Approved ? "AZURE_CONSENT_APPROVE" : "AZURE_CONSENT_DENY";
            // The audit task is started before saving so that the save, or its failure, is logged
            // under it. The using keeps it open until the method returns, including the mail and
            // ticket steps.
            using var auditTask = _taskManager.StartTask("ORGANIZATION", taskName, appDisplayName,
                req.ItemId, 0, packageId, -1, taskParameters);

            try
            {
                db.SaveChanges();
                _taskManager.Write($"Consent {status} for '{appDisplayName}' ({orgName}) by {decidedByDisplay}.");
            }
            catch (Exception ex)
            {
                // WriteError returns an exception, which is thrown here so the caller sees the
                // failed save. When approving, the tenant grant has already happened by this
                // point.
                throw _taskManager.WriteError(ex, $"ConsentApproval: failed to record decision for '{appDisplayName}' ({orgName}).");
            }

            // The confirmation mail goes out only after the decision is saved. The finally closes
            // the ticket even if the mail step throws, and that exception still reaches the
            // caller.
            try
            {
                if (status == AzureAppConsentApprovalStatus.Approved)
                    SendApprovedConfirmation(req, orgName, decidedByDisplay);
            }
            finally
            {
                TryCloseConsentTicket(req, status, decidedByDisplay, comment);
            }
        }

        /// <summary>
        /// Grants admin consent for the requested application inside the customer's tenant through the organization's
        /// Microsoft Online service. Throws InvalidOperationException if no service/tenant is configured for the
        /// organization or if the grant fails, so the request is NOT recorded as approved and stays pending.
        /// </summary>
        private void GrantConsentOrThrow(AzureAppConsentApprovalRequestEntity req)
        {
            // Needs both a service client and a tenant id. Either one missing throws before any
            // call is made, so Decide leaves the request pending.
            var proxyClient = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, req.ItemId);
            if (proxyClient == null || o365Settings?.TenantId == null)
                throw new InvalidOperationException("Cannot grant admin consent: this organization has no Microsoft Online service / tenant configured.");

            // Formats the tenant Guid in the hyphenated 36-character form, used both in the grant
            // call and in the manual consent address.
            var tenantId = o365Settings.TenantId.Value.ToString("D");
            try
            {
                proxyClient.GrantAdminConsent(tenantId, req.AppId);
            }
            catch (Exception ex)
            {
                // The thrown message includes a manual admin-consent address built from the tenant
                // and app id. The original exception is kept as the inner exception.
                var consentUrl = $"https://login.microsoftonline.com/{tenantId}/adminconsent?client_id={req.AppId}";
                _taskManager.WriteError(ex,
                    $"ConsentApproval: Graph admin-consent grant failed for '{req.DisplayName ?? req.AppId}' (tenant {tenantId}).");
                throw new InvalidOperationException(
                    $"Admin consent could not be granted automatically: {ex.Message} " +
                                                    "You can grant it manually via the Microsoft admin-consent link: " + consentUrl, ex);
            }
        }

        /// <summary>
        /// Sends the "approved" letter, listing which permissions were approved and by whom, to the approver peers
        /// and the additional contact address.
        /// </summary>
        private void SendApprovedConfirmation(AzureAppConsentApprovalRequestEntity req, string orgName, string approvedBy)
        {
            // Recipients are resolved again from the current settings at decision time, so they
            // can differ from those who got the request. Notification groups are not mailed here.
            // A failure for one letter is logged in SendApprovedLetter and does not stop the
            // others.
            var org = _organizationController.Value.GetOrganization(req.ItemId);
            var ownerUser = org != null ? ResolveOwnerUser(org.PackageId) : null;
            var approverPeerIds = ResolveApproverPeerIds(req.ItemId);

            foreach (var peerId in approverPeerIds.Distinct())
            {
                UserInfoInternal peer = null;
                try
                {
                    peer = _userController.Value.GetUserInternally(peerId);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning($"ConsentApproval: approver peer {peerId} could not be loaded. {ex.Message}");
                }

                if (peer == null || string.IsNullOrWhiteSpace(peer.Email))
                    continue;

                SendApprovedLetter(peer, peer.Email, orgName, req, approvedBy);
            }

            var contactEmail = ResolveContactEmail(req.ItemId, ownerUser);
            // The contact letter uses the owner as template user, so without an owner there is no
            // contact mail.
            if (!string.IsNullOrWhiteSpace(contactEmail) && ownerUser != null)
            {
                SendApprovedLetter(ownerUser, contactEmail, orgName, req, approvedBy);
            }
        }

        /// <summary>
        /// The additional contact address configured for consent approver mails (organization overrides user).
        /// </summary>
        private string ResolveContactEmail(int orgItemId, UserInfo ownerUser)
        {
            // Same cascade as ProcessOrgConsentRequests: a non-blank organization address wins.
            // Otherwise the owner's policy value is used, which may be null.
            var orgSettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(orgItemId);
            if (!string.IsNullOrWhiteSpace(orgSettings?.ConsentApproverContactEmail))
                return orgSettings.ConsentApproverContactEmail;

            if (ownerUser == null)
                return null;

            return _userController.Value.GetUserSettings(ownerUser.UserId, UserSettings.SECURITY_COMPLIANCE_POLICY)?[UserSettings.SECURITY_COMPLIANCE_POLICY_AZURE_CONSENT_APPROVER_CONTACT];
        }

        /// <summary>
        /// Unlike the request letter, this model carries the approver display string and no link.
        /// </summary>
        private static AzureAppConsentApprovedLetter BuildApprovedLetter(UserInfo recipient, string orgName, AzureAppConsentApprovalRequestEntity req, string approvedBy)
        {
            return new AzureAppConsentApprovedLetter
            {
                User = recipient,
                CustomerName = orgName,
                AppName = req.DisplayName ?? req.AppId,
                AppId = req.AppId,
                RequestedPermissions = req.RequestedPermissions,
                ApprovedBy = approvedBy
            };
        }

        /// <summary>
        /// Failures are only logged, because the decision is already saved when this runs.
        /// </summary>
        private void SendApprovedLetter(UserInfo recipient, string emailTo, string orgName, AzureAppConsentApprovalRequestEntity req, string approvedBy)
        {
            try
            {
                var hashtable = BuildApprovedLetter(recipient, orgName, req, approvedBy)
                    .GetTemplateHashtable(_userController.Value, _organizationController.Value);

                _mailHelper.Value.SendMessageBasedOnTemplate(recipient, "AzureAppConsentApprovedLetter", emailTo, hashtable);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"ConsentApproval: failed to send approval confirmation email to '{emailTo}'");
            }
        }

        /// <summary>
        /// An authorized approver is either an administrator account that is not a peer, or one of the approver peers
        /// configured for the organization (organization settings override the package owner's policy).
        /// </summary>
        private bool IsAuthorizedApprover(int orgItemId, int userId)
        {
            // There are two ways to qualify. A non-peer Administrator may decide for any
            // organization; anyone else must be in the organization's approver peer list. If the
            // user cannot be loaded, only the peer list is checked.
            UserInfoInternal user = null;
            try
            {
                user = _userController.Value.GetUser(userId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"ConsentApproval: could not load user {userId}. {ex.Message}");
            }

            if (user != null && user.Role == UserRole.Administrator && !user.IsPeer)
                return true;

            return ResolveApproverPeerIds(orgItemId).Contains(userId);
        }

        private int[] ResolveApproverPeerIds(int orgItemId)
        {
            // Example: organization peers [5,9] win over a policy list [3]. An empty organization
            // list falls through to [3]. No organization or no owner gives an empty array.
            var orgSettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(orgItemId);
            var orgApproverPeers = orgSettings?.ConsentApproverPeerIds;
            if (orgApproverPeers != null && orgApproverPeers.Length > 0)
                return orgApproverPeers;

            var org = _organizationController.Value.GetOrganization(orgItemId);
            if (org == null)
                return Array.Empty<int>();

            var ownerUser = ResolveOwnerUser(org.PackageId);
            if (ownerUser == null)
                return Array.Empty<int>();

            var complianceSettings = _userController.Value.GetUserSettings(ownerUser.UserId, UserSettings.SECURITY_COMPLIANCE_POLICY);
            return complianceSettings?.GetIntArray(UserSettings.SECURITY_COMPLIANCE_POLICY_AZURE_CONSENT_APPROVER_PEERS) ?? Array.Empty<int>();
        }

        private string ResolveCustomerName(Dictionary<int, string> cache, int orgItemId)
        {
            // The cache belongs to the caller. A missing organization is cached too, as an empty
            // string, so it is looked up only once.
            if (cache.TryGetValue(orgItemId, out var cached))
                return cached;

            var name = _organizationController.Value.GetOrganization(orgItemId)?.Name ?? string.Empty;
            cache[orgItemId] = name;
            return name;
        }

        private string ResolveDeciderName(int? decidedByUserId)
        {
            // Any lookup failure gives null, which callers show as the bare user id.
            if (!decidedByUserId.HasValue) return null;
            try
            {
                return _userController.Value.GetUser(decidedByUserId.Value)?.Username;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The entity's byte status is copied unchanged; the decider name is whatever the caller
        /// resolved, or null.
        /// </summary>
        private static AzureAppConsentApprovalRequestInfo ToInfo(AzureAppConsentApprovalRequestEntity e, string customerName, string decidedByName)
        {
            return new AzureAppConsentApprovalRequestInfo
            {
                Id = e.Id,
                ItemId = e.ItemId,
                CustomerName = customerName,
                AppId = e.AppId,
                DisplayName = e.DisplayName,
                RequestingUser = e.RequestingUser,
                RequestedPermissions = e.RequestedPermissions,
                Status = e.Status,
                CreatedDateUtc = e.CreatedDateUtc,
                DecidedByUserId = e.DecidedByUserId,
                DecidedByName = decidedByName,
                DecidedDateUtc = e.DecidedDateUtc,
                DecisionComment = e.DecisionComment
            };
        }

        #region ConnectWise ticketing

        /// <summary>
        /// The ConnectWise API client built from the instance policy settings, or null when ConnectWise is not
        /// configured.
        /// </summary>
        private ConnectWiseApiClient GetConnectWiseApiClient()
        {
            // Returns null rather than throwing when settings are absent or fail verification. The
            // Lazy caches this null, so a configuration fix takes effect only in a new instance.
            var settings = _connectWisePolicySettings.Value;
            if (settings == null || !_connectWisePolicy.Value.VerifyConnectWiseSettings(settings))
                return null;

            return new ConnectWiseApiClient(settings.ApiUrl, settings.CompanyId, settings.PublicKey, settings.PrivateKey, settings.ClientId, _userController);
        }

        /// <summary>
        /// Client accessor that treats a throwing getter as "ConnectWise not available" and warns once instead of failing
        /// the approval request.
        /// </summary>
        private ConnectWiseApiClient GetCwClientOrWarn()
        {
            try
            {
                // The first access runs GetConnectWiseApiClient. Every later access returns the
                // cached result: client, null or exception.
                var client = _connectWiseApiClient.Value;
                if (client == null)
                    WarnCwUnconfiguredOnce("the ConnectWise integration is not fully configured");

                return client;
            }
            catch (Exception ex)
            {
                // Uses the same flag as WarnCwUnconfiguredOnce, so only one of the two messages is
                // written per instance.
                if (!_cwUnconfiguredWarned)
                {
                    _cwUnconfiguredWarned = true;
                    _taskManager.WriteError(ex, "ConsentApproval: could not initialize the ConnectWise API client — no consent tickets will be created or closed.");
                }

                return null;
            }
        }

        /// <summary>
        /// Logs the operator-facing "tickets are off" warning only once per controller instance, so an unconfigured
        /// ConnectWise integration does not spam the log on every scan run.
        /// </summary>
        private void WarnCwUnconfiguredOnce(string reason)
        {
            if (_cwUnconfiguredWarned) return;

            _cwUnconfiguredWarned = true;
            _taskManager.WriteWarning($"ConsentApproval: {reason} — no consent tickets will be created. Approval emails and decisions are unaffected.");
        }

        /// <summary>
        /// Ensures exactly one ConnectWise ticket exists for the request and records its id. Returns true when this call
        /// created a new ticket (the caller then has to SaveChanges); false when a ticket already existed or creation is
        /// not possible right now — in which case the block is retried on a later pass.
        /// </summary>
        private bool TryCreateConsentTicket(AzureAppConsentApprovalRequestEntity req, UserInfo ownerUser, string orgName)
        {
            // Returns false without side effects once a ticket id is recorded, so the scan can
            // call this on every pass.
            if (req == null || req.CwTicketId.HasValue) return false;

            var displayName = req.DisplayName ?? req.AppId;
            var client = GetCwClientOrWarn();
            if (client == null) return false;

            try
            {
                // Non-null here, because a client is only built from settings that passed
                // verification.
                var settings = _connectWisePolicySettings.Value;
                if (string.IsNullOrWhiteSpace(settings.TicketAppConsentApprovalBoardName))
                {
                    WarnCwUnconfiguredOnce("the consent-ticket Board Name is not set (Settings > Policies > ConnectWise)");
                    return false;
                }

                // The ticket is raised against the customer's ConnectWise company, which is stored on the owner (service)
                // user — the same account the Security Compliance Policy settings cascade from.
                if (ownerUser == null || string.IsNullOrWhiteSpace(ownerUser.ConnectWiseCompanyId))
                {
                    if (_cwNoCompanyIdWarnedItemIds.Add(req.ItemId))
                        _taskManager.WriteWarning($"ConsentApproval: no ConnectWise company id for the owner of '{orgName}' — skipping consent tickets for this customer.");
                    return false;
                }

                // Example: app "Reports" for customer "Acme" gives the summary "Azure App Consent
                // Approval: Reports/Acme". Type, subtype, priority and budget are copied straight
                // from the policy settings, blank or not.
                var createModel = new ConnectWiseApiCreateTicketModel
                {
                    Summary = $"Azure App Consent Approval: {displayName}/{orgName}",
                    InitialDescription = BuildConsentTicketDescription(req, orgName, ResolvePortalUrl()),
                    CompanyIdentifier = ownerUser.ConnectWiseCompanyId,
                    BoardName = settings.TicketAppConsentApprovalBoardName,
                    TypeName = settings.TicketAppConsentApprovalTypeName,
                    SubTypeName = settings.TicketAppConsentApprovalSubTypeName,
                    PriorityName = settings.TicketAppConsentApprovalPriorityName,
                    BudgetHours = settings.TicketAppConsentApprovalBudgetHours
                };

                var ticketId = client.CreateTicket(createModel);

                // Record the id on the request right away; the caller saves it.
                req.CwTicketId = ticketId;
                req.CwTicketCreatedUtc = _clock.GetCurrentInstant().ToDateTimeUtc();
                _taskManager.Write($"ConsentApproval: created ConnectWise ticket {ticketId} for '{displayName}' ({orgName}).");

                // Runs after the id is set on the entity but before the caller saves. Its failures
                // are logged and this method still returns true.
                IndexConsentTicket(ticketId, displayName, orgName);

                return true;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"ConsentApproval: failed to create the ConnectWise ticket for '{displayName}' ({orgName}).");
                return false;
            }
        }

        /// <summary>
        /// Imports and indexes the newly created consent ticket right away, synchronously. Never rethrows: an import
        /// failure is only logged.
        /// </summary>
        private void IndexConsentTicket(int ticketId, string displayName, string orgName)
        {
            try
            {
                // Waited on synchronously. The current top task is passed so the import logs under
                // the running task.
                _azureIndexTicketImporter.ImportTicket(ticketId, null, _taskManager.TopTask).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"ConsentApproval: failed to index ConnectWise ticket {ticketId} for '{displayName}' ({orgName}).");
            }
        }

        /// <summary>
        /// Records the decision on the ticket and closes it (auto-close toggle + configured status). Never throws:
        /// a ticket problem must not fail the consent decision that was already recorded.
        /// </summary>
        private void TryCloseConsentTicket(AzureAppConsentApprovalRequestEntity req, AzureAppConsentApprovalStatus status, string decidedBy, string comment)
        {
            // Requests without a ticket are skipped silently. Each later step fails softly: a note
            // failure does not stop the close, and each early return logs why the ticket stays
            // open.
            if (req?.CwTicketId == null) return;

            var ticketId = req.CwTicketId.Value;
            var displayName = req.DisplayName ?? req.AppId;

            var client = GetCwClientOrWarn();
            if (client == null)
            {
                _taskManager.WriteWarning($"ConsentApproval: ConnectWise ticket {ticketId} ('{displayName}') was left untouched " +
                                          $"after {status} because the ConnectWise integration is unavailable.");
                return;
            }

            try
            {
                // The decision note is added even when auto-close is off, so the ticket records
                // the outcome whenever the client is available.
                client.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                {
                    TicketId = ticketId,
                    Text = BuildConsentDecisionNote(req, status, decidedBy, comment),
                    MarkAsDiscussion = true
                });
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"ConsentApproval: failed to add the decision note to ConnectWise ticket {ticketId} ('{displayName}').");
            }

            // Non-null here for the same reason as in TryCreateConsentTicket: a client exists only
            // for verified settings.
            var settings = _connectWisePolicySettings.Value;
            if (!settings.TicketAppConsentApprovalAutoCloseEnabled)
            {
                _taskManager.Write($"ConsentApproval: auto-close is disabled — ConnectWise ticket {ticketId} ('{displayName}') left open.");
                return;
            }

            try
            {
                // A deleted or forbidden ticket comes back null. Other API errors fall through to
                // the catch below.
                var ticket = CwGetTicketWithHandleExceptions(client, ticketId);
                if (ticket == null)
                {
                    _taskManager.WriteWarning($"ConsentApproval: ConnectWise ticket {ticketId} ('{displayName}') no longer exists — nothing to close.");
                    return;
                }

                if (ticket.IsClosed)
                {
                    _taskManager.Write($"ConsentApproval: ConnectWise ticket {ticketId} ('{displayName}') is already closed.");
                    return;
                }

                var autoCloseStatusName = settings.TicketAppConsentApprovalAutoCloseStatusName;
                if (string.IsNullOrWhiteSpace(autoCloseStatusName))
                {
                    _taskManager.WriteWarning($"ConsentApproval: no auto-close status configured — ConnectWise ticket {ticketId} ('{displayName}') left open.");
                    return;
                }

                if (ticket.Board == null)
                {
                    _taskManager.WriteWarning($"ConsentApproval: ConnectWise ticket {ticketId} ('{displayName}') has no board — cannot resolve the auto-close status.");
                    return;
                }

                // Status names are compared trimmed and ignoring case, on the ticket's own board.
                // A name stored with different casing or stray spaces still matches.
                var boardStatus = client.GetBoardStatuses(ticket.Board.Id)
                    .FirstOrDefault(x => string.Equals(x.Name?.Trim(), autoCloseStatusName.Trim(), StringComparison.InvariantCultureIgnoreCase));

                if (boardStatus == null)
                {
                    _taskManager.WriteWarning($"ConsentApproval: status '{autoCloseStatusName}' does not exist on board " +
                                              $"'{ticket.Board.Name}' — ConnectWise ticket {ticketId} ('{displayName}') left open.");
                    return;
                }

                client.UpdateTicketStatus(ticketId, boardStatus.Id);
                _taskManager.Write($"ConsentApproval: ConnectWise ticket {ticketId} ('{displayName}') set to '{boardStatus.Name}' after {status}.");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"ConsentApproval: failed to auto-close ConnectWise ticket {ticketId} ('{displayName}').");
            }
        }

        private ConnectWiseApiTicket CwGetTicketWithHandleExceptions(ConnectWiseApiClient client, int ticketId)
        {
            try
            {
                return client.GetTicket(ticketId);
            }
            catch (ApiException ex)
            {
                // Only 404 and 403 are treated as a missing ticket. Anything else is rethrown
                // unchanged to the caller's catch.
                if (ex.StatusCode == 404 || ex.StatusCode == 403)
                {
                    _taskManager.WriteWarning($"ConsentApproval: ConnectWise ticket {ticketId} does not exist anymore or access is forbidden. " +
                                              $"ConnectWise Exception: {ConnectWiseApiClient.ParseApiExceptionMessage(ex)}");
                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// Plain-text initial ticket description (tickets are plain text): customer, app identity, who asked, the
        /// requested permissions and a deep link back into TalleRex.
        /// </summary>
        private static string BuildConsentTicketDescription(AzureAppConsentApprovalRequestEntity req, string orgName, string portalUrl)
        {
            // Fully qualified because the enclosing namespace has a System segment that would
            // otherwise shadow the root System namespace.
            var sb = new global::System.Text.StringBuilder();
            sb.AppendLine($"Customer: {orgName}");
            sb.AppendLine($"Application: {req.DisplayName ?? req.AppId}");
            sb.AppendLine($"Application (client) id: {req.AppId}");
            if (!string.IsNullOrWhiteSpace(req.RequestingUser))
                sb.AppendLine($"Requested by: {req.RequestingUser}");
            // Example: a request created at 14:05 UTC prints its date as yyyy-MM-dd followed by
            // "14:05", with no seconds.
            sb.AppendLine($"Requested (UTC): {req.CreatedDateUtc:yyyy-MM-dd HH:mm}");
            sb.AppendLine();
            sb.AppendLine("This application is waiting for Microsoft 365 admin consent. An authorized TalleRex");
            sb.AppendLine("approver must approve or deny the request.");

            // An all-blank permission list yields an empty string here, which the blank check
            // skips the same way as null.
            var permissions = FormatRequestedPermissions(req.RequestedPermissions);
            if (!string.IsNullOrWhiteSpace(permissions))
            {
                sb.AppendLine();
                sb.AppendLine("Requested permissions:");
                sb.AppendLine(permissions);
            }

            if (!string.IsNullOrWhiteSpace(portalUrl))
            {
                sb.AppendLine();
                // Points to the general approvals page rather than a personal login link, since a
                // ticket is not tied to one approver.
                sb.AppendLine($"Review in TalleRex: {portalUrl.TrimEnd('/')}/{ConsentApprovalsPortalPath}");
            }

            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// The persisted requested-permissions JSON as a readable, capped bullet list. Falls back to the raw JSON when
        /// the shape is unexpected.
        /// </summary>
        private static string FormatRequestedPermissions(string requestedPermissionsJson)
        {
            if (string.IsNullOrWhiteSpace(requestedPermissionsJson))
                return null;

            string[] permissions;
            try
            {
                // Expects a JSON array of strings. JSON null gives a null array and returns null
                // below. An object or malformed text falls back to the raw JSON.
                permissions = global::System.Text.Json.JsonSerializer.Deserialize<string[]>(requestedPermissionsJson);
            }
            catch (global::System.Text.Json.JsonException)
            {
                return requestedPermissionsJson;
            }

            if (permissions == null || permissions.Length == 0)
                return null;

            // Blank entries are dropped before counting. Example: 75 non-blank entries give 60
            // bullets plus "... and 15 more ..."; 60 or fewer are all shown.
            var lines = permissions.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => "- " + p.Trim()).ToList();
            var shown = lines.Take(MaxPermissionsInTicket).ToList();
            if (lines.Count > shown.Count)
                shown.Add($"... and {lines.Count - shown.Count} more (see the request in TalleRex)");

            return string.Join(Environment.NewLine, shown);
        }

        /// <summary>
        /// Plain structured outcome note added to the ticket before it is (optionally) closed — mirrors the audit-task
        /// parameter strings.
        /// </summary>
        private static string BuildConsentDecisionNote(AzureAppConsentApprovalRequestEntity req, AzureAppConsentApprovalStatus status, string decidedBy, string comment)
        {
            var sb = new global::System.Text.StringBuilder();
            sb.AppendLine($"Decision: {status}");
            sb.AppendLine($"Application: {req.DisplayName ?? req.AppId} ({req.AppId})");
            // A blank decider is shown as TalleRex, matching the automatic closures from the scan
            // pass.
            sb.AppendLine($"Decided by: {(string.IsNullOrWhiteSpace(decidedBy) ? "TalleRex" : decidedBy)}");
            // Manual decisions set DecidedDateUtc. Scan closures only set UpdatedDateUtc, so the
            // timestamp falls back to it.
            sb.AppendLine($"Timestamp (UTC): {req.DecidedDateUtc ?? req.UpdatedDateUtc:yyyy-MM-dd HH:mm}");
            if (!string.IsNullOrWhiteSpace(comment))
                sb.AppendLine($"Comment: {comment}");

            return sb.ToString().TrimEnd();
        }

        #endregion
    }
}
