/*
 * Builds Excel reports of an organization's distribution lists for a scheduled task, uploads them
 * to report blob storage and emails them to the address in the task parameters. Data flows from
 * the task parameters to the package owner and organization lookups, then to the distribution list
 * rows. Those rows are split into pages of 100, each rendered as its own workbook byte array and
 * passed to both upload and email. Any failure other than cancellation is logged and swallowed.
 * The schedule is deleted in the finally block when the package has no Exchange service or the
 * REMOVE_SCHEDULE_AFTER_EXECUTION parameter is true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class ExchangeDistributionListsReportTask : SchedulerTask
    {
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IDistributionListsExcelReportManager> _distributionListsExcelReportManager;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly ReportEmailHelper _reportEmailHelper;
        private readonly Defer<IReportBlobService> _reportBlobService;

        public ExchangeDistributionListsReportTask(
            SecurityContext securityContext,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IExchangeServerController> exchangeServerController,
            ITaskManager taskManager,
            Defer<IDistributionListsExcelReportManager> distributionListsExcelReportManager,
            IDataProvider dataProvider,
            ReportEmailHelper reportEmailHelper,
            Defer<IReportBlobService> reportBlobService)
        {
            _securityContext = securityContext;
            _packageController = packageController;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _distributionListsExcelReportManager = distributionListsExcelReportManager;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
            _reportEmailHelper = reportEmailHelper;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            // Starts false, so a failure before the parameter is read leaves the schedule in
            // place.
            bool removeScheduleAfterExecution = false;

            try
            {
                _taskManager.Write("Start ExchangeDistributionListsReportTask");
                var topTask = _taskManager.TopTask;

                // A package without an Exchange service cannot produce this report, so the
                // schedule is marked for removal.
                if (!_exchangeServerController.Value.CheckIfExchangeServiceExist(topTask.PackageId))
                {
                    _taskManager.Write($"Exchange service doesn't exist for package id:'{topTask.PackageId}'. Removing scheduler...");
                    removeScheduleAfterExecution = true;

                    // The return still runs the finally block, which deletes the schedule because
                    // the flag is now true; the End log line below is not written on this path.
                    return;
                }

                var email = topTask.GetParamValue("EMAIL").ToString();
                var organizationId = topTask.GetParamValue("ORGANIZATION_ID").ToString();
                // Read only after the email and organization parameters have been fetched, so an
                // exception in those lines keeps the schedule; false is passed as the fallback
                // value.
                removeScheduleAfterExecution =
                    EsCodeCommonUtils.ParseBool(topTask.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("organizationId", organizationId);
                _taskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);

                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                var itemName = topTask.ItemName;
                var organization = _organizationController.Value.GetOrganizationById(organizationId);
                var pageSize = 3.ToString(CultureInfo.InvariantCulture);
                var distributionLists = _exchangeServerController.Value.GetDistributionListsReportData(organization.Id, pageSize);
                var iteration = 0;
                var excelReportPageSize = 100;
                var reportsData = new List<byte[]>();

                // Each pass takes the next 100 rows and makes one workbook; for example, 250 lists
                // give passes 0, 1 and 2 taking 100, 100 and 50 rows, which makes three reports,
                // while 0 lists make none.
                while (iteration * excelReportPageSize < distributionLists.Count)
                {
                    var report = new ExcelReportGenerator(
                        _distributionListsExcelReportManager.Value.GenerateReport(distributionLists
                            .Skip(iteration * excelReportPageSize)
                            .Take(excelReportPageSize).ToList()));

                    var reportData = report.Generate().ToArray();

                    reportsData.Add(reportData);
                    iteration++;
                }

                itemName.SetItemName(_taskManager);

                // An empty organization only logs a warning; the email below is still sent, with
                // an empty report list.
                if (distributionLists.Count == 0)
                {
                    _taskManager.WriteWarning("This organization has no Distribution Lists");
                }

                // Upload is skipped when no workbook was produced.
                if (reportsData.Count > 0)
                {
                    var orgDisplayName = _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id);
                    await ReportBlobUploadHelper.TryUploadMultipleAsync(
                        _reportBlobService.Value,
                        user.UserId,
                        reportsData,
                        "exchange-distribution-lists",
                        organization.Id,
                        orgDisplayName,
                        "exchange-distribution-lists");
                }

                // Runs after the upload with the same byte arrays; the display name is fetched
                // again for the email.
                await _reportEmailHelper.SendMessageWithAttachedReportAsync(
                    user, email, reportsData, _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id), "ExchangeDistributionListsReportLetter", "DistributionList", topTask.ScheduleId);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown to the caller after the finally block runs, so the End
                // line is not written.
                throw;
            }
            catch (Exception exception)
            {
                // Other exceptions are logged without the task failing, and execution continues to
                // the End log line.
                _taskManager.WriteError(exception);
            }
            finally
            {
                if (removeScheduleAfterExecution)
                {
                    // Deletion goes through the data provider and uses the current security
                    // context user's id, not the package owner's.
                    _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
                }
            }

            _taskManager.Write("End ExchangeDistributionListsReportTask");
        }
    }
}
