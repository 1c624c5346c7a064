/*
 * Upgrades the selected server machines on demand without changing maintenance mode. It sends the
 * start letter and selects machines from SERVER_ID. It upgrades the non-Azure machines other than
 * the scheduler machine (PrimaryServerId 0) in parallel, then upgrades the scheduler machine under
 * a newly started task, through AzureDeploy when that machine is Azure-hosted. Afterwards it
 * deletes the schedule, sends the completion letter once, guarded by IsCompleteEmailSent, and
 * flags the dashboard for refresh.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Scheduling;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Upgrade;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Controllers;
using TalleRex.EnterpriseServer.Code.Common.Encodings;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public class UpgradeServerTask : SchedulerTask
    {
        public override void DoWork()
        {
            TaskManager.Write("Start UpgradeServers");
            // This read is outside the try, so a missing SERVER_ID throws NullReferenceException
            // out of DoWork, skipping the catch, the completion steps and the end log line.
            var id = TaskManager.TopTask.GetParamValue("SERVER_ID").ToString();

            Guid taskGuid = TaskManager.Guid;
            var scheduleId = TaskManager.TopTask.ScheduleId;
            var emails = new List<string>();
            var owner = new UserInfo();
            TaskManager.Write("Machine IDs to update: " + id);
            try
            {


                // Reset so the completion letter below is sent once; the flag is set to "1" after
                // sending.
                SystemController.SetIsCompleteEmailSent("0");
                emails = UserController.GetUserSettingsBehalfOfUser(1, "UpdateDashboard")["EmailsNotification"].Split(',').ToList();
                owner = PackageController.GetPackageOwner(TaskManager.TopTask.PackageId);
                TaskManager.Write("Send notifications: System Start update");
                EmailManager.SendMessageByEmails(owner, emails, "SettingsSystemGoesIntoMaintenanceModeLetter");

                var machines = SystemController.GetServerMachines(null, true).Where(m => !m.UpdateUnavailable).ToArray();

                // SERVER_ID selects the machines: "EsTo2.0" keeps only the scheduler machine,
                // "All" keeps every upgradable machine, and anything else is read as a comma list.
                // For example, "4,9" keeps machines whose PrimaryServerId is 4 or 9. A non-numeric
                // entry throws FormatException into the outer catch.
                if (id == "EsTo2.0")
                {
                    machines = machines.Where(m => m.PrimaryServerId == 0).ToArray();
                }
                else if (id != "All")
                {
                    var servers = id.Split(',').Select(s => Convert.ToInt32(s)).ToList();
                    machines = machines.Where(m => servers.Contains(m.PrimaryServerId)).ToArray();
                }

                TaskManager.Write("Machines to update: " + string.Join(", ",
                                          machines.Select(m => m.Components.First().Name)));

                try
                {
                    List<Task> tasks = new List<Task>();

                    // Azure-hosted machines are excluded here, so an Azure machine other than the
                    // scheduler machine is not upgraded by this task.
                    foreach (var machine in machines.Where(m => m.PrimaryServerId != 0).Where(m => !m.IsAzure))
                    {
                        var server = machine.Components.First();
                        var task = new Task(() =>
                        {
                            SystemController.DoUpgrade(machine.PrimaryServerId, server.Name, taskGuid, server.Description);
                        });
                        task.Start();
                        tasks.Add(task);

                    }
                    // WaitAll throws AggregateException if any upgrade failed. The inner catch
                    // logs it, and the run still continues to schedule deletion and notification.
                    System.Threading.Tasks.Task.WaitAll(tasks.ToArray());

                    var scheduler = machines.FirstOrDefault(m => m.PrimaryServerId == 0);


                    if (scheduler != null)
                    {
                        var schedulerComponent = scheduler.Components.First().Name;

                        TaskManager.Write("Start updating " + schedulerComponent + " machine which has scheduler in new task. This task will be closed");


                        // Completing this task and starting UPDATE_SERVER_WITH_SCHEDULER with the
                        // same scheduleId moves the rest of the run, including the scheduler
                        // upgrade's log, onto a new task whose Guid replaces taskGuid.
                        TaskManager.CompleteTask();

                        TaskManager.StartTask("SYSTEM", "UPDATE_SERVER_WITH_SCHEDULER", 0, 0, scheduleId,
                                                 0, -1, new List<BackgroundTaskParameter>(), 0);

                        taskGuid = TaskManager.Guid;
                        SystemController.SetIsSchedulerUpdating("1");

                        Task scTask;

                        if (!scheduler.IsAzure)
                        {
                            scTask = new Task(() =>
                            {
                                SystemController.DoUpgrade(scheduler.PrimaryServerId, scheduler.Components.First().Name,
                                                           taskGuid);
                            });
                        }
                        else
                        {
                            scTask = new Task(() =>
                            {
                                AzureDeploy.Instance.Update(Core.ServerTypes.ServerManager);
                            });
                        }
                        scTask.Start();
                        // Wait wraps a failure in AggregateException, which the inner catch
                        // handles the same way as failures in the parallel upgrades.
                        scTask.Wait();
                    }
                }
                catch (AggregateException ex)
                {
                    TaskManager.Write("Error UpgradeServers - Error while upgrade servers or scheduler:");
                    TaskManager.WriteError(ex);

                }
                TaskManager.Write($"Deleting schedule {TaskManager.TopTask.ScheduleId}.");
                // On the normal path the schedule is deleted unconditionally; the outer catch does
                // not delete it.
                SchedulerController.DeleteSchedule(TaskManager.TopTask.ScheduleId);
                TaskManager.Write("Send notifications: System Finished update");
                if (SystemController.GetIsCompleteEmailSent() == "0")
                {
                    EmailManager.SendMessageByEmails(owner, emails, "SettingsSystemGoesOutMaintenanceModeLetter");
                    SystemController.SetIsCompleteEmailSent("1");
                }


                SystemController.SetNeedUpdateDashboard("1");
            }
            catch (Exception ex)
            {
                TaskManager.Write("Error UpgradeServers:");
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.Write("End UpgradeServers");
            }
        }
    }
}
