/*
 * Emails a report of orphaned AD users for one organization item to a configured address.
 * DoWorkAsync reads the address and ORG_ITEM_ID from the top task, then asks the organization
 * controller for the orphaned users of that item on behalf of the package owner. It turns them
 * into an Excel report and passes both the list and the bytes to the controller's send method.
 * Cancellation is rethrown; any other error is logged and the run ends normally.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class OrphanedAdUsersReportTask : SchedulerTask
    {
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;

        public OrphanedAdUsersReportTask(Defer<IPackageController> packageController, ITaskManager taskManager, Defer<IOrganizationController> organizationController)
        {
            _organizationController = organizationController;
            _packageController = packageController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            try
            {
                _taskManager.Write("Start OrphanedAdUsersReportTask");

                var task = _taskManager.TopTask;

                var email = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();
                // Parsed with the invariant culture, so "42" gives 42 whatever the server locale.
                // Non-numeric text throws FormatException, which the general catch logs, so no
                // report is sent.
                var customerItemId = Int32.Parse(task.GetParamValue("ORG_ITEM_ID").ToString() ?? "0", CultureInfo.InvariantCulture);

                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("customerItemId", customerItemId);

                var user = _packageController.Value.GetPackageOwner(task.PackageId);
                var orgItems = _organizationController.Value.GetOrphanedAdUsers(customerItemId, user.UserId);
                var attachmentData = _organizationController.Value.GenerateOrphanedAdUsersExcelReport(orgItems);

                await _organizationController.Value.SendOrphanedUsersReport(orgItems, attachmentData, email);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End OrphanedAdUsersReportTask");
        }
    }
}
