/*
 * Runs one scheduled SharePoint Online storage check for an organization item. It reads and
 * validates the task parameters, then collects the storage items once. That same list goes to the
 * ConnectWise opportunity sync, then to the ticket sync, and finally into an Excel report that is
 * uploaded and mailed. Each sync step has its own error handler, so a failing sync is logged and
 * the later steps still run. Cancellation is rethrown at every level, while any other exception
 * ends the run with a logged error instead of failing the task.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline;

/// <summary>
/// 1) Syncs ConnectWise opportunities for SharePoint Online storage against the notification percentage.
/// 2) Manages SharePoint Online storage tickets.
/// 3) Sends the SharePoint Online storage report.
/// </summary>
public class SharePointOnlineStorageMonitorTask : SchedulerTask
{
    private readonly Defer<ISharePointOnlineStorageCollector> _storageCollector;
    private readonly Defer<IConnectWiseSyncTaskLogic> _connectWiseSyncTaskLogic;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IReportBlobService> _reportBlobService;
    private readonly ITaskManager _taskManager;

    private const string ReportBlobType = "sharepoint-online-storage";
    /// <summary>
    /// Used when AUTO_CLOSE_THRESHOLD is absent or blank; GetIntParameter returns it without
    /// parsing.
    /// </summary>
    private const int DefaultAutoCloseThreshold = 90;

    public SharePointOnlineStorageMonitorTask(
        Defer<ISharePointOnlineStorageCollector> storageCollector,
        Defer<IConnectWiseSyncTaskLogic> connectWiseSyncTaskLogic,
        Defer<IPackageController> packageController,
        Defer<IMailHelper> mailHelper,
        Defer<IReportBlobService> reportBlobService,
        ITaskManager taskManager)
    {
        _storageCollector = storageCollector;
        _connectWiseSyncTaskLogic = connectWiseSyncTaskLogic;
        _packageController = packageController;
        _mailHelper = mailHelper;
        _reportBlobService = reportBlobService;
        _taskManager = taskManager;
    }

    public override async Task DoWorkAsync()
    {
        _taskManager.Write("Start SharePointOnlineStorageMonitorTask");
        try
        {
            var topTask = _taskManager.TopTask;

            // ITEM_ID and NOTIFICATION_PERCENTAGE have no default, so a missing or non-numeric
            // value throws FormatException here. The outer catch logs it, and the run stops before
            // anything is collected.
            var organizationItemId = GetIntParameter(topTask, "ITEM_ID");
            var notificationPercentage = GetIntParameter(topTask, "NOTIFICATION_PERCENTAGE");
            var email = SharePointOnlineStorageReport.NormalizeEmails(topTask.GetParamValue("EMAIL")?.ToString());
            var enableCreatingConnectwiseOpportunities =
                ScheduleTaskParametersHelper.GetBoolParameter(topTask, "ENABLE_CREATING_CONNECTWISE_OPPORTUNITIES", _taskManager);
            var enableCreatingConnectwiseTickets =
                ScheduleTaskParametersHelper.GetBoolParameter(topTask, "ENABLE_CREATING_CONNECTWISE_TICKETS", _taskManager);
            var skipAfterHours =
                ScheduleTaskParametersHelper.GetBoolParameter(topTask, "NOT_ESCALATE_AFTER_HOURS", _taskManager);
            var autoCloseThreshold = GetIntParameter(topTask, "AUTO_CLOSE_THRESHOLD", DefaultAutoCloseThreshold);

            // Every resolved value is logged before validation, so a value that is rejected below
            // still appears in the task log.
            _taskManager.WriteParameter("organizationItemId", organizationItemId);
            _taskManager.WriteParameter("notificationPercentage", notificationPercentage);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("enableCreatingConnectwiseOpportunities", enableCreatingConnectwiseOpportunities);
            _taskManager.WriteParameter("enableCreatingConnectwiseTickets", enableCreatingConnectwiseTickets);
            _taskManager.WriteParameter("skipAfterHours", skipAfterHours);
            _taskManager.WriteParameter("autoCloseThreshold", autoCloseThreshold);

            // Accepts 1 to 99 inclusive. For example, 0 or 100 throws here, and because the outer
            // catch handles it, the run ends with a logged error and no sync or report.
            if (notificationPercentage < 1 || notificationPercentage > 99)
            {
                throw new ArgumentOutOfRangeException(
                    "NOTIFICATION_PERCENTAGE",
                    notificationPercentage,
                    "Notification Percentage must be a number from 1 to 99.");
            }

            // A rejected threshold ends the run the same way as a bad percentage, before any
            // storage data is collected.
            if (!SharePointOnlineStorageTicketRules.IsAutoCloseThresholdValid(autoCloseThreshold))
            {
                throw new ArgumentOutOfRangeException(
                    "AUTO_CLOSE_THRESHOLD",
                    autoCloseThreshold,
                    "Auto-Close Threshold must be less than 100.");
            }

            // Collected once and passed to both syncs and the report, so all three steps work from
            // the same list.
            var items = _storageCollector.Value.Collect(topTask.PackageId, organizationItemId);

            // Opportunity errors are logged and swallowed so the ticket sync and the report still
            // run; cancellation is rethrown so the whole task stops.
            try
            {
                await _connectWiseSyncTaskLogic.Value.RunSyncSharePointOnlineStorageOpportunities(
                    items,
                    organizationItemId,
                    notificationPercentage,
                    enableCreatingConnectwiseOpportunities);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "Error during process SharePoint Online Storage Opportunities");
            }

            // Unlike the opportunity sync, this call also gets the package id, the auto-close
            // threshold and the after-hours flag.
            try
            {
                await _connectWiseSyncTaskLogic.Value.RunSyncSharePointOnlineStorageTickets(
                    items,
                    topTask.PackageId,
                    organizationItemId,
                    enableCreatingConnectwiseTickets,
                    autoCloseThreshold,
                    skipAfterHours);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "Error during process SharePoint Online Storage Tickets");
            }

            // Reached even when either sync failed; the report rows are derived from the same
            // items using the notification percentage.
            await SendReportAsync(topTask.PackageId,
                topTask.ScheduleId,
                email,
                SharePointOnlineStorageReport.GetReportItems(items, notificationPercentage));
        }
        catch (OperationCanceledException)
        {
            // Rethrowing lets cancellation leave the task, while every other exception is only
            // logged below.
            throw;
        }
        catch (Exception exception)
        {
            _taskManager.WriteError(exception);
        }
        finally
        {
            _taskManager.Write("End SharePointOnlineStorageMonitorTask");
        }
    }

    private async Task SendReportAsync(
        int packageId,
        int scheduleId,
        string email,
        List<SharePointOnlineStorageItem> reportItems)
    {
        // The count is only logged, not checked, so the report is built and mailed even when the
        // list is empty.
        _taskManager.Write($"Organizations in the report: {reportItems.Count}.");

        // The package owner supplies the user id for the blob upload and the user passed to the
        // mail helper.
        var user = _packageController.Value.GetPackageOwner(packageId);
        var reportData = ExcelAttachmentsHelper.GenerateExcelFileData(
            SharePointOnlineStorageReport.GetExcelColumns(reportItems),
            "SharePointOnlineStorage");
        try
        {
            await ReportBlobUploadHelper.TryUploadAsync(
                _reportBlobService.Value,
                user.UserId,
                reportData,
                ReportBlobType,
                ReportBlobType);

            var attachment = new List<Attachment>(ExcelAttachmentsHelper.PrepareExcelFileAttachments(reportData, "SharePointOnlineStorageReport.xlsx"));
            await _mailHelper.Value.SendMessageWithAttachedReportAndNotificationGroup(
                scheduleId,
                user,
                "SharePointOnlineStorageReportLetter",
                email,
                attachment);
        }
        finally
        {
            // Runs whether the upload or the mail throws; the null-conditional call guards against
            // a null report data object.
            reportData?.Dispose();
        }
    }

    /// <summary>
    /// Example: a blank value with default 90 gives 90. A value of " 85 " parses to 85, because
    /// NumberStyles.Integer allows surrounding whitespace and a sign, while "85%" or "1,000" fails.
    /// A blank value with no default reaches TryParse, fails, and throws FormatException naming the
    /// parameter.
    /// </summary>
    private static int GetIntParameter(
        BackgroundTask topTask,
        string parameterName,
        int? defaultValue = null)
    {
        var value = topTask.GetParamValue(parameterName)?.ToString();
        if (string.IsNullOrWhiteSpace(value) && defaultValue.HasValue)
        {
            return defaultValue.Value;
        }

        if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
        {
            throw new FormatException($"Task parameter '{parameterName}' is not a number: '{value}'.");
        }

        return result;
    }
}
