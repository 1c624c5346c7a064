/*
 * Updates last-seen data for unallocated IP addresses in each organization of the task's package,
 * through IPAddressesReportLogic. An exception is logged and ends the run.
 */
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Providers.HostedSolution;
using System;
using TalleRex.EnterpriseServer.Code.Servers;

namespace TalleRex.EnterpriseServer
{
    public class MaintenanceIPAddressesTask : SchedulerTask
    {
        public override void DoWork()
        {
            TaskManager.Write("Start MaintenanceIPAddressesTask");

            try
            {
                BackgroundTask topTask = TaskManager.TopTask;
                LogExtension.SetItemName(topTask.ItemName);

                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                var organizations = OrganizationController.GetOrganizations(TaskManager.TopTask.PackageId, true);
                TaskManager.Write($"Organizations Count: {organizations.Count}.");

                // An exception for one organization ends the loop, so the remaining organizations
                // are skipped until the next run.
                foreach (Organization org in organizations)
                {
                    IPAddressesReportLogic.UpdateLastSeenForUnallocatedIPAddresses(org.Id);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.Write("End MaintenanceIPAddressesTask");
            }
        }
    }
}
