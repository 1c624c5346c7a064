using System;
using TalleRex.Providers.Common;
using Newtonsoft.Json;

using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Send cloud agreements task.
    /// </summary>
    public class SendCloudAgreementsTask : SchedulerTask
    {
        /// <summary>
        /// Sends a cloud-agreement message to every organization in the package that has not
        /// accepted it yet, using the given portal URL.
        /// </summary>
        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start SendCloudAgreementsTask");
                
                // task context
                var task = TaskManager.TopTask;
                
                var webPortalUrl = task.GetParamValue("WEB_PORTAL_URL").ToString();
                TaskManager.WriteParameter("webPortalUrl", webPortalUrl);

                var packageOwner = PackageController.GetPackageOwner(task.PackageId);
                TaskManager.WriteParameter("user", packageOwner.Username);

                var orgsWithoutCloudAgreementAccetpance =
                    Singleton<MicrosoftCloudAgreementController>.Inst.GetOrganizationsWithoutCloudAgreementAcceptance(task.PackageId);

                // An exception for one organization ends the loop, so the organizations after it
                // are not messaged in this run.
                foreach(var orgId in orgsWithoutCloudAgreementAccetpance)
                    Singleton<MicrosoftCloudAgreementController>.Inst.SendMSCloudAgreementMessage(orgId, webPortalUrl, null);
           }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End SendCloudAgreementsTask");
        }
    }
}
