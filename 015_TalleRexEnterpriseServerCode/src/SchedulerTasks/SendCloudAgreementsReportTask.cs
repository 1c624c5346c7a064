using System;
using TalleRex.Providers.Common;
using Newtonsoft.Json;

using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Send cloud agreements report task.
    /// </summary>
    public class SendCloudAgreementsReportTask : SchedulerTask
    {
        /// <summary>
        /// Mails the package owner's notify address a report of organizations in the package that
        /// have not accepted the cloud agreement.
        /// </summary>
        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start SendCloudAgreementsReportTask");

                // task context
                var task = TaskManager.TopTask;

                var notifyAddress = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();

                var packageOwner = PackageController.GetPackageOwner(task.PackageId);
                TaskManager.WriteParameter("user", packageOwner.Username);

                // The report is sent even when the list is empty.
                var orgsWithoutCloudAgreementAccetpance =
                    Singleton<MicrosoftCloudAgreementController>.Inst.GetOrganizationsWithoutCloudAgreementAcceptance(task.PackageId);

                Singleton<MicrosoftCloudAgreementController>.Inst.SendMSCloudAgreementReport(packageOwner,
                    orgsWithoutCloudAgreementAccetpance, notifyAddress);

            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End SendCloudAgreementsReportTask");
        }
    }
}
