/*
 * For the package of the current background task, logs the owner and the number of organizations,
 * then has the IP address report logic update last-seen data for unallocated addresses, one
 * organization at a time. An exception stops the loop at the failing organization and is logged.
 * The finally block writes the end message in every case where the try began.
 */
using System;
using TalleRex.Core.Common.Extensions;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class MaintenanceIPAddressesTask : SchedulerTask
    {
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IIPAddressesReportLogic> _ipAddressesReportLogic;

        public MaintenanceIPAddressesTask(
            Lazy<ITaskManager> taskManager,
            Lazy<IPackageController> packageController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IIPAddressesReportLogic> ipAddressesReportLogic)
        {
            _taskManager = taskManager;
            _packageController = packageController;
            _organizationController = organizationController;
            _ipAddressesReportLogic = ipAddressesReportLogic;
        }

		public override void DoWork()
		{
			_taskManager.Value.Write("Start MaintenanceIPAddressesTask");

			try
			{
				BackgroundTask topTask = this._taskManager.Value.TopTask;
				// Names the task item through an extension that works with the task manager; this
				// happens before any lookup that could fail.
				topTask.ItemName.SetItemName(_taskManager);

				UserInfo owner = this._packageController.Value.GetPackageOwner(topTask.PackageId);
				_taskManager.Value.WriteParameter("user", owner.Username);

				// The package id comes from TopTask again, the same property that topTask was read
				// from.
				var organizations = _organizationController.Value.GetOrganizations(_taskManager.Value.TopTask.PackageId, true);

				_taskManager.Value.Write($"Organizations Count: {organizations.Count}.");

				// Organizations are handled in the order returned; a throw from one skips every
				// later one for this run.
				foreach (var organization in organizations)
				{
					_ipAddressesReportLogic.Value.UpdateLastSeenForUnallocatedIPAddresses(organization.Id);
				}
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex);
			}
			finally
			{
				_taskManager.Value.Write("End MaintenanceIPAddressesTask");
			}
		}
    }
}
