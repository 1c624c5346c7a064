/*
 * Runs as a scheduled task that reads its settings from the current top task, then loads IP
 * address report data for an organization item. Depending on two flags, it builds a spreadsheet
 * that is uploaded and mailed, syncs the same data with the IP ban service, or does both. The
 * steps run in a fixed order: check the notify address, log the settings, resolve the package
 * owner, load the data, then report, then sync. Failures are written to the task log, and start
 * and end lines bracket every run.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.IpBanApi;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class LocationsIPAddressesReportTask : SchedulerTask
    {
        /// <summary>
        /// File name given to the mailed spreadsheet attachment; the blob upload uses its own
        /// "locations-ip-addresses" names instead.
        /// </summary>
        private const string ReportName = "LocationsIPAddressesReport.xlsx";
        private readonly Defer<IIPAddressesReportLogic> _ipAddressesReportLogic;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly IIpBanService _ipBanService;
        private readonly Defer<IReportBlobService> _reportBlobService;

        /// <summary>
        /// Only stores the dependencies. The Defer-wrapped ones are reached through Value at their
        /// point of use, while the task manager and the IP ban service are called directly.
        /// </summary>
        public LocationsIPAddressesReportTask(
            ITaskManager taskManager,
            Defer<IPackageController> packageController,
            Defer<IMailHelper> mailHelper,
            Defer<IIPAddressesReportLogic> ipAddressesReportLogic,
            IIpBanService ipBanService,
            Defer<IReportBlobService> reportBlobService)
        {
            _taskManager = taskManager;
            _packageController = packageController;
            _mailHelper = mailHelper;
            _ipAddressesReportLogic = ipAddressesReportLogic;
            _ipBanService = ipBanService;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start LocationsIPAddressesReportTask");

            try
            {
                var topTask = _taskManager.TopTask;

                // Runs before any parameter is read, so it also happens on runs that stop for a
                // missing notify address.
                topTask.ItemName.SetItemName(_taskManager);

                var emailToNotify = ScheduleTaskParametersHelper.GetStringParameter(
                    topTask, "EMAIL_ADDRESS_TO_NOTIFY", _taskManager, "");

                // A missing or whitespace-only address stops the run before any data is read,
                // mailed or synced; the finally block still logs the end.
                if (string.IsNullOrWhiteSpace(emailToNotify))
                {
                    _taskManager.Write("Please make sure you setup parameter:'EMAIL_ADDRESS_TO_NOTIFY and than run task again.");
                    return;
                }

                // Falls back to 0 when the parameter is not set, and is passed unchanged to the
                // report logic.
                var organizationItemId =
                    ScheduleTaskParametersHelper.GetIntParameter(topTask,
                        "ORGANIZATION_ITEM_ID", _taskManager, 0);

                // All three flags default to false. A task with only the notify address set still
                // resolves the owner and loads the data, but it neither mails nor syncs.
                var includeAllIpAddresses =
                    ScheduleTaskParametersHelper.GetBoolParameter(topTask, "INCLUDE_ALL_IP_ADDRESSES", _taskManager, false);

                var ipBanSync =
                    ScheduleTaskParametersHelper.GetBoolParameter(topTask, "IP_BAN_SYNC", _taskManager, false);

                var sendLocationReport =
                    ScheduleTaskParametersHelper.GetBoolParameter(topTask, "SEND_LOCATION_REPORT", _taskManager, false);

                // Logged only after every parameter is read, so the task log shows the values
                // actually used, defaults included.
                _taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailToNotify);
                _taskManager.WriteParameter("INCLUDE_ALL_IP_ADDRESSES", includeAllIpAddresses);
                _taskManager.WriteParameter("ORGANIZATION_ITEM_ID", organizationItemId);
                _taskManager.WriteParameter("IP_BAN_SYNC", ipBanSync);
                _taskManager.WriteParameter("SEND_LOCATION_REPORT", sendLocationReport);

                // The owner of the top task's package supplies the UserId for the upload and is
                // the user passed to the mail helper. Its Username is read with no null check.
                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                // Loaded once, even when both flags are false, and shared by the spreadsheet and
                // the IP ban sync, so both act on the same set of addresses.
                var reportData = _ipAddressesReportLogic.Value.GetLocationsIPAddressesSchedulerTaskReportData(
                    organizationItemId, includeAllIpAddresses);

                // Send report
                if (sendLocationReport)
                {
                    _taskManager.Write("Start GenerateLocationsIPAddressesShedulerTaskReportExcel");

                    // The spreadsheet is built from the already loaded report data, so the data is
                    // not read a second time.
                    var reportBytes =
                        _ipAddressesReportLogic.Value.GenerateLocationsIPAddressesShedulerTaskReportExcel(reportData);

                    // The same bytes are uploaded and then attached to the mail, so the stored
                    // copy matches what is sent.
                    await ReportBlobUploadHelper.TryUploadAsync(
                        _reportBlobService.Value,
                        user.UserId,
                        reportBytes,
                        "locations-ip-addresses",
                        "locations-ip-addresses");

                    // A new list is built on each run, so the message carries only this run's
                    // spreadsheet, named ReportName.
                    var attachments = new List<Attachment>();
                    _mailHelper.Value.AddExcelAttachment(attachments, ReportName, reportBytes);

                    _taskManager.Write("Start SendMessageWithAttachedReport");
                    // The notify address and the schedule's notification group both receive this
                    // message.
                    await _mailHelper.Value
                        .SendMessageWithAttachedReportAndNotificationGroup(
                            topTask.ScheduleId,
                            user,
                            "LocationsIPAddressesReportLetter",
                            emailToNotify,
                            attachments);
                }

                // Ban ip addresses
                if (ipBanSync)
                {
                    // The sync runs after the mail step inside the same try. If building,
                    // uploading or sending the report throws, the catch is reached and the sync is
                    // skipped for that run.
                    _taskManager.Write("Start SyncIpAddressesWithIpBan");
                    await _ipBanService.SyncIpAddresses(reportData);
                }
            }
            catch (Exception ex)
            {
                // Every exception, including cancellation, is logged here and not rethrown, so the
                // task always finishes without faulting.
                _taskManager.WriteError(ex);
            }
            finally
            {
                // Written after an early return for a missing address and after a logged error
                // alike, so every run that starts also logs its end.
                _taskManager.Write("End LocationsIPAddressesReportTask");
            }
        }
    }
}
