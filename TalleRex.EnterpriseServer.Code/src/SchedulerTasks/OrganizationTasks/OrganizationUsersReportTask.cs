/*
 * Builds a user-list report for one organization, uploads it to report blob storage and emails it
 * as an attachment to the address given in the task parameters. The controllers and the blob
 * service are held in Defer wrappers and are used through Value. Upload and email both act on the
 * same report data and belong to the owner of the task's package. The schedule is deleted
 * afterwards only when the REMOVE_SCHEDULE_AFTER_EXECUTION parameter says so, which lets the same
 * task also serve one-off runs.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks
{
    public class OrganizationUsersReportTask : SchedulerTask
    {
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IReportBlobService> _reportBlobService;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly ReportEmailHelper _reportEmailHelper;

        public OrganizationUsersReportTask(
            SecurityContext securityContext,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            ITaskManager taskManager,
            IDataProvider dataProvider,
            ReportEmailHelper reportEmailHelper,
            Defer<IReportBlobService> reportBlobService)
        {
            _securityContext = securityContext;
            _packageController = packageController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
            _reportEmailHelper = reportEmailHelper;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            var removeScheduleAfterExecution = false;
            try
            {
                _taskManager.Write("Start OrganizationUsersReportTask");

                var topTask = _taskManager.TopTask;
                var email = topTask.GetParamValue("EMAIL").ToString();
                var organizationId = topTask.GetParamValue("ORGANIZATION_ID").ToString();
                // A missing or unparsable value falls back to false, which keeps the schedule for
                // repeated runs.
                removeScheduleAfterExecution = EsCodeCommonUtils.ParseBool(topTask.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("organizationId", organizationId);
                _taskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);

                // The package owner is the user the report is stored under and sent on behalf of.
                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", user.Username);
                var taskName = topTask.ItemName;

                var organization = _organizationController.Value.GetOrganizationById(organizationId);
                // The report is fetched once and the same data is reused for both the upload and
                // the attachment.
                var reportData = await _organizationController.Value.GetUsersListFile(organization.Id);
                LogExtension.SetItemName(taskName, _taskManager);
                var organizationDisplayName = _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id);

                // The upload is awaited before the email is sent, so the mail waits for the upload
                // step to return.
                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService.Value,
                    user.UserId,
                    reportData,
                    "organization-users",
                    organization.Id,
                    organizationDisplayName,
                    "organization-users");

                await _reportEmailHelper.SendMessageWithAttachedReportAsync(
                    user,
                    email,
                    reportData,
                    organizationDisplayName,
                    "OrganizationUsersReportSummaryLetter",
                    "UsersList",
                    topTask.ScheduleId);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the finally block and the closing log line
                // still run.
                _taskManager.WriteError(ex);
            }
            finally
            {
                if (removeScheduleAfterExecution)
                {
                    _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
                }
            }

            // The closing line is outside the try, so it is skipped when cancellation is rethrown.
            _taskManager.Write("End OrganizationUsersReportTask");
        }
    }
}
