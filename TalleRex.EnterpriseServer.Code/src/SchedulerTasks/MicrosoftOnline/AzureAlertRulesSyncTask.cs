/*
 * Pulls alert rules from Azure for one organization, or for every organization with an Azure
 * subscription, and emails a summary only when at least one change or skipped organization was
 * recorded. DoWorkAsync reads the schedule parameters and either syncs the given organization or
 * lets the service utilities call SyncOrganization once per organization. SyncOrganization appends
 * to two shared lists: change records, and the ids of organizations that synced. A failing
 * organization becomes a "skipped" change rather than stopping the run. SendReport picks
 * recipients from direct addresses, notification groups, or the owner's address, renders the mail
 * template, and sends to direct addresses before notification groups.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline
{
    /// <summary>
    /// "Microsoft Azure » Sync Alert Rules" background task.
    ///
    /// Schedule parameters:
    /// - ORGANIZATION_ITEM_ID - optional; sync a single organization only (0 or empty = all organizations with an Azure subscription)
    /// - EMAIL_ADDRESS_TO_NOTIFY - optional; one or more recipients for the change summary email; emails are only sent when changes were detected
    /// </summary>
    public class AzureAlertRulesSyncTask : SchedulerTask
    {
        /// <summary>
        /// Each collaborator is reached through .Value at the point of use rather than being held
        /// directly.
        /// </summary>
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;
        private readonly Defer<IAzureAlertsController> _azureAlertsController;
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        /// <summary>
        /// Serves both as the log sink and as the source of TopTask, whose schedule parameters
        /// drive the run.
        /// </summary>
        private readonly ITaskManager _taskManager;

        public AzureAlertRulesSyncTask(
            Defer<IUserController> userController,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IMailHelper> mailHelper,
            Defer<INotificationGroupProcessor> notificationGroupProcessor,
            Defer<IAzureAlertsController> azureAlertsController,
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            ITaskManager taskManager)
        {
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _mailHelper = mailHelper;
            _notificationGroupProcessor = notificationGroupProcessor;
            _azureAlertsController = azureAlertsController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            // Opens the logged task scope for the whole run; it is disposed when DoWorkAsync
            // returns or throws.
            using var task = _taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SYNC_AZURE_ALERT_RULES");
            try
            {
                // The default of 0 selects the all-organizations path, and so does any negative
                // value, because only values above 0 pick a single organization.
                var organizationItemId = ScheduleTaskParametersHelper.GetIntParameter(_taskManager.TopTask,
                    "ORGANIZATION_ITEM_ID", _taskManager, 0);
                var emailToNotify = ScheduleTaskParametersHelper.GetStringParameter(_taskManager.TopTask,
                    "EMAIL_ADDRESS_TO_NOTIFY", _taskManager, "");

                // The package owner supplies the user id used to enumerate organizations, to look
                // up the mail template and CSS settings, and as the fallback recipient.
                var packageOwner = _packageController.Value.GetPackageOwner(_taskManager.TopTask.PackageId);

                // Both lists are shared accumulators filled by SyncOrganization; organizationIds
                // holds only organizations whose sync call returned without throwing.
                var changes = new List<AzureAlertRuleChange>();
                var organizationIds = new List<int>();
                if (organizationItemId > 0)
                {
                    SyncOrganization(organizationItemId, changes, organizationIds);
                }
                else
                {
                    // If enumeration throws partway, the changes from organizations already synced
                    // are kept, and one "Remaining organizations" skipped entry records that
                    // coverage is incomplete.
                    try
                    {
                        _microsoftOnlineServiceUtils.Value.ProcessActionForAllOrgsWithAzureSubscription(
                            packageOwner.UserId,
                            (orgItemId, _) =>
                            {
                                SyncOrganization(orgItemId, changes, organizationIds);
                            });
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "Listing the organizations with an Azure subscription failed");
                        changes.Add(AzureAlertRuleChange.ForSkippedOrganization("Remaining organizations", ex.Message));
                    }
                }

                // Skipped-organization entries count here, so a run where every sync failed still
                // produces a report.
                if (changes.Count == 0)
                {
                    _taskManager.Write("No alert rule changes were detected in Azure - no report needed");
                    return;
                }

                await SendReport(packageOwner, emailToNotify, changes, organizationIds);
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so the scheduler sees the run as failed.
                _taskManager.WriteError(ex, "Azure alert rules sync task failed");
                throw;
            }
        }

        /// <summary>
        /// On success the id is added even when result.Changes is null, so an organization with no
        /// changes still counts toward the single-organization check in SendReport.
        /// </summary>
        private void SyncOrganization(int itemId, List<AzureAlertRuleChange> changes, List<int> organizationIds)
        {
            try
            {
                var result = _azureAlertsController.Value.SyncAlertRulesFromAzure(itemId);
                if (result.Changes != null)
                {
                    changes.AddRange(result.Changes);
                }
                organizationIds.Add(itemId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Azure alert rule sync failed for organization {itemId}");
                // The organization name is resolved only on failure, so it can label the skipped
                // row in the report.
                changes.Add(AzureAlertRuleChange.ForSkippedOrganization(GetOrganizationName(itemId), ex.Message));
            }
        }

        /// <summary>
        /// Falls back to the id as an invariant-culture string when the organization is null or the
        /// lookup throws; the empty catch keeps a lookup failure from hiding the sync error that is
        /// being reported.
        /// </summary>
        private string GetOrganizationName(int itemId)
        {
            try
            {
                return _organizationController.Value.GetOrganization(itemId, false)?.Name
                    ?? itemId.ToString(CultureInfo.InvariantCulture);
            }
            catch
            {
                return itemId.ToString(CultureInfo.InvariantCulture);
            }
        }

        private async Task SendReport(UserInfo user, string emailToNotify, List<AzureAlertRuleChange> changes, List<int> organizationIds)
        {
            var topTask = _taskManager.TopTask;
            var scheduleId = topTask.ScheduleId;

            // a notification group is also an addressee - a schedule with only notification groups is still deliverable
            var hasNotificationGroups = await HasNotificationGroupsConfigured(scheduleId);

            var emailAddresses = GetEmailAddresses(emailToNotify);
            // The owner's address is used only when there are no direct addresses and no groups;
            // for example, an empty EMAIL_ADDRESS_TO_NOTIFY with no groups sends to user.Email.
            if (emailAddresses.Count == 0 && !hasNotificationGroups && !string.IsNullOrEmpty(user.Email))
            {
                _taskManager.Write("No recipients configured - falling back to the schedule owner's address");
                emailAddresses.Add(user.Email);
            }

            // Reached when there are no direct addresses, no groups, and the owner has no email;
            // the report is then dropped with a warning.
            if (emailAddresses.Count == 0 && !hasNotificationGroups)
            {
                _taskManager.WriteWarning("No recipients configured - summary email skipped.");
                return;
            }

            // A missing template throws, and DoWorkAsync logs and rethrows that exception.
            var templateItem = _userController.Value.GetMailTemplate(user.UserId, "AzureAlertRulesSyncTaskLetter");
            if (templateItem == null)
            {
                throw new InvalidOperationException("Mail template 'AzureAlertRulesSyncTaskLetter' not found");
            }

            // A non-empty HTML body wins; otherwise the text body is sent. The footer variant
            // below follows the same choice.
            var isHtmlMail = !string.IsNullOrEmpty(templateItem.HtmlBody);
            var body = isHtmlMail ? templateItem.HtmlBody : templateItem.TextBody;
            var subject = templateItem.Subject;

            // The letter is tied to an organization only when exactly one synced; for example,
            // three successful organizations give null.
            var organization = organizationIds.Count == 1
                ? _organizationController.Value.GetOrganization(organizationIds[0], false)
                : null;

            // Each change becomes both a table row and a Describe() line, so Changes and
            // InfoMessages have the same count and order.
            var model = new AzureAlertRulesSyncLetter
            {
                User = user,
                Organization = organization,
                Changes = changes.Select(change => new AzureAlertRuleChangeRow
                {
                    Organization = change.OrganizationName,
                    Rule = change.RuleName,
                    AlertType = change.AlertTypeName,
                    Change = change.ChangeName,
                    IsAttention = change.IsAttention
                }).ToArray(),
                InfoMessages = changes.Select(change => change.Describe()).ToList()
            };

            var templateHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            var userMail = _userController.Value.GetUserGlobalMailCSSSettings(user.UserId);
            var (globalFooterHtml, globalFooterText) = _userController.Value.GetUserGlobalMailFooterSettings(user.UserId);
            // GlobalFooter is set after the hashtable is built, so it overrides any value the
            // model produced under that key.
            templateHashtable["GlobalFooter"] = isHtmlMail ? globalFooterHtml : globalFooterText;

            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            // Line breaks in the rendered subject become spaces and the ends are trimmed, so
            // "Alert\r\nRules" becomes "Alert  Rules".
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable)?
                .Replace("\r", " ").Replace("\n", " ").Trim();

            _taskManager.WriteParameter("subject", subject);

            // Each direct address receives its own message with the same rendered subject and
            // body.
            foreach (var email in emailAddresses)
            {
                _taskManager.WriteParameter("to", email);
                _mailHelper.Value.SendMessage(templateItem.From, email, templateItem.CC, subject, body,
                    userMail, templateItem.Priority, isHtmlMail, null, templateItem.AipLabelId);
            }

            // Group delivery runs after the direct sends and gets the list of direct addresses so
            // those recipients are not mailed twice.
            await SendToNotificationGroups(scheduleId, templateItem.From, templateItem.CC, subject, body,
                userMail, templateItem.Priority, isHtmlMail, templateItem.AipLabelId, emailAddresses);
        }

        /// <summary>
        /// Failures are downgraded to a warning, so the direct emails already sent still count and
        /// the task does not fail.
        /// </summary>
        private async Task SendToNotificationGroups(int scheduleId, string from, string cc,
            string subject, string body, string css, global::System.Net.Mail.MailPriority priority, bool isHtml,
            string aipLabelId, List<string> alreadySentEmails)
        {
            try
            {
                // skip notification-group recipients that already received the report at a direct address
                await _notificationGroupProcessor.Value.SendMessage(scheduleId, from, cc, string.Empty, subject, body,
                    css, priority, isHtml, [], aipLabelId, alreadySentEmails: alreadySentEmails.ToArray());
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Error sending notification group message: {ex.Message}");
            }
        }

        private List<string> GetEmailAddresses(string emailToNotify)
        {
            if (string.IsNullOrWhiteSpace(emailToNotify))
            {
                _taskManager.Write("No direct email recipients configured");
                return new List<string>();
            }

            var addresses = ScheduleHelper.ParseEmailAddresses(emailToNotify, _taskManager)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            _taskManager.Write($"Configured email recipients: {string.Join(", ", addresses)}");
            return addresses;
        }

        /// <summary>
        /// Any error from the processor is treated as "no groups" and logged as a warning.
        /// </summary>
        private async Task<bool> HasNotificationGroupsConfigured(int scheduleId)
        {
            try
            {
                return await _notificationGroupProcessor.Value.HasNotificationGroups(scheduleId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Error checking notification groups configuration: {ex.Message}");
                return false;
            }
        }
    }
}
