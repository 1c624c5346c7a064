/*
 * Performs a scheduled upgrade of server machines inside a maintenance window. It waits until no
 * other background task is running, sends notifications, and moves maintenance mode to Starting
 * and then On. It then upgrades the selected machines other than the scheduler machine
 * (PrimaryServerId 0) in parallel, and afterwards upgrades the scheduler machine under a newly
 * started task. It finishes by optionally deleting its schedule, sending the completion letter
 * once, switching maintenance Off and flagging the dashboard for refresh.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Scheduling;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Upgrade;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Controllers;
using TalleRex.EnterpriseServer.Code.Common.Managers;

namespace TalleRex.EnterpriseServer
{
    public class UpgradeServerByScheduledTimeTask : SchedulerTask
    {
        public override void DoWork()
        {
            // Overwritten from REMOVE_SCHEDULE_AFTER_EXECUTION before maintenance can be switched
            // on, so the error path, which checks it only when maintenanceOn is true, always sees
            // the configured value.
            bool removeScheduler = true;
            // True only between switching maintenance On and Off; the outer catch uses it to
            // decide whether maintenance must be switched back Off.
            bool maintenanceOn = false;
            var emails = new List<string>();
            var owner = new UserInfo();
            try
            {
                TaskManager.Write("Start UpgradeServerByScheduledTimeTask");


                // Reset to "0" so the completion letter further down is sent once: both the normal
                // path and the catch send it only while the flag is "0", then set it to "1".
                SystemController.SetIsCompleteEmailSent("0");
                var id = TaskManager.TopTask.GetParamValue("SERVER_MACHINES_ID").ToString();
                var disableMaintenance =
                    Convert.ToBoolean(TaskManager.TopTask.GetParamValue("AUTO_DISABLE_MAINTENANCE_MODE").ToString());

                // EmailsNotification is split on commas, so a value of "a,b" yields two
                // recipients. The settings are read for user 1.
                emails = UserController.GetUserSettingsBehalfOfUser(1, "UpdateDashboard")["EmailsNotification"].Split(',').ToList();

                removeScheduler = Convert.ToBoolean(TaskManager.TopTask.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION").ToString());

                owner = PackageController.GetPackageOwner(TaskManager.TopTask.PackageId);
                TaskManager.WriteParameter("User", owner.Username);

                // The Guid and schedule id are captured before CompleteTask and StartTask below
                // replace the current task. scheduleId is passed to the new task so that it stays
                // bound to the same schedule.
                Guid taskGuid = TaskManager.Guid;
                var scheduleId = TaskManager.TopTask.ScheduleId;
                WaitWhileAllTaskFinished();

                TaskManager.Write("Send notifications: System Goes Into Maintenance Mode");
                EmailManager.SendMessageByEmails(owner, emails, "SettingsSystemGoesIntoMaintenanceModeLetter");

                TaskManager.Write("Maintenance Mode - Starting");
                SystemController.SetMaintenanceMode(MaintenanceMode.Starting);

                // This second wait catches tasks that started between the first wait and the
                // switch to Starting, so none are running when maintenance turns On.
                WaitWhileAllTaskFinished();

                TaskManager.Write("Maintenance Mode - On");
                SystemController.SetMaintenanceMode(MaintenanceMode.On);
                maintenanceOn = true;


                SystemController.SetIsSchedulerUpdating("0");

                SystemController.SetIsMaintenanceAutoDisabled(disableMaintenance ? "1" : "0");

                TaskManager.Write("Machine IDs to update: " + id);

                var machines = SystemController.GetServerMachines(null, false).Where(m => !m.UpdateUnavailable).ToArray();

                // "-1" means every upgradable machine; otherwise a comma list such as "3,7" keeps
                // only machines whose PrimaryServerId is 3 or 7. A non-numeric entry throws
                // FormatException and skips to the outer catch, which turns maintenance off.
                if (id != "-1")
                {
                    var servers = id.Split(',').Select(s => Convert.ToInt32(s)).ToList();
                    machines = machines.Where(m => servers.Contains(m.PrimaryServerId)).ToArray();
                }


                TaskManager.Write("Machines to update: " + string.Join(", ",
                                          machines.Select(m => m.Components.First().Name)));

                TaskManager.Write("Update all servers");

                List<Task> tasks = new List<Task>();

                try
                {
                    // Each non-scheduler machine runs DoUpgrade in its own Task under the current
                    // task's Guid. WaitAll blocks until all of them finish and throws
                    // AggregateException if any failed; the inner catch logs it and the run
                    // continues.
                    foreach (var machine in machines.Where(m => m.PrimaryServerId != 0))
                    {
                        var name = machine.Components.First().Name;
                        var task = new Task(() =>
                        {
                            SystemController.DoUpgrade(machine.PrimaryServerId, name, taskGuid);
                        });
                        task.Start();
                        tasks.Add(task);
                    }
                    System.Threading.Tasks.Task.WaitAll(tasks.ToArray());

                    TaskManager.Write("Update scheduler machine");
                    var scheduler = machines.FirstOrDefault(m => m.PrimaryServerId == 0);


                    if (scheduler != null)
                    {
                        var schedulerComponent = scheduler.Components.First().Name;
                        TaskManager.Write("Start updating " + schedulerComponent + " machine which has scheduler");


                        // The current task is completed before the scheduler machine is upgraded,
                        // and a new UPDATE_SERVER_WITH_SCHEDULER task is started with the same
                        // scheduleId. Its Guid replaces taskGuid, so the scheduler upgrade is
                        // logged against the new task.
                        TaskManager.CompleteTask();

                        TaskManager.StartTask("SYSTEM", "UPDATE_SERVER_WITH_SCHEDULER", 0, 0, scheduleId,
                                                 0, -1, new List<BackgroundTaskParameter>(), 0);
                        taskGuid = TaskManager.Guid;

                        SystemController.SetIsSchedulerUpdating("1");

                        var task = new Task(() =>
                        {
                            SystemController.DoUpgrade(scheduler.PrimaryServerId, scheduler.Components.First().Name,
                                                       taskGuid);
                        });
                        task.Start();
                        System.Threading.Tasks.Task.WaitAll(task);
                    }
                }
                catch (AggregateException ex)
                {
                    TaskManager.Write("Error UpgradeServers: Error while upgrade servers.");
                    TaskManager.WriteError(ex);
                }

                if (removeScheduler)
                {
                    TaskManager.Write("Delete scheduler");
                    SchedulerController.DeleteSchedule(TaskManager.TopTask.ScheduleId);
                }

                TaskManager.Write("Send notifications: System Goes Out Maintenance Mode");
                // Skipped when the flag is already "1", so this run sends the letter at most once.
                if (SystemController.GetIsCompleteEmailSent() == "0")
                {
                    EmailManager.SendMessageByEmails(owner, emails, "SettingsSystemGoesOutMaintenanceModeLetter");
                    SystemController.SetIsCompleteEmailSent("1");
                }

                TaskManager.Write("Maintenance Mode - Off");
                SystemController.SetMaintenanceMode(MaintenanceMode.Off);
                maintenanceOn = false;

                SystemController.SetNeedUpdateDashboard("1");
            }
            catch (Exception ex)
            {
                TaskManager.Write("Error UpgradeServerByScheduledTimeTask:");
                TaskManager.WriteError(ex);

                // A failure before maintenance turned On leaves maintenanceOn false, so none of
                // this cleanup runs; after maintenance turned Off, the normal path has already
                // done these steps.
                if (maintenanceOn)
                {
                    TaskManager.Write("Maintenance Mode - Off");
                    SystemController.SetMaintenanceMode(MaintenanceMode.Off);
                    SystemController.SetNeedUpdateDashboard("1");

                    if (removeScheduler)
                    {
                        TaskManager.Write("Delete scheduler");
                        SchedulerController.DeleteSchedule(TaskManager.TopTask.ScheduleId);
                    }

                    if (SystemController.GetIsCompleteEmailSent() == "0")
                    {
                        EmailManager.SendMessageByEmails(owner, emails, "SettingsSystemGoesOutMaintenanceModeLetter");
                        SystemController.SetIsCompleteEmailSent("1");
                    }
                }
            }
            finally
            {
                TaskManager.Write("End UpgradeServerByScheduledTimeTask");
            }
        }


        /// <summary>
        /// Polls every 5 seconds for background tasks in Run status, ignoring any whose ItemName
        /// contains "UpgradeServerByScheduledTimeTask", and returns only once a poll finds none.
        /// </summary>
        public void WaitWhileAllTaskFinished()
        {
            bool needWaitAllTasks = false;
            do
            {
                var tasks = TaskController.GetProcessTasks(BackgroundTaskStatus.Run).Where(t => !t.ItemName.Contains("UpgradeServerByScheduledTimeTask")).ToList();

                if (tasks.Any())
                {
                    TaskManager.Write("Maintenance Mode Waiting finished - (" + string.Join(", ",
                                          tasks.Select(t => t.ItemName)) + ")");
                    needWaitAllTasks = true;
                    Thread.Sleep(5000);
                }
                else
                {
                    needWaitAllTasks = false;
                }

            } while (needWaitAllTasks);
        }

    }
}
