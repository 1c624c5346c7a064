/*
 * Runs as a scheduled check of Microsoft 365 Backup protection for one organization or for every
 * organization that has Microsoft 365 settings with a tenant id. For each organization it asks the
 * online-services controller for a regression report, sorts the outcome into not onboarded,
 * unreadable, or readable, and logs the readable findings at a level that matches their severity.
 * A readable report can then trigger a resume of an interrupted onboarding or a ticket for new
 * critical findings, each guarded so that one organization's failure does not stop the loop.
 * Reports that require an alert are collected and sent as a single templated mail after the loop
 * ends. Task parameters, logging and the owning user or package all come from the task manager's
 * top task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled watchdog that checks Microsoft 365 Backup protection per organization and reports regressions.
    /// </summary>
    public class M365BackupProtectionMonitorTask : SchedulerTask
    {
        /// <summary>The task name/identifier under which this task is scheduled.</summary>
        public const string ScheduleTaskId = "SCHEDULE_TASK_M365_BACKUP_PROTECTION_MONITOR";

        /// <summary>Optional. Restrict the run to one organization (item id). 0 = all organizations.</summary>
        public const string ORG_ITEM_ID = "ORG_ITEM_ID";

        /// <summary>Optional. Semicolon-separated list of alert mail recipients.</summary>
        public const string ALERT_EMAILS = "ALERT_EMAILS";

        /// <summary>
        /// Optional. Drop percentage that counts as a collapse (1 to 100, default 10).
        /// </summary>
        public const string COLLAPSE_THRESHOLD_PERCENT = "COLLAPSE_THRESHOLD_PERCENT";

        /// <summary>
        /// Optional. When set to a truthy value, a ConnectWise ticket is ensured for organizations with new critical findings.
        /// </summary>
        public const string CREATE_CW_TICKET = "CREATE_CW_TICKET";

        /// <summary>
        /// Optional. When set to a truthy value, the task resumes an interrupted onboarding where the report qualifies.
        /// </summary>
        public const string AUTO_RESUME_TAKEOVER = "AUTO_RESUME_TAKEOVER";

        /// <summary>
        /// Each deferred dependency is reached through .Value only at the point of use, so a run
        /// that never alerts or tickets does not touch the mail or ticket controllers.
        /// </summary>
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IOrganizationController> _organizationController;
        /// <summary>
        /// Held directly because every step reads parameters from TopTask or writes to the task log
        /// through it.
        /// </summary>
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IConnectWiseController> _connectWiseController;

        public M365BackupProtectionMonitorTask(
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IOrganizationController> organizationController,
            ITaskManager taskManager,
            Defer<IUserController> userController,
            Defer<IPackageController> packageController,
            Defer<IMailHelper> mailHelper,
            Defer<IConnectWiseController> connectWiseController)
        {
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            _userController = userController;
            _packageController = packageController;
            _mailHelper = mailHelper;
            _connectWiseController = connectWiseController;
        }

        /// <summary>
        /// Reads the run options, checks every resolved organization in turn, logs a summary, then
        /// sends at most one alert mail. Failures inside the loop are caught per organization;
        /// anything thrown outside it, such as while reading parameters or resolving organizations,
        /// is caught below and only logged, so the method does not rethrow.
        /// </summary>
        public override async global::System.Threading.Tasks.Task DoWorkAsync()
        {
            _taskManager.Write("Start M365BackupProtectionMonitorTask");

            try
            {
                var task = _taskManager.TopTask;

                int thresholdPercent = task.GetIntParameter(COLLAPSE_THRESHOLD_PERCENT, _taskManager, 10);
                // Clamps the percentage to 1..100 before converting it to a fraction: the default
                // 10 gives 0.10, 250 gives 1.0, and 0 or a negative value gives 0.01.
                double collapseFraction = Math.Max(1, Math.Min(100, thresholdPercent)) / 100.0;

                bool createCwTicket = task.GetBoolParameter(CREATE_CW_TICKET, _taskManager, false);
                bool autoResume = task.GetBoolParameter(AUTO_RESUME_TAKEOVER, _taskManager, false);
                _taskManager.Write($"Collapse threshold {thresholdPercent}%; ConnectWise ticket={createCwTicket}; auto-resume={autoResume}.");

                var organizations = ResolveOrganizations();
                _taskManager.Write($"Checking {organizations.Length} organization(s) with Microsoft 365 settings.");

                // checkedCount counts every returned report, including not-onboarded and failed
                // ones, while unreadable counts both thrown checks and failed reports. Checked
                // plus thrown checks equals the number of organizations.
                int checkedCount = 0;
                int alerting = 0;
                int critical = 0;
                int unreadable = 0;
                int notOnboarded = 0;
                var alertingReports = new List<M365BackupRegressionReport>();

                foreach (int orgItemId in organizations)
                {
                    M365BackupRegressionReport report;
                    try
                    {
                        // The clamped fraction, not the raw percentage, is what the check uses to
                        // decide whether a drop is a collapse.
                        report = _microsoftOnlineServicesController.Value.CheckM365BackupProtection(orgItemId, collapseFraction);
                    }
                    catch (Exception checkEx)
                    {
                        // A thrown check is counted as unreadable but not as checked, and the loop
                        // moves on to the next organization.
                        unreadable++;
                        _taskManager.WriteError(checkEx, $"M365 Backup check failed for OrgItemId={orgItemId}.");
                        continue;
                    }

                    checkedCount++;

                    // Tested before Succeeded, so an organization without the backup controller is
                    // counted only as not onboarded, never as unreadable.
                    if (report.IsNotOnboarded)
                    {
                        notOnboarded++;
                        _taskManager.Write($"{report.OrgName} (OrgItemId={orgItemId}): no Microsoft 365 Backup controller; skipped.");
                        continue;
                    }

                    if (!report.Succeeded)
                    {
                        // A read failure is not the same as the service being absent.
                        unreadable++;
                        _taskManager.WriteWarning(
                            $"M365 Backup state could not be read for {report.OrgName} " +
                            $"(OrgItemId={orgItemId}): {report.ErrorMessage}");
                        continue;
                    }

                    // Findings are logged before any resume attempt, so the log shows the state
                    // that led to a resume.
                    ReportFindings(report);

                    // Short-circuiting means ShouldAutoResume, and its takeover-progress lookup,
                    // runs only when the auto-resume parameter is set.
                    if (autoResume && ShouldAutoResume(report))
                        TryResume(report);

                    // RequiresAlert and HasCritical are read independently, so a report can be
                    // alerting without being critical and is counted in both tallies when it is
                    // both.
                    if (report.RequiresAlert)
                    {
                        alerting++;
                        alertingReports.Add(report);
                    }

                    if (report.HasCritical)
                        critical++;

                    // Only new, critical regressions warrant a ticket.
                    if (createCwTicket && report.HasCritical &&
                        report.Findings.Exists(f => f.IsNew && f.Severity == M365BackupRegressionSeverity.Critical))
                    {
                        // A ticket failure is logged and swallowed so the remaining organizations
                        // are still checked. The ticket is attempted only when at least one
                        // finding is both new and critical.
                        try
                        {
                            await _connectWiseController.Value.EnsureM365BackupProtectionTicketAsync(orgItemId, report);
                        }
                        catch (Exception tickEx)
                        {
                            _taskManager.WriteError(tickEx, $"Failed to create/verify the ConnectWise ticket for OrgItemId={orgItemId}.");
                        }
                    }
                }

                _taskManager.Write(
                    $"M365BackupProtectionMonitorTask finished. Checked={checkedCount}, " +
                    $"alerting={alerting}, critical={critical}, unreadable={unreadable}, " +
                    $"notOnboarded={notOnboarded}.");

                // All alerting reports go into one mail, and checkedCount gives that mail its
                // total.
                if (alertingReports.Count > 0)
                    SendAlert(alertingReports, checkedCount);

                // Adds an error entry after the summary whenever any organization had critical
                // findings, so the run shows as failed in the log even if the mail was sent.
                if (critical > 0)
                {
                    _taskManager.WriteError(
                        $"{critical} organization(s) have Microsoft 365 Backup data that is not being " +
                        "protected. See the findings above.");
                }
            }
            catch (Exception exception)
            {
                // Covers only failures outside the per-organization guards. The run ends here
                // without sending an alert.
                _taskManager.WriteError(exception, "M365BackupProtectionMonitorTask failed.");
            }
        }

        /// <summary>
        /// Resuming is considered only for a readable, onboarded report that holds one of the listed findings,
        /// and only when our app is Active or a takeover has already run.
        /// </summary>
        private bool ShouldAutoResume(M365BackupRegressionReport report)
        {
            // Guards the read of Current below, so a failed or not-onboarded report never reaches
            // the status comparison.
            if (!report.Succeeded || report.IsNotOnboarded || report.Current == null)
                return false;

            if (!report.Findings.Exists(f =>
                f.Kind == M365BackupRegressionKind.OurAppRemoved ||
                f.Kind == M365BackupRegressionKind.AppListRemoved ||
                f.Kind == M365BackupRegressionKind.BackupProductRemoved ||
                f.Kind == M365BackupRegressionKind.ServicePrincipalDeactivated))
            {
                return false;
            }

            // A case-insensitive match, so "active" or "ACTIVE" also counts as needing
            // remediation.
            bool needsRemediation = string.Equals(
                report.Current.OurAppStatus,
                "Active",
                StringComparison.OrdinalIgnoreCase);

            // A missing progress record counts as not interrupted. Any record with at least one
            // run counts as interrupted even if our app is not Active, for example a status of
            // "Disabled" with RunCount 2 returns true.
            var journey = _microsoftOnlineServicesController.Value.GetM365BackupTakeoverProgress(report.OrgItemId);
            bool interrupted = journey != null && journey.RunCount > 0;

            return needsRemediation || interrupted;
        }

        /// <summary>
        /// Resumes the onboarding once and logs the outcome.
        /// </summary>
        private void TryResume(M365BackupRegressionReport report)
        {
            // Every failure is caught here, so a resume problem for one organization only produces
            // a log entry and the caller's loop goes on.
            try
            {
                var result = _microsoftOnlineServicesController.Value.ResumeM365BackupTakeover(report.OrgItemId);

                string orgName = string.Format("{0} (OrgItemId={1})", report.OrgName, report.OrgItemId);

                // Outcomes are checked in order: refusal, then failure, then success split by
                // whether protection is confirmed. A refused result is logged without its stage or
                // unit counts.
                if (result.WasRefused)
                {
                    _taskManager.WriteWarning(
                        string.Format("{0}: onboarding not resumed - {1}", orgName, result.RefusalReason));
                    return;
                }

                if (!result.Succeeded)
                {
                    _taskManager.WriteError(
                        string.Format(
    "{0}: onboarding resume failed at {1} - {2}",
    orgName,
                            result.Stage,
                            result.ErrorMessage));
                    return;
                }

                if (result.IsFullyProtecting)
                {
                    _taskManager.Write(
                        string.Format(
    "{0}: onboarding resumed and verified - {1}/{2} protected.",
    orgName,
                            result.ProtectedUnits,
                            result.TotalUnits));
                }
                else
                {
                    // A partial result such as 40 of 50 units is logged as a warning and left for
                    // the next scheduled run to check again.
                    _taskManager.WriteWarning(
                        string.Format(
    "{0}: onboarding resumed to {1}; protection not yet confirmed ({2}/{3}). Re-checked next run.",
    orgName,
                            result.Stage,
                            result.ProtectedUnits,
                            result.TotalUnits));
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Resuming the onboarding failed for OrgItemId={report.OrgItemId}.");
            }
        }

        /// <summary>
        /// A positive ORG_ITEM_ID returns just that id without checking its settings. Zero or
        /// negative falls through to every organization whose "O365Settings" entry exists and has a
        /// non-null TenantId. Distinct collapses an organization id that appears in more than one
        /// settings entry.
        /// </summary>
        private int[] ResolveOrganizations()
        {
            int orgItemId = _taskManager.TopTask.GetIntParameter(ORG_ITEM_ID, _taskManager, 0);
            if (orgItemId > 0)
            {
                _taskManager.Write($"Restricted to OrgItemId={orgItemId} by task parameter.");
                return new[] { orgItemId };
            }

            return _organizationController.Value
                .GetAllOrganizationSettingsWithOrgId<TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings>("O365Settings")
                .Where(s => s.Item2 != null && s.Item2.TenantId != null)
                .Select(s => s.Item1)
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// Logs cleared keys first, then each current finding at its severity's log level, then one
        /// line comparing current units with the previous snapshot.
        /// </summary>
        private void ReportFindings(M365BackupRegressionReport report)
        {
            string orgName = string.Format("{0} (OrgItemId={1})", report.OrgName, report.OrgItemId);

            // Announce resolved issues first.
            foreach (string cleared in report.ClearedFindingKeys)
            {
                // A cleared key is split on '|', with the first part as the label and an optional
                // second part as the policy. "K|P" logs "CLEARED K (policy P)", while "K" and "K|"
                // both log "CLEARED K".
                string[] parts = cleared.Split('|');
                string resource = parts.Length > 1 && !string.IsNullOrEmpty(parts[1])
                    ? " (policy " + parts[1] + ")"
                    : string.Empty;
                _taskManager.Write($"M365 Backup — {orgName}: CLEARED {parts[0]}{resource}.");
            }

            // Returning here skips the state line below, so a report with no findings logs only
            // its cleared keys.
            if (report.Findings.Count == 0)
                return;

            if (report.IsFirstObservation)
            {
                // Without a previous run no regression can be shown, so the findings are judged on the current state alone.
                _taskManager.Write(
                    orgName + ": first observation, so nothing could be compared against a previous run. " +
                    "The findings below are judged on the current state alone.");
            }

            foreach (var finding in report.Findings)
            {
                string message = $"M365 Backup — {orgName}: {finding}";
                // Critical findings become errors and warnings become warnings, and any other
                // severity is logged as plain information.
                switch (finding.Severity)
                {
                    case M365BackupRegressionSeverity.Critical:
                        _taskManager.WriteError(message);
                        break;
                    case M365BackupRegressionSeverity.Warning:
                        _taskManager.WriteWarning(message);
                        break;
                    default:
                        _taskManager.Write(message);
                        break;
                }
            }

            // Reads Current without a null check, relying on the caller only passing succeeded,
            // onboarded reports that have findings. A null Previous ends the line with "." and no
            // comparison.
            _taskManager.Write(
                $"{orgName}: service={report.Current.ServiceStatus}/{report.Current.DisableReason}, " +
                $"consumer={report.Current.BackupServiceConsumer}, " +
                $"units {report.Current.ProtectedUnits}/{report.Current.TotalUnits}" +
                (report.Previous == null ? "." : $" (previously {report.Previous.ProtectedUnits}/{report.Previous.TotalUnits} " +
                    $"at {report.Previous.CapturedDateTimeUtc:u})."));
        }

        /// <summary>
        /// Sends one templated summary of all alerting reports to each configured recipient. Every
        /// early exit and failure is logged as information or a warning, so a problem with the
        /// alert never fails the task.
        /// </summary>
        private void SendAlert(IReadOnlyCollection<M365BackupRegressionReport> reports, int checkedCount)
        {
            try
            {
                var task = _taskManager.TopTask;
                string alertEmails = task.GetStringParameter(ALERT_EMAILS, _taskManager, string.Empty);
                // Returning before any user or template lookup, so a run with no recipients costs
                // no mail-related calls.
                if (string.IsNullOrWhiteSpace(alertEmails))
                {
                    _taskManager.Write("No ALERT_EMAILS configured, so no alert mail was sent. The findings above are still recorded against this task.");
                    return;
                }

                // The template, the HTML preference and the CSS settings all come from this one
                // owner id.
                int templateOwnerId = ResolveTemplateOwnerId();
                var user = _userController.Value.GetUser(templateOwnerId);
                if (user == null)
                {
                    _taskManager.WriteWarning(
                        $"Could not resolve the user that owns the mail template (userId={templateOwnerId}), " +
                        "so no alert mail was sent.");
                    return;
                }

                var template = _userController.Value.GetMailTemplate(templateOwnerId, "M365BackupProtectionAlertLetter");
                if (template == null)
                {
                    _taskManager.WriteWarning("The Microsoft 365 Backup alert mail template is missing, so no alert mail was sent.");
                    return;
                }

                // The owner's preference picks the HTML or text body and is passed on to
                // SendMessage, so format and body always agree.
                bool isHtmlMail = user.HtmlMail;
                // The model is built from all reports together, plus the checked count, so the
                // mail covers every alerting organization at once.
                var ht = M365BackupProtectionAlertLetterExtension.GetModel(
                    templateOwnerId,
                    reports,
                    checkedCount,
                    _userController).GetTemplateHashtable(_userController.Value, _organizationController.Value);

                // Body and subject are evaluated once and reused for every recipient.
                string body = _packageController.Value.EvaluateTemplate(isHtmlMail ? template.HtmlBody : template.TextBody, ht);
                string subject = _packageController.Value.EvaluateTemplate(template.Subject, ht);

                // Empty segments from doubled or trailing semicolons are dropped, so "a;;b;"
                // yields two recipients, and each one is trimmed before sending and logging.
                foreach (string recipient in alertEmails.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int result = _mailHelper.Value.SendMessage(
                        template.From,
                        recipient.Trim(),
                        template.CC,
                        subject,
                        body,
                        _userController.Value.GetUserGlobalMailCSSSettings(templateOwnerId),
                        template.Priority,
                        isHtmlMail,
                        null,
                        null, null, null);

                    // This code treats a zero return as success and logs any other value as an
                    // error code for that recipient only, without stopping the remaining sends.
                    if (result == 0)
                        _taskManager.Write($"M365 Backup alert sent to {recipient.Trim()}.");
                    else
                        _taskManager.WriteWarning($"Could not send the M365 Backup alert to {recipient.Trim()}: error code {result}.");
                }
            }
            catch (Exception sendEx)
            {
                // Only the exception message is kept, as a warning, so a send failure does not
                // fail the task.
                _taskManager.WriteWarning("Sending the M365 Backup alert failed: " + sendEx.Message);
            }
        }

        /// <summary>
        /// A task tied to a package uses the package owner as the template owner. Otherwise, when
        /// PackageId is zero or negative, it uses the task's own user.
        /// </summary>
        private int ResolveTemplateOwnerId()
        {
            var task = _taskManager.TopTask;
            if (task.PackageId <= 0)
                return task.UserId;

            return _packageController.Value.GetPackageOwnerId(task.PackageId);
        }
    }
}
