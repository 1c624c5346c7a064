/*
 * Keeps winget application updates on a Windows workstation set up through the registry and Task
 * Scheduler. SetWingetSettings writes the blocked-app list and reboot flag under HKLM, creates or
 * updates one SYSTEM task named from the branding text, and prunes per-user tasks that share that
 * name prefix; RunWingetUpdates makes sure the SYSTEM task exists and starts it.
 * CreateUserSchedulerTask adds one user's task and rewrites the SYSTEM task's actions so the
 * SYSTEM task starts each allowed user task through schtasks. All task work runs as PowerShell
 * scripts, and SetBranding must fill the shared _taskName first. GetWingetUpdatesInfo reads the
 * JSON history file and then archives it.
 */
namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    using System;
    using Model;
    using Settings;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Common.Services;
    using System.Globalization;
    using System.Collections.Generic;
    using Branding;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System.Management;
    using System.Data.Common;
    using System.Management.Automation;
    using EnterpriseServer.Base.WindowsAgent.Base;
    using EnterpriseServer.Base.WindowsAgent.Infos;

    /// <summary>
    /// Service on the BaseTaskSchedulerService base that owns the winget scheduled tasks; an
    /// instance keeps the branded task name and description in fields between calls.
    /// </summary>
    public class ApplicationsUpdateService : BaseTaskSchedulerService<ApplicationsUpdateService>
    {
        /// <summary>
        /// Format strings that SetBranding fills with the powered-by text; GetAllWingetTasks finds
        /// the SYSTEM task and the per-user tasks by the formatted TASK_NAME used as a prefix.
        /// </summary>
        private const string TASK_NAME = "{0} Winget Updates";
        private const string TASK_DESCRIPTION = "{0} Winget Updates Task";
        /// <summary>
        /// History file that GetWingetUpdatesInfo reads from the Logs folder under the application
        /// base directory.
        /// </summary>
        private const string HISTRORY_FILE_NAME = "SyteraWingetHistory.txt";

        /// <summary>
        /// Empty until SetBranding runs; any task lookup or PowerShell script built before then
        /// would use an empty name.
        /// </summary>
        private string _taskName = string.Empty;
        private string _taskDescription = string.Empty;

        /// <summary>
        /// Fixed to false, so branding always comes from the non-Sytera provider.
        /// </summary>
        public static bool IsSytera => false;

        /// <summary>
        /// Starts an immediate update run: on non-workstation systems it returns without changing
        /// anything, otherwise it refreshes the registry values, creates the SYSTEM task when it is
        /// missing and starts it.
        /// </summary>
        public void RunWingetUpdates(WingetSettings settings)
        {
            Log.Info("Starting winget updates");

            if (!IsWingetSupportedByOS())
            {
                Log.Info("Winget is not supported by OS.");
                return;
            }

            try
            {
                // Fills _taskName before TaskExists and the Start-ScheduledTask script use it.
                SetBranding();

                if (settings != null)
                {
                    SetRegistry(settings.BlockList.ToArray(), settings.AutoRebootWithLoggedUsers);
                }
                else
                {
                    // With no settings, the block list is cleared and forced reboot is stored as
                    // True.
                    SetRegistry(new string[0], true);
                }

                Log.Info("Set system winget Scheduler.");

                if (!TaskExists(_taskName))
                {
                    // The task is created with no per-user actions; an existing task is left as it
                    // is, so its trigger and actions are not refreshed here.
                    CreateSystemSchedulerTask(settings, new ScheduledTask[0]);
                }

                Log.Info("Set system winget Scheduler - success.");
            }
            catch (Exception exc)
            {
                Log.Error(exc);
            }

            try
            {
                // Runs outside the first try, so the task is still started when the registry or
                // task setup failed; the task name is placed inside a double-quoted string in the
                // script.
                using (var powerShell = PowerShell.Create())
                {
                    powerShell.AddScript($"Start-ScheduledTask -TaskName \"{_taskName}\"");
                    powerShell.Invoke();
                }
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }
        }

        /// <summary>
        /// Name of a winget task and whether the user taken from the SID in that name is a local
        /// administrator; the flag is false for the SYSTEM task, which has no SID.
        /// </summary>
        private class ScheduledTask
        {
            internal string TaskName { get; set; }
            internal bool UserIsAdministrator { get; set; }
        }

        /// <summary>
        /// Returns the recorded update results, then copies the file to a timestamped name and
        /// deletes it, so the next call starts from a fresh file. The content may be a JSON array
        /// or a single object. A missing file gives an empty array and skips the archiving, and a
        /// read error is logged and leaves the empty array.
        /// </summary>
        public IEnumerable<DeviceInfo_AppUpdateInfo> GetWingetUpdatesInfo()
        {
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", HISTRORY_FILE_NAME);

            var infos = new DeviceInfo_AppUpdateInfo[0];
            try
            {
                if (!File.Exists(filePath))
                {
                    return infos;
                }

                using (var reader = new StreamReader(filePath))
                {
                    string content = reader.ReadToEnd();

                    try
                    {
                        infos = JsonConvert.DeserializeObject<DeviceInfo_AppUpdateInfo[]>(content);
                    }
                    catch
                    {
                        // A single object is wrapped in a one-element array; if this parse also
                        // fails, the outer catch logs the error and the empty array is returned.
                        infos = new[] { JsonConvert.DeserializeObject<DeviceInfo_AppUpdateInfo>(content) };
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }

            try
            {
                // The copy is prefixed with the local time as MMddyyyyhhmm (12-hour clock, no
                // AM/PM). File.Copy does not overwrite an existing file, so a second archive
                // within the same minute throws, is logged, and leaves the original in place.
                File.Copy(filePath, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", $"{DateTimeOffset.Now.DateTime:MMddyyyyhhmm}_{HISTRORY_FILE_NAME}"));
                File.Delete(filePath);
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }

            return infos;
        }

        /// <summary>
        /// Only WMI ProductType 1 (workstation) counts as supported; server and domain controller
        /// types, an empty result (results[0] throws) or any PowerShell error give false.
        /// </summary>
        public bool IsWingetSupportedByOS()
        {
            try
            {
                using (var powerShell = PowerShell.Create())
                {
                    powerShell.AddScript("Get-WmiObject -Class Win32_OperatingSystem | Select-Object -Property Caption, BuildNumber, ProductType");

                    var results = powerShell.Invoke();
                    if (GetValue<int>(results[0], "ProductType") != 1)
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
                return false;
            }
        }

        /// <summary>
        /// An unsupported OS or null settings removes every winget task. Otherwise the block list
        /// is refreshed from the API, and then the registry, the SYSTEM task and the per-user tasks
        /// are set in that order. Each step has its own try, so a failure is logged and the next
        /// step still runs.
        /// </summary>
        public void SetWingetSettings(WingetSettings settings)
        {
            Log.Info("SetWingetSettings...");

            if (!IsWingetSupportedByOS())
            {
                Log.Info("Winget is not supported by OS.");
                UnregisterSchedulerTasks();
                return;
            }

            if (settings == null)
            {
                Log.Info("Winget settings are not defined...");
                UnregisterSchedulerTasks();

                return;
            }

            try
            {
                SetBranding();
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }

            // User tasks are collected before the SYSTEM task is updated so its actions can
            // include a schtasks start for each one; this call is outside any try, so a PowerShell
            // failure here reaches the caller.
            var schedulerTasks = GetAllWingetTasks().Where(t => !t.TaskName.Equals(_taskName)).ToArray();

            try
            {
                var accessModel = Singleton<SystemApiService>.Inst.GetAgentAccessModel();
                if (settings != null)
                {
                    // The API result replaces BlockList on the passed settings object itself, so
                    // the caller's instance changes too.
                    settings.BlockList = Singleton<SystemApiService>.Inst.GetFromApi<string[]>(accessModel, "/api/v2/setting/GetUpdateBlockedApps", true); 
                }

                Log.Info("Settings winget Redistry.");

                // A null block list from the API falls back to empty; a failed call throws above
                // and leaves the stored values as they were.
                SetRegistry((settings != null ? settings.BlockList?.ToArray() : null) ?? new string[0], settings?.AutoRebootWithLoggedUsers ?? true);

                Log.Info("Settings winget Redistry - success.");
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }

            try
            {
                Log.Info("Set system winget Scheduler.");
                SetSystemScheduler(settings, schedulerTasks);

                Log.Info("Set system winget Scheduler - success.");
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }

            try
            {
                Log.Info("Set users winget Scheduler.");              
                SetUsersSchedulers(schedulerTasks, settings);

                Log.Info("Set users winget Scheduler - success.");
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }

            Log.Info("SetWingetSettings - success.");
        }

        /// <summary>
        /// Builds the task name and description from the branding provider's powered-by text; for
        /// example, text P gives the task name "P Winget Updates".
        /// </summary>
        private void SetBranding()
        {
            var poweredByText = GetPoweredByText();
            _taskName = string.Format(TASK_NAME, poweredByText);
            _taskDescription = string.Format(TASK_DESCRIPTION, poweredByText);
        }

        public string GetPoweredByText()
        {
            return BrandingHelper.GetBrandingProvider(IsSytera).PoweredByText;
        }

        /// <summary>
        /// Writes the block list as REG_MULTI_SZ and the reboot flag as the string "True" or
        /// "False" under HKLM\SOFTWARE\TalleRex\DeviceSettings.
        /// </summary>
        private void SetRegistry(string[] blockList, bool autoRebootWithLoggedUsers)
        {
            RegistryService.Inst.SetHklmKey("SOFTWARE\\TalleRex\\DeviceSettings", "ApplicationsWithBlockedUpdates", blockList.ToArray() ?? new string[0], true, RegistryValueKind.MultiString);
            RegistryService.Inst.SetHklmKey("SOFTWARE\\TalleRex\\DeviceSettings", "ApplicationsUpdateForceReboot", autoRebootWithLoggedUsers.ToString(), true, RegistryValueKind.String);
        }

        /// <summary>
        /// Removes the user tasks that the settings no longer allow: all of them when user context
        /// is off, and those of non-administrators when it is limited to administrators.
        /// wingetSettings must not be null; SetWingetSettings returns before this point in that
        /// case.
        /// </summary>
        private void SetUsersSchedulers(ScheduledTask[] tasks, WingetSettings wingetSettings)
        {
            foreach (var task in tasks)
            {
                if (!wingetSettings.RunUnderUserContext)
                {
                    UnregisterSchedulerTask(task.TaskName);
                }
                else
                {
                    if (wingetSettings.RunUserContextOnlyUnderAdministrator && !task.UserIsAdministrator)
                    {
                        UnregisterSchedulerTask(task.TaskName);
                    }
                }
            }

            // The SetWingetScheduler request in user scope goes out only when the list held no
            // per-user task at all; any listed task, even one just removed above, suppresses it.
            if (wingetSettings.RunUnderUserContext && tasks.Length == 0)
            {
                Singleton<SystemProcessService>.Inst.InvokeInUserScope("SetWingetScheduler", null, true);
            }
        }

        private void UnregisterSchedulerTask(string taskName)
        {
            try
            {       
                using (var powerShell = PowerShell.Create())
                { 
                    UnregisterSchedulerTask(powerShell, taskName);
                }
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }
        }

        /// <summary>
        /// Registers one user's winget task when the settings allow it, then rewrites the SYSTEM
        /// task's actions so they also start this task. Returns early when settings are missing,
        /// when user context is off, or when only administrators are allowed and the SID is not a
        /// local administrator.
        /// </summary>
        public void CreateUserSchedulerTask(string taskName, string userName, string userSid)
        {
            try
            {
                // A failure here is only logged, and _taskName keeps its earlier value.
                SetBranding();
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }

            var wingetSettings = GetWingetSettings();
            if (wingetSettings == null)
            {
                Log.Info("Winget settings were not found");
                return;
            }

            if (!wingetSettings.RunUnderUserContext)
            {
                Log.Info("Option \"Run updates under user context\" was not set.");
                return;
            }

            if (wingetSettings.RunUserContextOnlyUnderAdministrator && !Singleton<LocalUsersService>.Inst.IsUserLocalAdmin(userSid))
            {
                Log.Info($"Option \"Only when user is local Administrator\" was set and user {userName} is not a member of Administrators group");
                return;
            }

            // An existing task with this name is kept unchanged, but the SYSTEM task's actions are
            // still rewritten below.
            if (!TaskExists(taskName))
            {
                try
                {
                    using (var powerShell = PowerShell.Create())
                    {
                        powerShell.Commands.Clear();

                        Log.Info($"Creating scheduler task {taskName}...");

                        var builder = new StringBuilder();
                        builder.AppendLine(GetUserSchedulerTaskAction());
                        builder.AppendLine(GetSchedulerTaskSettings());
                        // S4U logon lets the task run as the user without a stored password, and
                        // RunLevel Highest runs it with the user's highest privileges.
                        builder.AppendLine(GetUserSchedulerTaskPrincipal(userName));
                        // The task name and user name are quoted with QuoteForPowerShell; the
                        // description goes into a double-quoted string.
                        builder.AppendLine($"Register-ScheduledTask -TaskName {QuoteForPowerShell(taskName)} -Description \"{_taskDescription}\" -Action $action -Settings $settings -Principal $principal");

                        powerShell.AddScript(builder.ToString());

                        powerShell.Invoke();

                        Log.Info($"Scheduler task {taskName} has been created successfully.");
                    }
                }
                catch (Exception exc)
                {
                    Log.Error(CultureInfo.InvariantCulture, exc);
                }
            }

            // The task list is read again after the creation above, so the new task is among the
            // actions written to the SYSTEM task.
            var schedulerTasks = GetAllWingetTasks().Where(t => !t.TaskName.Equals(_taskName)).ToArray();

            try
            {
                UpdateSystemSchedulerTaskUserActions(wingetSettings, schedulerTasks);
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }
        }

        /// <summary>
        /// Null when the organisation settings or their winget part are missing.
        /// </summary>
        private WingetSettings GetWingetSettings()
        {
            return Singleton<SystemSettingsService>.Inst.GetOrgSettings()?.WingetSettings;
        }

        /// <summary>
        /// Same command as the SYSTEM task's first action: conhost runs a headless PowerShell that
        /// starts the updater executable elevated and hidden, and waits for it to exit.
        /// </summary>
        private static string GetUserSchedulerTaskAction()
        {
            return $"$action = New-ScheduledTaskAction -WorkingDirectory \"{AppDomain.CurrentDomain.BaseDirectory}\" -Execute conhost.exe -Argument \"--headless powershell -Command Start-Process 'c:\\Program Files\\Sytera Autopilot\\TalleRex.Desktop.Agent.ApplicationsUpdater.exe' -Verb RunAs -WindowStyle Hidden -Wait\"";
        }

        private static string GetUserSchedulerTaskPrincipal(string userName)
        {
           return $"$principal = New-ScheduledTaskPrincipal -UserId {QuoteForPowerShell(userName)} -LogonType S4U -RunLevel Highest";
        }

        /// <summary>
        /// Wraps a value in single quotes for a PowerShell script and doubles each single quote,
        /// including the typographic forms that PowerShell also treats as quotes; for example, a'b
        /// becomes 'a''b', and null becomes ''.
        /// </summary>
        private static string QuoteForPowerShell(string value)
        {
            var escaped = new StringBuilder();
            foreach (var c in value ?? string.Empty)
            {
                if (c == '\'' || c == '\u2018' || c == '\u2019' || c == '\u201A' || c == '\u201B')
                {
                    escaped.Append(c);
                }

                escaped.Append(c);
            }

            return "'" + escaped + "'";
        }

        /// <summary>
        /// Updates the SYSTEM task when it exists, otherwise creates it; a failed existence check
        /// counts as missing.
        /// </summary>
        private void SetSystemScheduler(WingetSettings settings, ScheduledTask[] tasks)
        {
            if (TaskExists(_taskName))
            {
                UpdateSystemSchedulerTask(settings, tasks);
            }
            else
            {
                CreateSystemSchedulerTask(settings, tasks);
            }
        }

        /// <summary>
        /// Removes every task whose name starts with _taskName, the SYSTEM task included, using one
        /// PowerShell instance; a failure on one task is logged and the remaining tasks are still
        /// tried.
        /// </summary>
        public void UnregisterSchedulerTasks()
        {
            try
            {
                var tasks = GetAllWingetTasks();

                using (var powerShell = PowerShell.Create())
                {
                    foreach (var task in tasks)
                    {
                        try
                        {
                            // Clears the previous Unregister-ScheduledTask command so its
                            // parameters do not pile onto this one.
                            powerShell.Commands.Clear();
                            UnregisterSchedulerTask(powerShell, task.TaskName);
                        }
                        catch (Exception exc)
                        {
                            Log.Error(CultureInfo.InvariantCulture, exc);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }
        }

        /// <summary>
        /// Lists every task whose name starts with _taskName, the SYSTEM task included. Per-user
        /// tasks whose SID has no local profile are unregistered and left out of the list.
        /// Exceptions from PowerShell are not caught here and reach the caller.
        /// </summary>
        private ScheduledTask[] GetAllWingetTasks()
        {
            var tasks = new List<ScheduledTask>();

            SetBranding();

            using (var powerShell = PowerShell.Create())
            {
                powerShell.AddScript($"Get-ScheduledTask | Where taskname -like '{_taskName}*' | select TaskName");

                var powerShellObjects = powerShell.Invoke();
                if (powerShellObjects != null && powerShellObjects.Any())
                {
                    foreach (var powerShellObject in powerShellObjects)
                    {
                        var taskName = GetValue<string>(powerShellObject, "TaskName");
                        // The SID is what remains after removing the "P Winget Updates-" prefix
                        // and every "for", then trimming; for example, "P Winget Updates-for
                        // S-1-5-21-1" becomes "S-1-5-21-1", and the SYSTEM task gets an empty SID.
                        var userSid = taskName.Equals(_taskName)? string.Empty: taskName.Replace($"{_taskName}-", string.Empty).Replace("for", string.Empty).Trim();

                        if (!string.IsNullOrEmpty(userSid) && !Singleton<LocalUsersService>.Inst.ProfileExists(userSid))
                        {
                            Log.Info($"Removing orphaned per-user winget task {taskName} (SID {userSid} has no profile).");
                            UnregisterSchedulerTask(taskName);
                            continue;
                        }

                        tasks.Add(new ScheduledTask
                        {
                            TaskName = taskName,
                            UserIsAdministrator = !string.IsNullOrEmpty(userSid) && Singleton<LocalUsersService>.Inst.IsUserLocalAdmin(userSid)
                        });
                    }
                }
            }

            return tasks.ToArray();
        }

        /// <summary>
        /// Adds Unregister-ScheduledTask to the given instance's pipeline, so the caller must pass
        /// a fresh or cleared instance; Confirm set to false suppresses the confirmation prompt.
        /// </summary>
        private void UnregisterSchedulerTask(PowerShell powerShell, string taskName)
        {
            try
            {
                Log.Info($"Unregistering scheduler task {taskName}...");

                powerShell.AddCommand("Unregister-ScheduledTask");
                powerShell.AddParameter("TaskName", taskName);
                powerShell.AddParameter("Confirm", false);
                powerShell.Invoke();

                Log.Info($"{taskName} has been unregistered successfully...");
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }
        }

        /// <summary>
        /// An empty result, such as when no task has that name, gives false, and so does any
        /// exception; callers then go on to create the task.
        /// </summary>
        private bool TaskExists(string taskName)
        {
            try
            {
                using (var powerShell = PowerShell.Create())
                {
                    Log.Info($"Checking scheduler task {taskName} exists...");

                    powerShell.AddCommand("Get-ScheduledTask");
                    powerShell.AddParameter("TaskName", taskName);

                    var powerShellObjects = powerShell.Invoke();
                    if (powerShellObjects != null && powerShellObjects.Any())
                    {
                        Log.Info($"Scheduler task {taskName} exists.");
                        return true;
                    }

                    Log.Info($"Scheduler task {taskName} doesn't exist.");
                    return false;
                }
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
                return false;
            }
        }

        /// <summary>
        /// Registers the SYSTEM task to run as NT AUTHORITY\SYSTEM at the highest run level, with a
        /// trigger only when a schedule with AutoRun is set. The helper lines define $actions,
        /// $settings and $trigger, so they must come before the Register-ScheduledTask line in the
        /// same script.
        /// </summary>
        private void CreateSystemSchedulerTask(WingetSettings settings, ScheduledTask[] tasks)
        {
            try
            {
                using (var powerShell = PowerShell.Create())
                {
                    powerShell.Commands.Clear();

                    Log.Info($"Creating scheduler task {_taskName}...");

                    var builder = new StringBuilder();
                    builder.AppendLine(GetSystemSchedulerTaskActions(tasks, settings));
                    builder.AppendLine(GetSchedulerTaskSettings());
                    if (settings != null && settings.TaskSchedule != null && settings.TaskSchedule.AutoRun)
                    {                        
                        builder.AppendLine(GetSchedulerTaskTrigger(settings.TaskSchedule));
                        builder.AppendLine($"Register-ScheduledTask -User \"NT AUTHORITY\\SYSTEM\" -TaskName \"{_taskName}\" -RunLevel Highest -Description \"{_taskDescription}\" -Trigger $trigger -Action $actions -Settings $settings");
                    }
                    else
                    {
                        builder.AppendLine($"Register-ScheduledTask -User \"NT AUTHORITY\\SYSTEM\" -TaskName \"{_taskName}\" -RunLevel Highest -Description \"{_taskDescription}\" -Action $actions -Settings $settings");
                    }

                    powerShell.AddScript(builder.ToString());

                    powerShell.Invoke();

                    Log.Info($"Scheduler task {_taskName} has been created successfully.");
                }
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }
        }

        /// <summary>
        /// Rewrites only the SYSTEM task's actions and settings and leaves its triggers as they
        /// are.
        /// </summary>
        private void UpdateSystemSchedulerTaskUserActions(WingetSettings wingetSettings, ScheduledTask[] tasks)
        {
            try
            {
                using (var powerShell = PowerShell.Create())
                {
                    powerShell.Commands.Clear();

                    Log.Info($"Updating scheduler task {_taskName}...");

                    var builder = new StringBuilder();
                    builder.AppendLine(GetSystemSchedulerTaskActions(tasks, wingetSettings));
                    builder.AppendLine(GetSchedulerTaskSettings());
                    builder.AppendLine($"Set-ScheduledTask -TaskName \"{_taskName}\" -Action $actions -Settings $settings");

                    powerShell.AddScript(builder.ToString());

                    powerShell.Invoke();

                    Log.Info($"Scheduler task {_taskName} has been updated successfully.");
                }
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }
        }

        /// <summary>
        /// Rewrites the SYSTEM task's actions and settings, and also its trigger when a schedule
        /// exists; settings must not be null, because TaskSchedule is read without a check.
        /// </summary>
        private void UpdateSystemSchedulerTask(WingetSettings settings, ScheduledTask[] tasks)
        {
            try
            {
                using (var powerShell = PowerShell.Create())
                {
                    powerShell.Commands.Clear();

                    Log.Info($"Updating scheduler task {_taskName}...");

                    var builder = new StringBuilder();
                    builder.AppendLine(GetSystemSchedulerTaskActions(tasks, settings));
                    builder.AppendLine(GetSchedulerTaskSettings());
                    // Without a schedule, no trigger is applied.
                    if (settings.TaskSchedule != null)
                    {
                        builder.AppendLine(GetSchedulerTaskTrigger(settings.TaskSchedule));
                        builder.AppendLine($"Set-ScheduledTask -TaskName \"{_taskName}\" -Trigger $trigger -Action $actions -Settings $settings");
                    }
                    else
                    {
                        builder.AppendLine($"Set-ScheduledTask -TaskName \"{_taskName}\" -Action $actions -Settings $settings");
                    }

                    powerShell.AddScript(builder.ToString());

                    powerShell.Invoke();

                    Log.Info($"Scheduler task {_taskName} has been updated successfully.");

                    // Set-ScheduledTask leaves a trigger on the task (the new one, or the old one
                    // when there is no schedule), so when there is no schedule or AutoRun is off
                    // it is removed afterwards through the COM API.
                    if (settings.TaskSchedule == null || !settings.TaskSchedule.AutoRun)
                    {
                        RemoveTrigger(powerShell);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error(CultureInfo.InvariantCulture, exc);
            }
        }

        /// <summary>
        /// Clears every trigger of the SYSTEM task through the Task Scheduler COM service and saves
        /// the definition back. It reuses the caller's PowerShell instance, so earlier commands are
        /// cleared first, and its errors reach the catch in UpdateSystemSchedulerTask.
        /// </summary>
        private void RemoveTrigger(PowerShell powershell)
        {
            powershell.Commands.Clear();

            var builder = new StringBuilder();
            builder.AppendLine("$service = New-Object -ComObject Schedule.Service");
            builder.AppendLine("$service.Connect($env:COMPUTERNAME)");
            builder.AppendLine("$folder = $service.GetFolder('')");
            builder.AppendLine($"$task = $folder.GetTask(\"{_taskName}\")");
            builder.AppendLine("$definition = $task.Definition");
            builder.AppendLine("$definition.Triggers.Clear()");
            // Flag 4 is TASK_UPDATE in the Task Scheduler API, so the existing task is updated in
            // place.
            builder.AppendLine("$folder.RegisterTaskDefinition($task.Name, $definition, 4, $null, $null, $null)");

            powershell.AddScript(builder.ToString());
            powershell.Invoke();
        }

        /// <summary>
        /// Each run may last up to 24 hours, is restarted up to 3 times at 60-minute intervals
        /// after a failure, and a missed start runs as soon as it can.
        /// </summary>
        private static string GetSchedulerTaskSettings()
        {
            return "$settings = New-ScheduledTaskSettingsSet -ExecutionTimeLimit (New-TimeSpan -Hours 24) -RestartCount 3 -RestartInterval (New-TimeSpan -Minutes 60) -StartWhenAvailable -Compatibility Win8";
        }

        /// <summary>
        /// Builds the $actions array: the updater always comes first, then one schtasks /run action
        /// for each user task the settings allow. For example, in administrator-only mode with
        /// tasks A (admin) and B (not admin), the result holds the updater and a start of A. With
        /// no tasks, wingetSettings is never read, so the null settings passed by RunWingetUpdates
        /// is accepted.
        /// </summary>
        private string GetSystemSchedulerTaskActions(ScheduledTask[] tasks, WingetSettings wingetSettings)
        {
            var builder = new StringBuilder();
            builder.AppendLine("$actions = @()");
            builder.AppendLine($"$actions += New-ScheduledTaskAction -WorkingDirectory \"{AppDomain.CurrentDomain.BaseDirectory}\" -Execute conhost.exe -Argument \"--headless powershell -Command Start-Process 'c:\\Program Files\\Sytera Autopilot\\TalleRex.Desktop.Agent.ApplicationsUpdater.exe' -Verb RunAs -WindowStyle Hidden -Wait\"");
            
            foreach (var task in tasks)
            {
                if (wingetSettings.RunUnderUserContext)
                {
                    if (!wingetSettings.RunUserContextOnlyUnderAdministrator || task.UserIsAdministrator)
                    {
                        // The whole /run argument is single-quoted with QuoteForPowerShell, while
                        // the task name inside it stays double-quoted for schtasks.
                        builder.AppendLine($"$actions += New-ScheduledTaskAction -WorkingDirectory \"{AppDomain.CurrentDomain.BaseDirectory}\" -Execute schtasks -Argument {QuoteForPowerShell($"/run /TN \"{task.TaskName}\"")}");
                    }
                }
            }

            return builder.ToString();
        }
    }


}
