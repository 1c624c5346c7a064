/*
 * Scheduled job that sends a cloud-agreement message to every organization in the top task's
 * package that has not accepted the agreement. It reads the web portal address from the task
 * parameters and logs it together with the package owner's username. It then asks the agreement
 * controller for the organization ids and sends one message for each id. Any exception is written
 * to the task log and swallowed, so the end marker is logged whether or not sending succeeded.
 */
using System;
using TalleRex.Providers.Common;
using Newtonsoft.Json;

using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Send cloud agreements task.
    /// </summary>
    public class SendCloudAgreementsTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Both controllers are reached through Value inside DoWorkAsync, not in the constructor.
        /// </summary>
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
                
                // task context
                var task = _taskManager.TopTask;
                
                var webPortalUrl = task.GetParamValue("WEB_PORTAL_URL").ToString();
                _taskManager.WriteParameter("webPortalUrl", webPortalUrl);

                // The owner is loaded only so its username can be logged; it does not feed the
                // sending loop.
                var packageOwner = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.WriteParameter("user", packageOwner.Username);

                var orgsWithoutCloudAgreementAccetpance =
                    _cloudAgreementController.Value.GetOrganizationsWithoutCloudAgreementAcceptance(task.PackageId);

                // An empty list sends nothing; because the catch is outside the loop, an exception
                // for one organization skips every id after it.
                foreach(var orgId in orgsWithoutCloudAgreementAccetpance)
                    _cloudAgreementController.Value.SendMSCloudAgreementMessage(orgId, webPortalUrl, null);
           }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End SendCloudAgreementsTask");
        }
    }
}
