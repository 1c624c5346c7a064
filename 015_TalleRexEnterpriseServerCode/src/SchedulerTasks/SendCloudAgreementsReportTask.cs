using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Mails EMAIL_ADDRESS_TO_NOTIFY (else the package owner) the report of the package's organizations
    /// that have not accepted the cloud agreement or are overdue with it (SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT_REPORT).
    /// </summary>
    public class SendCloudAgreementsReportTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMicrosoftCloudAgreementController> _cloudAgreementController;

        public SendCloudAgreementsReportTask(ITaskManager taskManager, Defer<IPackageController> packageController,
            Defer<IMicrosoftCloudAgreementController> cloudAgreementController)
        {
            _taskManager = taskManager;
            _packageController = packageController;
            _cloudAgreementController = cloudAgreementController;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            try
            {
                _taskManager.Write("Start SendCloudAgreementsReportTask");
                var task = _taskManager.TopTask;

                var notifyAddress = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();
                var packageOwner = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.WriteParameter("user", packageOwner.Username);

                // The report is sent even when both lists are empty.
                var cloudAgreements = _cloudAgreementController.Value;
                cloudAgreements.SendMSCloudAgreementReport(packageOwner,
                    cloudAgreements.GetOrganizationsWithoutCloudAgreementAcceptance(task.PackageId),
                    cloudAgreements.GetOrganizationsWithOverdueCloudAgreementAcceptance(task.PackageId),
                    notifyAddress);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End SendCloudAgreementsReportTask");
        }
    }
}
