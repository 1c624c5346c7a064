/*
 * Reads the organization ID parameter, logs it, and passes the task's package ID and that
 * organization ID to the MFA maintenance logic, which does all the work.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class MaintenanceMFATask : SchedulerTask
    {
        readonly Defer<IMaintenanceMFATaskLogic> _maintenanceMFATaskLogic;
        readonly ITaskManager _taskManager;

        public MaintenanceMFATask(ITaskManager taskManager, Defer<IMaintenanceMFATaskLogic> maintenanceMFATaskLogic)
        {
            _taskManager = taskManager;
            _maintenanceMFATaskLogic = maintenanceMFATaskLogic;
        }

        // Task class functions
        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            _taskManager.Write("Start MaintenanceMFATask");

            try
            {
                var task = _taskManager.TopTask;

                task.ItemName.SetItemName(_taskManager);

                // A missing organization ID parameter yields 0, which is passed on unchanged; the
                // logic decides how 0 is treated.
                var organizationId = task.GetIntParameter(ScheduleTaskParamters.MaintenanceMfaTask.OrganizationId, _taskManager, 0);
                _taskManager.WriteParameter(ScheduleTaskParamters.MaintenanceMfaTask.OrganizationId, organizationId);

                _maintenanceMFATaskLogic.Value.Run(task.PackageId, organizationId);
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates to the caller, while any other error is only logged. In
                // both cases the finally writes the end line.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.Write("End MaintenanceMFATask");
            }
        }
    }
}
