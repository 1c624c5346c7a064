/*
 * Checks whether any component reports a different version and, if so, emails the administrator
 * and the peers of user 1. The sender, subject and body come from task parameters. The schedule is
 * fetched before the try block so that the finally block can delete a one-time schedule after the
 * check. Errors are logged and not rethrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class ComponentsVersionCompareTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE";
        public const string ScheduleName = "Components Version Compare";

        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly Defer<ISystemController> _systemController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        public ComponentsVersionCompareTask(Defer<ISchedulerController> schedulerController,
            Defer<ISystemController> systemController, Defer<IUserController> userController, ITaskManager taskManager, Defer<IMailHelper> mailHelper)
        {
            _schedulerController = schedulerController;
            _systemController = systemController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            _taskManager.Write("Start ComponentsVersionCompareTask");

            // Fetched outside the try block so that the finally block has it for deleting one-time
            // schedules.
            var schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

            try
            {
                if (_systemController.Value.AnyComponentDifferentVersion())
                {
                    var task = _taskManager.TopTask;

                    var from = (string)task.GetParamValue("MAIL_FROM");

                    // Union removes duplicate addresses, so an email shared by the administrator
                    // and a peer appears once in the comma-separated list.
                    var to = string.Join(",",
                        new[] { _userController.Value.GetUser(SecurityContext.AdminId).Email }.Union(_userController.Value
                            .GetUserPeers(1).Select(o => o.Email)));

                    var subject = (string)task.GetParamValue("MAIL_SUBJECT");

                    var body = (string)task.GetParamValue("MAIL_BODY");

                    _mailHelper.Value.SendMessage(from, to, subject, body, null, false);
                }
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception);
            }
            finally
            {
                _taskManager.Write("End ComponentsVersionCompareTask");

                // A one-time schedule is removed whether or not the check or the email failed.
                if (schedule.ScheduleType == ScheduleType.Once)
                    _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
            }
        }
    }
}
