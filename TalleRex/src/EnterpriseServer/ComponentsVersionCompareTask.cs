/*
 * Checks whether any component reports a different version and, if one does, emails the server
 * administrators. The sender, subject and body come from the running task's parameters. The
 * schedule is read before the try block so that the finally step can complete and delete a
 * one-time schedule whatever the check returned. Any exception from the check or the mail send is
 * written to the task log rather than rethrown.
 */
using System;
using System.Linq;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public class ComponentsVersionCompareTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE";
        public const string ScheduleName = "Components Version Compare";

        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;

        public ComponentsVersionCompareTask(Lazy<ISchedulerController> schedulerController, Lazy<ISystemController> systemController, Lazy<IUserController> userController,
            Lazy<ITaskManager> taskManager, Lazy<IMailHelper> mailHelper)
        {
            _schedulerController = schedulerController;
            _systemController = systemController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start ComponentsVersionCompareTask");

            // This lookup runs outside the try block, so a failure here is not handled by the
            // catch below, and the finally cleanup does not run for it.
            ScheduleInfo schedule = _schedulerController.Value.GetSchedule(_taskManager.Value.TopTask.ScheduleId);

            try
            {
                var different = _systemController.Value.AnyComponentDifferentVersion();

                if (different)
                {
                    // The recipients are user 1's email plus the emails of user 1's peers. Union
                    // drops repeated addresses, so an address listed both ways gets one copy. For
                    // example, "a@x" with peers "b@x" and "a@x" gives the recipient string
                    // "a@x,b@x".
                    var serverAdmins = new[] {_userController.Value.GetUser(1).Email}
                        .Union(_userController.Value.GetUserPeers(1).Select(o => o.Email));

                    // Sender, subject and body are taken from the top task's parameters, so each
                    // schedule sets its own mail content.
                    var from = (string)_taskManager.Value.TopTask.GetParamValue("MAIL_FROM");
                    var to = string.Join(",", serverAdmins);
                    var subject = (string)_taskManager.Value.TopTask.GetParamValue("MAIL_SUBJECT");
                    var body = (string)_taskManager.Value.TopTask.GetParamValue("MAIL_BODY");

                    _mailHelper.Value.SendMessage(from, to, subject, body, null, false);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.Write("End ComponentsVersionCompareTask");

                // A one-time schedule marks its result task complete and removes itself from the
                // scheduler. Recurring schedules are left in place for their next run.
                if (schedule.ScheduleType == ScheduleType.RunOnce)
                {
                    _taskManager.Value.CompleteResultTask();
                    _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
                }
            }
        }


    }
}
