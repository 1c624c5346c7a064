/*
 * Upgrades selected server machines on demand, without maintenance mode or waiting for other
 * tasks. DoWork reads SERVER_ID from the top task, mails a start notice, and upgrades the selected
 * non-Azure machines with a nonzero PrimaryServerId in parallel. It then closes the current task
 * and upgrades the PrimaryServerId 0 machine under a new task, through DoUpgrade or, for an Azure
 * scheduler, through AzureDeploy. Afterwards the schedule is deleted with no flag to keep it, and
 * the finish mail is sent guarded by the complete-email flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Upgrade;
using TalleRex.EnterpriseServer.Code.Common.Managers;

namespace TalleRex.EnterpriseServer
{
    public class UpgradeServerTask : SchedulerTask
    {
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;

        public UpgradeServerTask(Lazy<ISystemController> systemController,
            Lazy<IUserController> userController,
            Lazy<IMailHelper> mailHelper,
            Lazy<ISchedulerController> schedulerController,
            Lazy<IPackageController> packageController,
            Lazy<ITaskManager> taskManager)
        {
            _mailHelper = mailHelper;
            _systemController = systemController;
            _userController = userController;
            _schedulerController = schedulerController;
            _packageController = packageController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start UpgradeServers");
            var idMachines = _taskManager.Value.TopTask.GetParamValue("SERVER_ID").ToString();
            // Captured before the scheduler step replaces the running task and its Guid.
            var taskGuid = _taskManager.Value.Guid;
            var schedId = _taskManager.Value.TopTask.ScheduleId;

            var emails = new List<string>();
            var ownerOfPackage = new UserInfo();

            _taskManager.Value.Write("Machine IDs to update: " + idMachines);
            try
            {
                // Resets the shared complete-email flag so the finish mail below is sent unless
                // the flag changes first.
                _systemController.Value.SetIsCompleteEmailSent("0");
                emails = _userController.Value.GetUserSettingsBehalfOfUser(1, "UpdateDashboard")["EmailsNotification"].Split(',').ToList();
                ownerOfPackage = _packageController.Value.GetPackageOwner(_taskManager.Value.TopTask.PackageId);

                _taskManager.Value.Write("Send notifications: System Start update");
                EmailManager.SendMessageByEmails(ownerOfPackage, emails, "SettingsSystemGoesIntoMaintenanceModeLetter", _taskManager, _userController, _mailHelper);

                var serverMachine = _systemController.Value.GetServerMachines(null, true)
                    .Where(m => !m.UpdateUnavailable).ToArray();

                // Three forms are accepted. That exact string keeps only the PrimaryServerId 0
                // machine, and "All" keeps every machine reporting an available update. Anything
                // else is a comma list of ids, e.g. "2,5" keeps machines 2 and 5, and a
                // non-numeric entry throws FormatException into the outer catch after the start
                // mail has gone out.
                if (idMachines == "EsTo2.0")
                {
                    serverMachine = serverMachine.Where(m => m.PrimaryServerId == 0).ToArray();
                }
                else if (idMachines != "All")
                {
                    var serverIds = idMachines.Split(',').Select(s => Convert.ToInt32(s)).ToList();
                    serverMachine = serverMachine.Where(m => serverIds.Contains(m.PrimaryServerId)).ToArray();
                }

                _taskManager.Value.Write("Machines to update: " + string.Join(", ", serverMachine.Select(m => m.Components.First().Name)));

                try
                {
                    var tasksUpgrade = new List<Task>();
                    // Azure machines are skipped here, and only the scheduler machine has an Azure
                    // path below, so an Azure machine with a nonzero PrimaryServerId is not
                    // upgraded by this task.
                    foreach (var machine in serverMachine.Where(m => m.PrimaryServerId != 0).Where(m => !m.IsAzure))
                    {
                        var server = machine.Components.First();
                        var task = new Task(() =>
                        {
                            // This call also passes the component's Description, unlike the
                            // scheduler upgrade below.
                            _systemController.Value.DoUpgrade(machine.PrimaryServerId, server.Name, taskGuid, server.Description);
                        });
                        task.Start();
                        tasksUpgrade.Add(task);
                    }
                    // A failed upgrade surfaces as AggregateException and skips the scheduler
                    // step; schedule deletion and the finish mail still run.
                    Task.WaitAll(tasksUpgrade.ToArray());

                    var scheduler = serverMachine.FirstOrDefault(m => m.PrimaryServerId == 0);
                    if (scheduler != null)
                    {
                        var name = scheduler.Components.First().Name;
                        _taskManager.Value.Write($"Start updating {name} machine which has scheduler in new task. This task will be closed");
                        // The current task is closed and a new one is started with the same
                        // schedule id; taskGuid is reassigned only after WaitAll, so the earlier
                        // lambdas, which capture the same variable, have already used the old
                        // value.
                        _taskManager.Value.CompleteTask();

                        _taskManager.Value.StartTask("SYSTEM", "UPDATE_SERVER_WITH_SCHEDULER", 0, 0, schedId);
                        taskGuid = _taskManager.Value.Guid;

                        _systemController.Value.SetIsSchedulerUpdating("1");

                        Task task;
                        if (!scheduler.IsAzure)
                        {
                            task = new Task(() =>
                            {
                                _systemController.Value.DoUpgrade(scheduler.PrimaryServerId, scheduler.Components.First().Name, taskGuid);
                            });
                        }
                        else
                        {
                            task = new Task(() =>
                            {
                                // For an Azure scheduler, the update goes through the AzureDeploy
                                // singleton for the EnterpriseServer type instead of DoUpgrade.
                                TalleRex.CoreEnterpriseServer.Base.System.AzureDeploy.Instance.Update(TalleRex.Core.Common.Providers.Base.OS.ServerTypes.EnterpriseServer);
                            });
                        }

                        task.Start();
                        // Wait rethrows a failure as AggregateException, which the catch below
                        // logs.
                        task.Wait();
                    }
                }
                catch (AggregateException ex)
                {
                    _taskManager.Value.Write("Error UpgradeServers - Error while upgrade servers or scheduler:");
                    _taskManager.Value.WriteError(ex);
                }
                _taskManager.Value.Write($"Deleting schedule {_taskManager.Value.TopTask.ScheduleId}.");
                // Deleted whenever the run gets here, including after a caught upgrade failure.
                _schedulerController.Value.DeleteSchedule(_taskManager.Value.TopTask.ScheduleId);

                _taskManager.Value.Write("Send notifications: System Finished update");
                // Sent only while the flag still reads "0", then set to "1", so the finish mail
                // goes out at most once per reset.
                if (_systemController.Value.GetIsCompleteEmailSent() == "0")
                {
                    EmailManager.SendMessageByEmails(ownerOfPackage, emails, "SettingsSystemGoesOutMaintenanceModeLetter", _taskManager, _userController, _mailHelper);
                    _systemController.Value.SetIsCompleteEmailSent("1");
                }

                _systemController.Value.SetNeedUpdateDashboard("1");
            }
            catch (Exception ex)
            {
                // Failures that reach here skip schedule deletion and the finish mail; this catch
                // only logs them.
                _taskManager.Value.Write("Error UpgradeServers:");
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.Write("End UpgradeServers");
            }
        }
    }
}
