using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Sends the cloud-agreement message to every organization of the schedule's package that has not
    /// accepted it yet, with the portal address of WEB_PORTAL_URL (SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT).
    /// </summary>
    public class SendCloudAgreementsTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMicrosoftCloudAgreementController> _cloudAgreementController;

        public SendCloudAgreementsTask(ITaskManager taskManager, Defer<IPackageController> packageController,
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
                _taskManager.Write("Start SendCloudAgreementsTask");
                var task = _taskManager.TopTask;

                var webPortalUrl = task.GetParamValue("WEB_PORTAL_URL").ToString();
                _taskManager.WriteParameter("webPortalUrl", webPortalUrl);
                _taskManager.WriteParameter("user", _packageController.Value.GetPackageOwner(task.PackageId).Username);

                // An exception for one organization ends the loop, so the organizations after it
                // are not messaged in this run.
                foreach (var orgId in _cloudAgreementController.Value.GetOrganizationsWithoutCloudAgreementAcceptance(task.PackageId))
                {
                    _cloudAgreementController.Value.SendMSCloudAgreementMessage(orgId, webPortalUrl, null);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End SendCloudAgreementsTask");
        }
    }
}
