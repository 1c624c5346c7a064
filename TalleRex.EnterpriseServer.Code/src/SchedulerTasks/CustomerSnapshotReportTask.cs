using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Helpers;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SmileBack;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

/// <summary>
/// Keeps no per-run state in fields, since the fields are only the injected services. Everything a
/// run needs is passed between the methods as arguments.
/// </summary>
public class CustomerSnapshotReportTask : SchedulerTask
{
    /// <summary>
    /// Placeholder text written into numeric report fields when their source data is missing or
    /// when a score has no positive maximum.
    /// </summary>
    private const string ZeroString = "0";
    /// <summary>
    /// Caps the incident list, and GetTopIncidentsCountString uses the same cap so the heading
    /// always matches the list. For example, 9 resolved incidents give a six-row list headed "Top 6
    /// Resolved Incidents".
    /// </summary>
    private const int MaxIncidentsCount = 6;
    /// <summary>
    /// Sent to GetDefenderRecommendations as a request argument, and also used by GetModel and the
    /// heading builder to trim the list and count it.
    /// </summary>
    private const int MaxRecommendationsCount = 6;
    /// <summary>
    /// Turns a score-to-maximum ratio into a percentage before it is formatted with N1.
    /// </summary>
    private const double PercentMultiplier = 100d;
    /// <summary>
    /// Text form of the same value, used as the fixed denominator in ComparisonRelation, giving
    /// text of the form "score / 100".
    /// </summary>
    private const string PercentMultiplierString = "100";

    private readonly ITaskManager _taskManager;
    /// <summary>
    /// Every dependency except the task manager is wrapped in Defer and reached through its Value
    /// property at each point of use.
    /// </summary>
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly Defer<ISmileBackController> _smileBackController;
    private readonly Defer<IConnectWiseController> _connectWiseController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly Defer<IAzureIndexConnector> _azureIndexConnector;
    private readonly Defer<IWindowsAgentController> _windowsAgentController;
    private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;

    public CustomerSnapshotReportTask(
        ITaskManager taskManager,
        Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
        Defer<ISmileBackController> smileBackController,
        Defer<IConnectWiseController> connectWiseController,
        Defer<IOrganizationController> orgnizationController,
        Defer<IUserController> userController,
        Defer<IPackageController> packageController,
        Defer<IMailHelper> mailHelper,
        Defer<ISchedulerController> schedulerController,
        Defer<IAzureIndexConnector> azureIndexConnector,
        Defer<IWindowsAgentController> windowsAgentController,
        Defer<INotificationGroupProcessor> notificationGroupProcessor)
    {
        _taskManager = taskManager;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _smileBackController = smileBackController;
        _connectWiseController = connectWiseController;
        _organizationController = orgnizationController;
        _userController = userController;
        _packageController = packageController;
        _mailHelper = mailHelper;
        _schedulerController = schedulerController;
        _azureIndexConnector = azureIndexConnector;
        _windowsAgentController = windowsAgentController;
        _notificationGroupProcessor = notificationGroupProcessor;
    }

    /// <summary>
    /// Entry point called by the scheduler. It routes the run either to a single organization or to
    /// every matching schedule in the package. Apart from cancellation, every exception is reduced
    /// to a log entry.
    /// </summary>
    public override async Task DoWorkAsync()
    {
        // Awaits an already-completed task, which neither yields nor delays.
        await Task.CompletedTask;
        _taskManager.Write("Start CustomerSnapshotReportTask");

        // Read before the try block so the finally block can inspect the schedule type. If this
        // lookup throws, the run ends before any report work and before the one-time cleanup.
        ScheduleInfo schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

        try
        {
            var task = _taskManager.TopTask;
            // A missing or empty organization id marks a package-wide schedule rather than a
            // single-organization one.
            var organizationId = task.GetParamValue(ScheduleTaskParamters.CustomerSnapshotReportTask.OrganizationID);
            // For package-wide runs this list is only a fallback, used by schedules that have no
            // recipients of their own.
            var recipients = task.GetParamValue(ScheduleTaskParamters.CustomerSnapshotReportTask.Recipients).ToString();

            if (organizationId == null || string.IsNullOrEmpty(organizationId.ToString()))
            {
                // Passes the task-id constant rather than this schedule's id, so the lookup
                // returns every schedule of this report type within the package.
                await ProcessOrganizations(task.PackageId, ScheduleTaskParamters.CustomerSnapshotReportTask.ScheduleTaskId, recipients);
            }
            else
            {
                await ProcessOrganization(organizationId.ToString(), recipients, task.ScheduleId);
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so the scheduler sees it; the finally block still runs on
            // the way out.
            throw;
        }
        catch (Exception ex)
        {
            // Any other failure is only logged, and the task returns normally.
            _taskManager.WriteError(ex);
        }
        finally
        {
            // One-time schedules are deleted here whether the report work succeeded or failed.
            if (schedule.ScheduleType == ScheduleType.OneTime)
            {
                _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
            }

            _taskManager.Write("End CustomerSnapshotReportTask");
        }
    }

    /// <summary>
    /// Finds the first parameter whose ParameterId matches the name, ignoring case. Returns null
    /// when nothing matches, when Parameters is null, or when it is empty. Entries with a null
    /// ParameterId are passed over.
    /// </summary>
    private static ScheduleTaskParameterInfo GetParameterByName(ScheduleInfo task, string name)
    {
        return Array.Find(task.Parameters?.ToArray() ?? Array.Empty<ScheduleTaskParameterInfo>(),
            p => p.ParameterId != null && p.ParameterId.Equals(name, StringComparison.InvariantCultureIgnoreCase));
    }

    private async Task ProcessOrganizations(int packageId, string taskId, string recipients)
    {
        // Captured once so that every schedule in the loop is compared against the same UTC day.
        int currentDay = DateTimeOffset.UtcNow.Day;
        var tasks = _schedulerController.Value.GetSchedulesByTask(packageId, taskId);
        foreach (var task in tasks)
        {
            // Each schedule has its own try block, so one organization's failure is logged and the
            // remaining schedules are still processed.
            try
            {
                await ProcessOrganization(task, currentDay, recipients);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    private async Task ProcessOrganization(ScheduleInfo task, int currentDay, string recipients)
    {
        ScheduleTaskParameterInfo dayOfMonth = GetParameterByName(task, ScheduleTaskParamters.CustomerSnapshotReportTask.DayOfMonthParameter);
        // A missing or empty day parameter becomes 0. Because 0 never equals a calendar day, such
        // schedules never run here. Example: a value of "15" matches only on the 15th (UTC). A
        // non-numeric value makes Convert.ToInt32 throw, and the loop's handler logs it.
        int day = dayOfMonth != null && !string.IsNullOrEmpty(dayOfMonth.ParameterValue) ? Convert.ToInt32(dayOfMonth.ParameterValue, CultureInfo.InvariantCulture) : 0;
        if (day != currentDay)
        {
            return;
        }

        ScheduleTaskParameterInfo organizationId = GetParameterByName(task, ScheduleTaskParamters.CustomerSnapshotReportTask.OrganizationID);
        // Schedules without an organization id are skipped without any log entry.
        if (organizationId != null && !string.IsNullOrEmpty(organizationId.ParameterValue))
        {
            ScheduleTaskParameterInfo scheduleRecipients = GetParameterByName(task, ScheduleTaskParamters.CustomerSnapshotReportTask.Recipients);
            // Recipients stored on the schedule take priority; the list read by DoWorkAsync is
            // used only when the schedule has none.
            string organizationRecipients = scheduleRecipients != null && !string.IsNullOrEmpty(scheduleRecipients.ParameterValue) ? scheduleRecipients.ParameterValue : recipients;
            await ProcessOrganization(organizationId.ParameterValue, organizationRecipients, task.ScheduleId);
        }
    }

    /// <summary>
    /// Gathers every report section for one organization in a fixed sequence, builds the model and
    /// sends it. Most data helpers swallow their errors and return defaults. The organization and
    /// owner lookups, IncidentsHelper.GetResolvedIncidents, GetModel and SendReport are not guarded
    /// here, so their exceptions propagate to the caller.
    /// </summary>
    private async Task ProcessOrganization(string organizationId, string recipients, int scheduleId)
    {
        _taskManager.WriteParameter("organizationId", organizationId);
        _taskManager.WriteParameter("recipients", recipients);

        var organization = _organizationController.Value.GetOrganizationById(organizationId);
        // The package owner supplies the ConnectWise company id used for the SmileBack, ticket and
        // SLA lookups, and later the mail template and logo.
        var user = _packageController.Value.GetPackageOwner(organization.PackageId);

        DateTimeOffset endOfPreviousMonth = IncidentsHelper.MonthStartDate();
        // The window starts exactly one month before the value returned by MonthStartDate.
        DateTimeOffset startOfPreviousMonth = endOfPreviousMonth.AddMonths(-1); // start date

        // Ends one second before midnight on the day before that value. If MonthStartDate returns
        // the first of a month at 00:00, the window runs from 00:00:00 on the first of the
        // previous month to 23:59:59 on its last day.
        DateTimeOffset endDate = endOfPreviousMonth.AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59);

        // Get SmileBack info
        var smileBackInfo = await GetSmileBackInfo(user.ConnectWiseCompanyId, startOfPreviousMonth, endDate);

        var closedTicketsCount = await GetClosedTickets(user.ConnectWiseCompanyId, startOfPreviousMonth, endDate);

        // Get SLA info
        var slaInfo = await GetSlaComplianceValue(user.ConnectWiseCompanyId, startOfPreviousMonth, endDate);

        // Resolved incidents, scores, incident counts, top recommendations and device counts are
        // not limited to the date window by this code; only SmileBack, closed tickets and SLA
        // receive it.
        var resolvedIncidents =
            IncidentsHelper.GetResolvedIncidents(_microsoftOnlineServicesController.Value, _taskManager, organization.Id);

        // get scores data
        var scoresData = GetScoresData(organization.Id);

        // get recommendations count data
        var recommenations = GetRecommendations(organization.PackageId, organization.Id);

        // get top recommendations
        var recommendations = await GetRecommendationsList(organization.Id);
        DevicesInfo devicesInfo = GetDevicesInfo(organization.Id);

        var displayName = _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id);

        // A null incident collection becomes an empty array, because GetModel reads Length and
        // sorts without checking for null.
        var model = GetModel(slaInfo, smileBackInfo, resolvedIncidents?.ToArray() ?? Array.Empty<MicrosoftDefenderIncident>(), scoresData,
            displayName, closedTicketsCount,
            recommenations, recommendations, devicesInfo);

        await SendReport(model, user, recipients, scheduleId);
    }

    /// <summary>
    /// Renders the template once and reuses the same subject and body for every individual mail and
    /// for the notification group message.
    /// </summary>
    private async Task SendReport(CustomerSnapshotReportLetter model, UserInfo user, string recipients, int scheduleId)
    {
        // The placeholder table comes from the model, and the owner's logo URL is added afterwards
        // under the owner's Id.
        var hash = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
        hash.AddLogoUrl(user.Id);
        // Loads the template by fixed name for the package owner, so branding and sender details
        // follow the owner rather than the recipient.
        var template = _userController.Value.GetMailTemplate(user.UserId, "CustomerSnapshotDefaultTemplate");

        var from = template.From;
        var cc = template.CC;
        var subject = template.Subject;

        // Rewrites the double-hash incident-colour token into its single-hash form before
        // evaluation. Because this happens first, the logged template shows the rewritten token.
        var body = template.HtmlBody.Replace("##Record.IncidentColor##", "#Record.IncidentColor#");

        // Both the model as JSON and the unevaluated template are logged, which lets a rendering
        // problem be traced back to either input.
        _taskManager.WriteParameter("Model", JsonConvert.SerializeObject(model));
        _taskManager.WriteParameter("ReportTemplate", body);

        // The subject is evaluated with the same table, so subject placeholders can use any model
        // value.
        body = _packageController.Value.EvaluateTemplate(body, hash);
        subject = _packageController.Value.EvaluateTemplate(subject, hash);

        // Each comma-separated address, trimmed of spaces, gets its own mail. A failure for one
        // address is logged and the next address is still tried.
        foreach (var recipient in recipients.Split(',').Select(s => s.Trim()))
        {
            try
            {
                SendReport(from, recipient, subject, body, cc, user, template.AipLabelId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        // Runs after the individual mails, with the whole recipient string passed as manual emails
        // for the group processor to split again.
        await SendNotificationGroupMessage(scheduleId,
            from,
            cc,
            subject,
            body,
            MailPriority.Normal,
            true,
            new List<Attachment>(),
            template.AipLabelId, recipients);
    }

    /// <summary>
    /// Fetches SLA figures for the company over the report window. Always returns a dictionary,
    /// never null: an empty one on a null result or on any exception, which PopulateSlaInfo then
    /// fills with defaults.
    /// </summary>
    private async Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaComplianceValue(string companyId,
        DateTimeOffset startDate, DateTimeOffset endDate)
    {
        try
        {
            _taskManager.Write($"Getting SLA values for company {companyId} from {startDate:yyyy-MM-dd} to {endDate:yyyy-MM-dd}");

            var slaResult = await _azureIndexConnector.Value.GetSlaValuesByDateRangeAsync(
                companyId,
                startDate,
                endDate,
                false,
                CancellationToken.None);

            if (slaResult == null)
            {
                _taskManager.WriteWarning($"SLA values returned null for company {companyId}");
                return new Dictionary<ConnectWiseApiSlaScores, string>();
            }

            // Logs each pair as "key=value", joined by commas, for tracing what reached the
            // report.
            _taskManager.Write($"SLA values retrieved successfully for company {companyId}: {string.Join(", ", slaResult.Select(kv => $"{kv.Key}={kv.Value}"))}");
            return slaResult;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error getting SLA values for company {companyId}: {ex.Message}");
        }

        return new Dictionary<ConnectWiseApiSlaScores, string>();
    }

    /// <summary>
    /// Despite its name, this returns Microsoft Defender incident counts; GetModel feeds them into
    /// the unresolved and per-severity incident fields. On failure it returns a freshly constructed
    /// IncidentsCountModel so those fields can still be read.
    /// </summary>
    private IncidentsCountModel GetRecommendations(int packageId, int orgItemId)
    {
        try
        {
            return _microsoftOnlineServicesController.Value.GetMicrosoftDefenderIncidentsCount(packageId, orgItemId);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        return new IncidentsCountModel();
    }

    /// <summary>
    /// Converts the device status counts into invariant-culture strings on a new DevicesInfo. A
    /// status missing from the returned dictionary leaves its property at whatever DevicesInfo
    /// starts with. An exception partway through keeps the counts already copied.
    /// </summary>
    private DevicesInfo GetDevicesInfo(int orgItemId)
    {
        var devicesInfo = new DevicesInfo();
        try
        {
            // Counts cover only devices of this organization that are not marked deleted.
            var info = _windowsAgentController.Value.GetDeviceGridStatusFilters(new DevicesFilter
            {
                OrgItemId = orgItemId,
                Deleted = false
            });

            // Every status key is optional and is copied only when present.
            if (info.TryGetValue(DeviceFilterStatus.All, out var allCount))
            {
                devicesInfo.TotalCount = allCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.AgentsNotUpToDate, out var agentNotUpToDateCount))
            {
                devicesInfo.AgentsNotUpToDateCount = agentNotUpToDateCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.AntiVirusNotOptimal, out var antiVirusNotOptimalCount))
            {
                devicesInfo.AntiVirusNotOptimalCount = antiVirusNotOptimalCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.NotJoinedToIntune, out var devicesNotIntuneJoinedCount))
            {
                devicesInfo.DevicesNotIntuneJoinedCount = devicesNotIntuneJoinedCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.FirewallNotOptimal, out var firewallNotOptimalCount))
            {
                devicesInfo.FirewallNotOptimalCount = firewallNotOptimalCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.LowDriveSpace, out var lowDriveSpaceCount))
            {
                devicesInfo.LowDriveSpaceCount = lowDriveSpaceCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.MissingUpdates, out var missingUpdatesCount))
            {
                devicesInfo.MissingUpdatesCount = missingUpdatesCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.NotConnectedToAzure, out var notAzureADJoinedCount))
            {
                devicesInfo.NotAzureADJoinedCount = notAzureADJoinedCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.NotLoggedInWithAzure, out var notLoggedInWithAzureADCredentialsCount))
            {
                devicesInfo.NotLoggedInWithAzureADCredentialsCount = notLoggedInWithAzureADCredentialsCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.NotMeetingSla, out var notMeetSlaForUpdatesCount))
            {
                devicesInfo.NotMeetSlaForUpdatesCount = notMeetSlaForUpdatesCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.OrphanedDevices, out var orphanedCount))
            {
                devicesInfo.OrphanedCount = orphanedCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.Server, out var serverCount))
            {
                devicesInfo.ServerCount = serverCount.ToString(CultureInfo.InvariantCulture);
            }

            if (info.TryGetValue(DeviceFilterStatus.WorkStation, out var workstationCount))
            {
                devicesInfo.WorkstationCount = workstationCount.ToString(CultureInfo.InvariantCulture);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        return devicesInfo;
    }

    /// <summary>
    /// Loads top Defender recommendations and flattens each into display strings. For example, an
    /// ExposureImpact of 7.46 becomes "7.5", and 3 exposed machines out of 40 become "3 / 40".
    /// </summary>
    private async Task<RecommendationItem[]> GetRecommendationsList(int orgItemId)
    {
        try
        {
            // Sent with MaxRecommendationsCount as the second argument of the controller call.
            const int limit = 600;
            return (await _windowsAgentController.Value.GetDefenderRecommendations(orgItemId, MaxRecommendationsCount, limit)).Select(r => new RecommendationItem()
            {
                Name = r.RecommendationName,
                ProductName = r.ProductName,
                Impact = r.ExposureImpact.ToString("N1", CultureInfo.InvariantCulture),
                SeverityScore = r.SeverityScore.ToString("N1", CultureInfo.InvariantCulture),
                Devices = $"{r.ExposedMachinesCount} / {r.TotalMachineCount}",

            }).ToArray();
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        // An empty array rather than null, because GetModel and GetTopRecommendationsCountString
        // read Length directly.
        return [];
    }

    /// <summary>
    /// Sends a single HTML mail through the mail helper, using the owner's global mail CSS and no
    /// attachments, and logs the sender, address, subject and full body first.
    /// </summary>
    private void SendReport(string from, string email, string subject, string body, string cc, UserInfo user, string aipLabelId)
    {
        _taskManager.WriteParameter("from", from);
        _taskManager.WriteParameter("email", email);
        _taskManager.WriteParameter("subject", subject);
        _taskManager.WriteParameter("body", body);

        int result = _mailHelper.Value.SendMessage(
            from, // Mail from
            email, // Mail to
            cc, // CC
            subject, // Subject
            body, // Mail body
            _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), // Style
            MailPriority.Normal, // Priority
            true, // isHtml
            Array.Empty<Attachment>(), // attachments
            aipLabelId); // AipLabelId

        // A result of 0 is treated as success; any other value is logged as an error code but not
        // thrown, so the caller's loop continues.
        if (result == 0)
        {
            _taskManager.Write("SendMessage OK");
        }
        else
        {
            _taskManager.WriteError("SendMessage error ", "error code", result.ToString(CultureInfo.InvariantCulture));
        }
        _taskManager.WriteParameter("", result);
        _taskManager.Write("End SendMessage");
    }

    /// <summary>
    /// Forwards the rendered message to the notification group tied to the schedule. When manual
    /// emails are given, they are split into a recipient list first; a blank string sends null
    /// instead.
    /// </summary>
    private async Task SendNotificationGroupMessage(
        int scheduleId,
        string from,
        string cc,
        string subject,
        string body,
        MailPriority priority,
        bool isHtml,
        List<Attachment> attachments,
        string aipLabelId,
        string manualEmails = null)
    {
        try
        {
            var recipients = string.IsNullOrWhiteSpace(manualEmails)
                ? null
                : TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers.ReportEmailHelper.SplitRecipients(manualEmails);

            // Two text arguments are passed as empty strings.
            await _notificationGroupProcessor.Value.SendMessage(
                scheduleId,
                from,
                cc,
                string.Empty,
                subject,
                body,
                string.Empty,
                priority,
                isHtml,
                attachments.ToArray(),
                aipLabelId,
                recipients);
        }
        catch (Exception)
        {
            // Any failure becomes a warning without the exception details, so it never stops the
            // report run.
            _taskManager.WriteWarning("Error sending notification group message");
        }
    }

    /// <summary>
    /// Converts the gathered data into report strings, replacing any missing section with "0" or an
    /// empty string so the template always has values. It expects resolvedIncidents and
    /// securityRecommendations to be non-null arrays and recommendations to be non-null.
    /// </summary>
    private CustomerSnapshotReportLetter GetModel(
        IDictionary<ConnectWiseApiSlaScores, string> slaInfo,
        SmileBackReportData smileBackData,
        MicrosoftDefenderIncident[] resolvedIncidents,
        CustomerSnapshotReportScoresModel scoresInfo,
        string organizationName,
        int closedTicketsCount,
        IncidentsCountModel recommendations,
        RecommendationItem[] securityRecommendations,
        DevicesInfo devicesInfo)
    {
        var identityScore = GetIdentityScore(scoresInfo);
        // Sorts by the severity enum's underlying value, highest first, and then by newest
        // incident id. The first six of this order are listed.
        var topResolvedIncidents = resolvedIncidents
            .OrderByDescending(s => s.Severity.EnumValue)
            .ThenByDescending(s => s.IncidentId)
            .ToArray();

        // First day of the current UTC month. For example, on day 17 AddDays(-16) gives day 1.
        // DateRange is built from this as the first day of the previous month to the day before,
        // which is the previous month's last day. HeaderDate names the previous month in the "MMMM
        // yyyy" format.
        var currentDate = DateTimeOffset.UtcNow.AddDays(1 - DateTimeOffset.UtcNow.Day).Date;
        // Secure and identity scores fall back to "0" unless a score exists with MaxScore above
        // zero, which avoids dividing by zero. Interpolated N1 values and ToShortDateString use
        // the current culture, while the other numbers use InvariantCulture. ScorePoints and
        // ScoreRelation hold the same text. ComparisonRelation appears only when SecureScore
        // exists, even though it shows ComparisonScore. SmileBack fields fall back to "0" or an
        // empty string when no survey data came back.
        var model = new CustomerSnapshotReportLetter
        {
            OrganizationName = organizationName,
            DevicesInfo = devicesInfo,
            HeaderDate = DateTime.UtcNow.Date.AddMonths(-1).ToString("MMMM yyyy", CultureInfo.InvariantCulture),
            Score = scoresInfo?.SecureScore is not { MaxScore: > 0 }
                ? ZeroString
                : $"{scoresInfo.SecureScore.Score / scoresInfo.SecureScore.MaxScore * PercentMultiplier:N1}",
            ScorePoints = scoresInfo?.SecureScore != null
                ? $"{scoresInfo.SecureScore.Score} / {scoresInfo.SecureScore.MaxScore}"
                : string.Empty,
            ScoreRelation = scoresInfo?.SecureScore != null
                ? $"{scoresInfo.SecureScore.Score} / {scoresInfo.SecureScore.MaxScore}"
                : string.Empty,
            ComparisonRelation = scoresInfo?.SecureScore != null
                ? $"{scoresInfo.ComparisonScore} / {PercentMultiplierString}"
                : string.Empty,
            ComparisonScore = scoresInfo?.ComparisonScore.ToString("N1", CultureInfo.InvariantCulture) ?? ZeroString,
            IdentityScore = identityScore,
            IdentityScoreRelation = identityScore,
            IdentityComparisonScore = scoresInfo != null ? $"{scoresInfo.IdentityComparisonScore:N1}" : ZeroString,
            IdentityComparisonRelation = scoresInfo != null ? $"{scoresInfo.IdentityComparisonScore:N1}" : ZeroString,
            SecureScoreLastUpdated = scoresInfo?.SecureScore?.DateCreated != null
                ? scoresInfo.SecureScore.DateCreated.Value.ToShortDateString()
                : string.Empty,
            UnresolvedIncidents = recommendations.UnresolvedCount.ToString(CultureInfo.InvariantCulture),
            HighSeverity = recommendations.HighSeverityCount.ToString(CultureInfo.InvariantCulture),
            LowSeverity = recommendations.LowSeverityCount.ToString(CultureInfo.InvariantCulture),
            MediumSeverity = recommendations.MediumSeverityCount.ToString(CultureInfo.InvariantCulture),
            TopIncidentsCount = GetTopIncidentsCountString(topResolvedIncidents),
            TopRecommendationsCount = GetTopRecommendationsCountString(securityRecommendations),
            Incidents = GetIncidentsItems(topResolvedIncidents.Length <= MaxIncidentsCount
                ? topResolvedIncidents
                : topResolvedIncidents.Take(MaxIncidentsCount)).ToList(),
            Recommendations = (securityRecommendations.Length <= MaxRecommendationsCount
                ? securityRecommendations
                : securityRecommendations.Take(MaxRecommendationsCount)).ToList(),
            DateRange = $"{currentDate.AddMonths(-1).Date:dd MMM yyyy} - {currentDate.AddDays(-1).Date:dd MMM yyyy}",
            SmileBackResponseRate = smileBackData?.RatedPercentage.ToString("N1", CultureInfo.InvariantCulture) ?? ZeroString,
            SmileBackResponseRateDetailed = smileBackData != null ? $"{smileBackData.RatedReviewsCount} out of {smileBackData.TotalReviewsCount} seen" : string.Empty,
            SmileBackReviews = smileBackData != null ? smileBackData.RatedReviewsCount.ToString(CultureInfo.InvariantCulture) : ZeroString,
            SmileBackScore = smileBackData?.Score.ToString("N1", CultureInfo.InvariantCulture) ?? ZeroString,
            ClosedTicketsCount = closedTicketsCount.ToString(CultureInfo.InvariantCulture)
        };

        // SLA fields are filled after the initializer, so a missing or empty SLA dictionary still
        // leaves defined strings.
        PopulateSlaInfo(model, slaInfo);

        return model;
    }

    /// <summary>
    /// Builds the incident section heading, showing the smaller of the list length and
    /// MaxIncidentsCount. For example, 4 incidents give "Top 4 Resolved Incidents", and none give
    /// "No Incidents".
    /// </summary>
    private static string GetTopIncidentsCountString(MicrosoftDefenderIncident[] incidents)
    {
        if (incidents.Length == 0)
            return $"No Incidents";

        var count = incidents.Length > MaxIncidentsCount ? MaxIncidentsCount : incidents.Length;
        return $"Top {count} Resolved Incidents";
    }

    /// <summary>
    /// Builds the recommendation heading the same way, capped at MaxRecommendationsCount; an empty
    /// array gives "No Recommendations".
    /// </summary>
    private static string GetTopRecommendationsCountString(RecommendationItem[] recommendations)
    {
        if (recommendations.Length == 0)
            return $"No Recommendations";

        var count = recommendations.Length > MaxRecommendationsCount ? MaxRecommendationsCount : recommendations.Length;
        return $"Top {count} Recommendations";
    }

    /// <summary>
    /// Copies the four SLA figures as the strings supplied. A missing key or a null dictionary
    /// gives "0%" for compliance and "0" for responded, response plan and resolved.
    /// </summary>
    private static void PopulateSlaInfo(CustomerSnapshotReportLetter model, IDictionary<ConnectWiseApiSlaScores, string> slaInfo)
    {
        if (slaInfo != null && slaInfo.TryGetValue(ConnectWiseApiSlaScores.Compliance, out var complianceValue))
        {
            model.SlaCompliance = complianceValue;
        }
        else
        {
            model.SlaCompliance = "0%";
        }

        if (slaInfo != null && slaInfo.TryGetValue(ConnectWiseApiSlaScores.Responded, out var respondedValue))
        {
            model.SlaResponded = respondedValue;
        }
        else
        {
            model.SlaResponded = ZeroString;
        }

        if (slaInfo != null && slaInfo.TryGetValue(ConnectWiseApiSlaScores.RespPlan, out var respondedPlanValue))
        {
            model.SlaRespondedPlan = respondedPlanValue;
        }
        else
        {
            model.SlaRespondedPlan = ZeroString;
        }

        if (slaInfo != null && slaInfo.TryGetValue(ConnectWiseApiSlaScores.Resolved, out var resolvedValue))
        {
            model.SlaResolved = resolvedValue;
        }
        else
        {
            model.SlaResolved = ZeroString;
        }
    }

    /// <summary>
    /// Lazy iterator: nothing is mapped until GetModel's ToList runs it. Each incident becomes
    /// display strings and a colour.
    /// </summary>
    private static IEnumerable<IncidentItem> GetIncidentsItems(IEnumerable<MicrosoftDefenderIncident> highSeverityIncidents)
    {
        foreach (var item in highSeverityIncidents)
        {
            var accountName = GetIncidentImpactedAsset(item);

            yield return new IncidentItem
            {
                IncidentId = item.IncidentId.ToString(CultureInfo.InvariantCulture),
                Severity = item.Severity.Value,
                ImpactedAsset = accountName,
                IncidentColor = GetIncidentColor(item),
                IncidentName = item.IncidentName
            };
        }
    }

    /// <summary>
    /// Maps severity to a hex colour, used through the incident-colour placeholder: red for High,
    /// amber for Medium, green for Low. Any other value renders black.
    /// </summary>
    private static string GetIncidentColor(MicrosoftDefenderIncident incident)
    {
        return incident.Severity.EnumValue switch
        {
            MicrosoftDefenderIncidentSeverityEnum.High => "#de3730",
            MicrosoftDefenderIncidentSeverityEnum.Medium => "#d5a31c",
            MicrosoftDefenderIncidentSeverityEnum.Low => "#00a658",
            _ => "#000"
        };
    }

    /// <summary>
    /// Picks a display name for the affected account: the first entity across all alerts that has
    /// an account name or a user principal name. The UPN is preferred when present. When there are
    /// no alerts or no such entity, the incident's AssignedTo is used instead.
    /// </summary>
    private static string GetIncidentImpactedAsset(MicrosoftDefenderIncident incident)
    {
        if (incident.Alerts != null)
        {
            var q = incident.Alerts.SelectMany(a => a.Entities).FirstOrDefault(e => !string.IsNullOrEmpty(e.AccountName) || !string.IsNullOrEmpty(e.UserPrincipalName));
            if (q != null)
            {
                return string.IsNullOrEmpty(q.UserPrincipalName) ? q.AccountName : q.UserPrincipalName;
            }
        }

        return incident.AssignedTo;
    }

    /// <summary>
    /// Same guard and percentage formula as the secure score, applied to the identity score. It
    /// returns "0" when the score is null or its maximum is not positive.
    /// </summary>
    private static string GetIdentityScore(CustomerSnapshotReportScoresModel scoresInfo)
    {
        return scoresInfo?.IdentityScore is not { MaxScore: > 0 }
                ? TalleRex.EnterpriseServer.Code.SchedulerTasks.CustomerSnapshotReportTask.ZeroString
                : $"{scoresInfo.IdentityScore.Score / scoresInfo.IdentityScore.MaxScore * PercentMultiplier:N1}";
    }

    /// <summary>
    /// Returns the secure and identity score data, and logs it. On failure it returns null, which
    /// GetModel handles with its null-conditional fallbacks.
    /// </summary>
    private CustomerSnapshotReportScoresModel GetScoresData(int orgItemId)
    {
        try
        {
            CustomerSnapshotReportScoresModel model = _microsoftOnlineServicesController.Value.GetCustomerSnapshotReportData(orgItemId);
            _taskManager.WriteParameter("ScoresInfo", model);
            return model;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
        return null;
    }

    /// <summary>
    /// Counts tickets closed within the report window. Any exception yields 0, so the report shows
    /// zero closed tickets rather than failing.
    /// </summary>
    private async Task<int> GetClosedTickets(string companyId, DateTimeOffset startDate, DateTimeOffset endDate)
    {
        try
        {
            return await _azureIndexConnector.Value.GetClosedTicketsCountByDateRangeAsync(companyId, startDate, endDate, CancellationToken.None);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        return 0;
    }

    /// <summary>
    /// Returns SmileBack survey data for the company over the report window, or null when there is
    /// no company id or any step fails.
    /// </summary>
    private async Task<SmileBackReportData> GetSmileBackInfo(string connectWiseCompanyId, DateTimeOffset startDate, DateTimeOffset endDate)
    {
        // Without a company id the ConnectWise name lookup cannot run, so SmileBack is skipped
        // with a warning.
        if (string.IsNullOrEmpty(connectWiseCompanyId))
        {
            _taskManager.WriteWarning("ConnectWiseCompanyId is null or empty.");
            return null;
        }

        try
        {
            _taskManager.WriteParameter("ConnectWiseCompanyId", connectWiseCompanyId);

            // SmileBack is queried by the company's ConnectWise name, not its id, so the id is
            // resolved to a name first.
            string name = _connectWiseController.Value.GetConnectWiseCompanyName(connectWiseCompanyId);

            _taskManager.WriteParameter("ConnectWiseCompanyName", name);

            var smileBackData = await _smileBackController.Value.GetReportData(startDate, endDate, name);
           
            _taskManager.WriteParameter("SmileBack", smileBackData);

            return smileBackData;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        return null;
    }
}
