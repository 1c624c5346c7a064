/*
 * Runs a scheduled upgrade of server machines under maintenance mode. DoWork reads its settings
 * from the top task's parameters and waits for other started background tasks to finish. It then
 * mails a notice and moves maintenance mode through Starting to On. Next it upgrades the selected
 * machines whose PrimaryServerId is not 0 in parallel, closes the current task, and upgrades the
 * PrimaryServerId 0 machine under a newly started task. Afterwards it may delete the schedule,
 * sends the closing mail guarded by the complete-email flag, and sets maintenance mode Off, with
 * WaitWhileAllTaskFinished serving as the polling gate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Upgrade;
using TalleRex.EnterpriseServer.Code.Common.Managers;

namespace TalleRex.EnterpriseServer
{
    public class UpgradeServerByScheduledTimeTask : SchedulerTask
    {
        /// <summary>
        /// Each dependency is wrapped in Lazy, so it is resolved on the first .Value access inside
        /// DoWork rather than at construction.
        /// </summary>
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskController> _taskController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;

        public UpgradeServerByScheduledTimeTask(
            Lazy<ISystemController> systemController,
            Lazy<IUserController> userController,
            Lazy<IPackageController> packageController,
            Lazy<ISchedulerController> schedulerController,
            Lazy<ITaskController> taskController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper)
        {
            _mailHelper = mailHelper;
            _systemController = systemController;
            _userController = userController;
            _packageController = packageController;
            _schedulerController = schedulerController;
            _taskController = taskController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            var isNeedToRemoveSchedule = true;
            // Tracks whether maintenance mode may have changed, so the outer catch resets it to
            // Off only when this run got that far.
            var isMaintenanceModeSet = false;
            var emails = new List<string>();
            var ownerOfPackage = new UserInfo();
            try
            {
                _taskManager.Value.Write($"Start {nameof(UpgradeServerByScheduledTimeTask)}");

                // Resets the shared complete-email flag to "0" at the start, so the closing mail
                // near the end is sent unless the flag changes before then.
                _systemController.Value.SetIsCompleteEmailSent("0");
                var idMachines = _taskManager.Value.TopTask.GetParamValue("SERVER_MACHINES_ID").ToString();
                // Convert.ToBoolean accepts only "True" or "False" in any letter case; any other
                // text throws FormatException into the outer catch before maintenance mode is
                // touched.
                var autoDisablingMaintenanceMode = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue("AUTO_DISABLE_MAINTENANCE_MODE").ToString());
                // The setting is split on commas without trimming, so entries keep any surrounding
                // spaces.
                emails = _userController.Value.GetUserSettingsBehalfOfUser(1, "UpdateDashboard")["EmailsNotification"].Split(',').ToList();
                isNeedToRemoveSchedule = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION").ToString());
                ownerOfPackage = _packageController.Value.GetPackageOwner(_taskManager.Value.TopTask.PackageId);
                _taskManager.Value.WriteParameter("User", ownerOfPackage.Username);

                // Captured now because the scheduler step later replaces the running task and its
                // Guid.
                var taskGuid = _taskManager.Value.Guid;

                var schedId = _taskManager.Value.TopTask.ScheduleId;

                // First wait: other started tasks get to finish before the maintenance notice goes
                // out.
                WaitWhileAllTaskFinished();

                _taskManager.Value.Write("Send notifications: System Goes Into Maintenance Mode");
                EmailManager.SendMessageByEmails(ownerOfPackage, emails, "SettingsSystemGoesIntoMaintenanceModeLetter", _taskManager, _userController, _mailHelper);

                _taskManager.Value.Write("Maintenance Mode - Starting");
                // Set before the call so that, if SetMaintenanceMode itself throws, the catch
                // still switches maintenance mode Off.
                isMaintenanceModeSet = true;
                _systemController.Value.SetMaintenanceMode(MaintenanceMode.Starting);

                // Second wait covers tasks that started between the first wait and the switch to
                // Starting.
                WaitWhileAllTaskFinished();

                _taskManager.Value.Write("Maintenance Mode - On");
                _systemController.Value.SetMaintenanceMode(MaintenanceMode.On);

                _systemController.Value.SetIsSchedulerUpdating("0");
                _systemController.Value.SetIsMaintenanceAutoDisabled(autoDisablingMaintenanceMode ? "1" : "0");

                _taskManager.Value.Write("Machine IDs to update: " + idMachines);
                var serverMachine = _systemController.Value.GetServerMachines(null, false)
                    .Where(m => !m.UpdateUnavailable).ToArray();
                // A value of "-1" keeps every machine that reports an available update; any other
                // value must be a comma list of integers, and a non-numeric entry throws
                // FormatException, which the outer catch logs before setting maintenance mode Off.
                if (idMachines != "-1")
                {
                    var serverIds = idMachines.Split(',').Select(s => Convert.ToInt32(s)).ToList();
                    serverMachine = serverMachine.Where(m => serverIds.Contains(m.PrimaryServerId)).ToArray();
                }
                _taskManager.Value.Write("Machines to update: " + string.Join(", ", serverMachine.Select(m => m.Components.First().Name)));

                _taskManager.Value.Write("Update all servers");
                var tasksUpgrade = new List<Task>();
                try
                {
                    // Machines with PrimaryServerId 0 are left out here and upgraded last; the
                    // rest each get their own Task, all running in parallel and reporting under
                    // the same taskGuid.
                    foreach (var machine in serverMachine.Where(m => m.PrimaryServerId != 0))
                    {
                        var serverName = machine.Components.First().Name;
                        var task = new Task(() =>
                        {
                            _systemController.Value.DoUpgrade(machine.PrimaryServerId, serverName, taskGuid);
                        });
                        task.Start();
                        tasksUpgrade.Add(task);
                    }
                    // WaitAll rethrows any upgrade failure as an AggregateException, which skips
                    // the scheduler machine but still lets schedule deletion, the closing mail and
                    // maintenance mode Off below run.
                    Task.WaitAll(tasksUpgrade.ToArray());

                    _taskManager.Value.Write("Update scheduler machine");
                    var scheduler = serverMachine.FirstOrDefault(m => m.PrimaryServerId == 0);
                    if (scheduler != null)
                    {
                        var name = scheduler.Components.First().Name;
                        _taskManager.Value.Write($"Start updating {name} machine which has scheduler");
                        // The current task is completed and a new one is started with the same
                        // schedule id, and taskGuid is reassigned so the final DoUpgrade reports
                        // under the new task. The earlier lambdas capture the same variable, so
                        // reassigning is harmless only because WaitAll has already let them
                        // finish.
                        _taskManager.Value.CompleteTask();

                        _taskManager.Value.StartTask("SYSTEM", "UPDATE_SERVER_WITH_SCHEDULER", 0, 0, schedId);
                        taskGuid = _taskManager.Value.Guid;

                        // Marks the scheduler update in shared state; it was reset to "0" once
                        // maintenance mode turned On.
                        _systemController.Value.SetIsSchedulerUpdating("1");
                        var task = new Task(() =>
                        {
                            _systemController.Value.DoUpgrade(scheduler.PrimaryServerId, scheduler.Components.First().Name, taskGuid);
                        });
                        task.Start();
                        Task.WaitAll(task);
                    }
                }
                catch (AggregateException ex)
                {
                    _taskManager.Value.Write("Error UpgradeServers: Error while upgrade servers.");
                    _taskManager.Value.WriteError(ex);
                }

                // Driven by REMOVE_SCHEDULE_AFTER_EXECUTION; when that is False, the schedule
                // stays in place for later runs.
                if (isNeedToRemoveSchedule)
                {
                    _taskManager.Value.Write("Delete scheduler");
                    _schedulerController.Value.DeleteSchedule(_taskManager.Value.TopTask.ScheduleId);
                }

                _taskManager.Value.Write("Send notifications: System Goes Out Maintenance Mode");
                // Sent only while the flag still reads "0", then set to "1", so the closing mail
                // goes out at most once per reset.
                if (_systemController.Value.GetIsCompleteEmailSent() == "0")
                {
                    EmailManager.SendMessageByEmails(ownerOfPackage, emails, "SettingsSystemGoesOutMaintenanceModeLetter", _taskManager, _userController, _mailHelper);
                    _systemController.Value.SetIsCompleteEmailSent("1");
                }

                _taskManager.Value.Write("Maintenance Mode - Off");
                _systemController.Value.SetMaintenanceMode(MaintenanceMode.Off);

                _systemController.Value.SetNeedUpdateDashboard("1");
            }
            catch (Exception ex)
            {
                _taskManager.Value.Write("Error UpgradeServerByScheduledTimeTask:");
                _taskManager.Value.WriteError(ex);
                // Maintenance mode is switched Off only if the run reached the Starting step;
                // earlier failures leave it as it was. No closing mail is sent on this path.
                if (isMaintenanceModeSet)
                {
                    _taskManager.Value.Write("Maintenance Mode - Off");
                    _systemController.Value.SetMaintenanceMode(MaintenanceMode.Off);
                }
            }
            finally
            {
                _taskManager.Value.Write($"End {nameof(UpgradeServerByScheduledTimeTask)}");
            }
        }

        /// <summary>
        /// Polls started background tasks every five seconds, ignoring any whose ItemName contains
        /// this class name so the running upgrade does not wait on itself. It has no timeout and
        /// returns only when no other started task is left, logging the names of those still
        /// running on each pass.
        /// </summary>
        public void WaitWhileAllTaskFinished()
        {
            bool isSleeping;
            do
            {
                var tasks = _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Started)
                    .Where(t => !t.ItemName.Contains(nameof(UpgradeServerByScheduledTimeTask))).ToList();

                if (tasks.Any())
                {
                    _taskManager.Value.Write("Maintenance Mode Waiting finished - (" + string.Join(", ", tasks.Select(t => t.ItemName)) + ")");
                    isSleeping = true;
                    Thread.Sleep(5000);
                }
                else
                {
                    isSleeping = false;
                }
            } while (isSleeping);
        }
    }
}
