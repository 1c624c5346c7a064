/*
 * Reads the deletion delay in days from the scheduled task's parameters and asks the access-items
 * controller to remove expired documentation access using that delay.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class DocumentationRemoveExpiredAccessTask : SchedulerTask
    {
        public const string DELETION_DELAY_DAYS = "DELETION_DELAY_DAYS";

        private readonly Defer<IAccessItemsController> _accessItemsController;
        private readonly ITaskManager _taskManager;

        public DocumentationRemoveExpiredAccessTask(Defer<IAccessItemsController> accessItemsController, ITaskManager taskManager)
        {
            _accessItemsController = accessItemsController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            // A value that does not parse leaves deletionDelayDays at 0, for example "abc" gives 0
            // while "7" gives 7; the parse result is ignored.
            int.TryParse(_taskManager.TopTask.GetParamValue(DELETION_DELAY_DAYS).ToString(), out int deletionDelayDays);
            _accessItemsController.Value.RemoveExpiredAccess(deletionDelayDays);
        }
    }
}
