/*
 * Picks, from the packages under the top task's package, those whose Web service IDs include the
 * SERVICE_ID task parameter, and logs how many were found. Convert.ToInt32 turns a null parameter
 * into 0, and 0 stops the task with an error before any filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class AntivirusScanTask : SchedulerTask
	{
		private readonly Defer<IPackageController> _packageController;
		private readonly ITaskManager _taskManager;

		public AntivirusScanTask(Defer<IPackageController> packageController, ITaskManager taskManager)
		{
			_packageController = packageController;
			_taskManager = taskManager;
		}

		public override async Task DoWorkAsync()
		{
			await Task.CompletedTask;
			int serviceId = Convert.ToInt32(_taskManager.TopTask.GetParamValue("SERVICE_ID"));

			var packages = _packageController.Value.GetPackagePackages(_taskManager.TopTask.PackageId, true);
			List<Base.Packages.PackageInfo> packagesForScanning = new List<Base.Packages.PackageInfo>();

			if (serviceId == 0)
			{
				_taskManager.WriteError("ServiceId parameter is null");
				return;
			}
			// Each package costs one GetPackageServiceIds call for its Web service IDs; a package
			// is kept when any returned ID equals serviceId.
			packagesForScanning.AddRange(packages.Where(x => _packageController.Value.GetPackageServiceIds(x.PackageId, "Web").Any(s => s == serviceId)));
			_taskManager.Write("Packages to scan: " + packagesForScanning.Count +", " +"ServiceId = "+serviceId);

			if ((int)DateTime.Now.DayOfWeek % 2 == 0)
			{
				packagesForScanning.Reverse();
			}
		}

	}
}
