/*
 * Scheduled check that mails a notice when SystemController reports a component with a different
 * version. The notice goes to the user with id 1 and to that user's peers, and its sender, subject
 * and body come from task parameters. Errors are only logged, and a one-time schedule is completed
 * and deleted afterwards.
 */
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
    public class ComponentsVersionCompareTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_COMPONENTS_VERSION_COMPARE";
        public const string ScheduleName = "Components Version Compare";

        public override void DoWork()
        {
            TaskManager.Write("Start ComponentsVersionCompareTask");
            // Loaded before the try block so the finally block can read the schedule type.
            var schedule = SchedulerController.GetSchedule(TaskManager.TopTask.ScheduleId);

            try
            {
                if (SystemController.AnyComponentDifferentVersion())
                {
                    var backgroundTask = TaskManager.TopTask;

                    string mailFrom = (string)backgroundTask.GetParamValue("MAIL_FROM");
                    // Union drops duplicate addresses, so an address shared by user 1 and a peer
                    // appears once in the comma-joined list.
                    string mailTo = string.Join(",", new[] { UserController.GetUser(1).Email }.
                        Union(UserController.GetUserPeers(1).Select(o => o.Email)));
                    string subject = (string)backgroundTask.GetParamValue("MAIL_SUBJECT");
                    string body = (string)backgroundTask.GetParamValue("MAIL_BODY");

                    MailHelper.SendMessage(mailFrom, mailTo, subject, body);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.Write("End ComponentsVersionCompareTask");
                // Recurring schedules are kept; only a Once schedule is completed and removed.
                if (schedule.ScheduleType == ScheduleType.Once)
                {
                    TaskManager.CompleteResultTask();
                    SchedulerController.DeleteSchedule(schedule.ScheduleId);
                }
            }
        }
    }
}
