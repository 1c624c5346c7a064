/*
 * Produces the Exchange Online distribution list report for a scheduled task, uploads it to report
 * blob storage and emails it to the address in the task parameters. The steps are: read the
 * parameters, look up the package owner and organization, then fetch ready report data from the
 * distribution list report manager. That collection is passed unchanged to both the upload helper
 * and the email helper. Failures other than cancellation are logged and swallowed. The schedule is
 * deleted in the finally block only when REMOVE_SCHEDULE_AFTER_EXECUTION is true.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class ExchangeOnlineDistributionListsReportTask: SchedulerTask
    {
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IDistributionListsExcelReportManager> _distributionListsExcelReportManager;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly ReportEmailHelper _reportEmailHelper;
        private readonly Defer<IReportBlobService> _reportBlobService;

        public ExchangeOnlineDistributionListsReportTask(
            SecurityContext securityContext,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IDistributionListsExcelReportManager> distributionListsExcelReportManager,
            ITaskManager taskManager,
            IDataProvider dataProvider,
            ReportEmailHelper reportEmailHelper,
            Defer<IReportBlobService> reportBlobService)
        {
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _packageController = packageController;
            _organizationController = organizationController;
            _securityContext = securityContext;
            _distributionListsExcelReportManager = distributionListsExcelReportManager;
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
                _taskManager.Write("Start ExchangeOnlineDistributionListsReportTask");
                var topTask = _taskManager.TopTask;

                var email = topTask.GetParamValue("EMAIL").ToString();
                var organizationId = topTask.GetParamValue("ORGANIZATION_ID").ToString();
                // Assigned after EMAIL and ORGANIZATION_ID have been read, so an exception from
                // those lines keeps the schedule; false is passed as the fallback.
                removeScheduleAfterExecution =
                    EsCodeCommonUtils.ParseBool(topTask.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("organizationId", organizationId);
                _taskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);

                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                var itemName = topTask.ItemName;
                var organization = _organizationController.Value.GetOrganizationById(organizationId);

                // The returned collection is used directly as the report attachments, with 100
                // passed as the size argument.
                var distributionLists = _distributionListsExcelReportManager.Value.GetReportExcelData(organization.Id, 100);

                itemName.SetItemName(_taskManager);

                // An empty result only logs a warning; the email below is still sent with the
                // empty collection.
                if (distributionLists.Count == 0)
                {
                    _taskManager.WriteWarning("This organization has no Distribution Lists");
                }

                // Upload happens only when there is at least one item to store.
                if (distributionLists.Count > 0)
                {
                    var orgDisplayName = _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id);
                    await ReportBlobUploadHelper.TryUploadMultipleAsync(
                        _reportBlobService.Value,
                        user.UserId,
                        distributionLists,
                        "exchange-online-distribution-lists",
                        organization.Id,
                        orgDisplayName,
                        "exchange-online-distribution-lists");
                }

                // Sent after the upload, with the display name fetched again for the message.
                await _reportEmailHelper.SendMessageWithAttachedReportAsync(
                    user, email, distributionLists, _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id), "ExchangeOnlineDistributionListsReportLetter", "DistributionList", topTask.ScheduleId);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown to the caller after the finally block runs, so the End
                // line is skipped.
                throw;
            }
            catch (Exception exception)
            {
                // Other exceptions are logged and the method goes on to write the End line.
                _taskManager.WriteError(exception);
            }
            finally
            {
                if (removeScheduleAfterExecution)
                {
                    // The schedule is deleted using the current security context user's id, not
                    // the package owner's.
                    _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
                }
            }

            _taskManager.Write("End ExchangeOnlineDistributionListsReportTask");
        }
    }
}
