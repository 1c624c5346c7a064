/*
 * Scheduled job that builds one cloud-agreement report for the top task's package. It reads a
 * notify address from the task parameters and looks up the package owner. It collects two
 * organization lists from the cloud agreement controller, those without acceptance and those
 * overdue, and passes both with the owner and address to its report sender.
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
    /// Send cloud agreements report task.
    /// </summary>
    public class SendCloudAgreementsReportTask : SchedulerTask
    {
        /// <summary>
        /// Supplies the running task through TopTask and receives every log line this job writes.
        /// </summary>
        private readonly ITaskManager _taskManager;
        private readonly Defer<IPackageController> _packageController;
        /// <summary>
        /// Read through Value at each use; one run reads it three times.
        /// </summary>
        private readonly Defer<IMicrosoftCloudAgreementController> _cloudAgreementController;

        public SendCloudAgreementsReportTask(ITaskManager taskManager, Defer<IPackageController> packageController,
            Defer<IMicrosoftCloudAgreementController> cloudAgreementController)
        {
            _taskManager = taskManager;
            _packageController = packageController;
            _cloudAgreementController = cloudAgreementController;
        }

        /// <summary>
        /// Mails the package owner's notify address a report of organizations in the package that
        /// have not accepted the cloud agreement.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            // Awaiting an already-completed task means the rest of the method runs synchronously.
            await Task.CompletedTask;
            try
            {
                _taskManager.Write("Start SendCloudAgreementsReportTask");

                // task context
                var task = _taskManager.TopTask;

                var notifyAddress = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();

                var packageOwner = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.WriteParameter("user", packageOwner.Username);

                // The report is sent even when the list is empty.
                var orgsWithoutCloudAgreementAccetpance =
                    _cloudAgreementController.Value.GetOrganizationsWithoutCloudAgreementAcceptance(task.PackageId);

                // The overdue list is fetched while the call's arguments are evaluated, so both
                // queries finish before the send starts.
                _cloudAgreementController.Value.SendMSCloudAgreementReport(packageOwner,
                    orgsWithoutCloudAgreementAccetpance,
                    _cloudAgreementController.Value.GetOrganizationsWithOverdueCloudAgreementAcceptance(task.PackageId),
                    notifyAddress);

            }
            catch (Exception ex)
            {
                // Any failure is logged rather than rethrown, so the method returns normally after
                // writing the End line.
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End SendCloudAgreementsReportTask");
        }
    }
}
