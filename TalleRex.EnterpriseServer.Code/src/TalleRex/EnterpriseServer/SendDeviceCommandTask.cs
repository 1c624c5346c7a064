/*
 * Sends one Windows agent command to the devices of a package and, recursively, its child
 * packages. DoWork reads a command type name, its JSON content and an optional device limit.
 * ResolveCommandType accepts only types in InstallUpdatesCommand's assembly and namespace tree.
 * The JSON is deserialized into that type, and Send walks the package tree inside
 * SecurityContext.ExecuteBehalf(1, ...). For one-time schedules, the finally block completes the
 * task and deletes the schedule.
 */
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.WinAgent.Commands;
using Newtonsoft.Json;
using System;

namespace TalleRex.EnterpriseServer
{
    public class SendDeviceCommandTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_SEND_DEVICE_COMMAND";
        public const string ScheduleName = "Send Device Command";
        public const string COMMAND_TYPE = "COMMAND_TYPE";
        public const string SERIALIZED_CONTENT = "SERIALIZED_CONTENT";
        public const string DEVICES_COUNT = "DEVICES_COUNT";

        public override void DoWork()
        {
            TaskManager.Write("Start SendDeviceCommandTask");

            //load task info
            var schedule = SchedulerController.GetSchedule(TaskManager.TopTask.ScheduleId);
            try
            {
                var commandType = TaskManager.TopTask.GetParamValue(COMMAND_TYPE)?.ToString();
                var serializedContent = TaskManager.TopTask.GetParamValue(SERIALIZED_CONTENT)?.ToString();
                var devicesCount = TaskManager.TopTask.GetParamValue(DEVICES_COUNT)?.ToString();

                int packageId = schedule.PackageId;
                ScheduleType scheduleType = schedule.ScheduleType;

                SecurityContext.ExecuteBehalf(1, () =>
                {
                    Send(packageId, scheduleType,
                        JsonConvert.DeserializeObject(serializedContent, ResolveCommandType(commandType)),
                        !String.IsNullOrEmpty(devicesCount) ? int.Parse(devicesCount) : (int?) null);
                });
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.Write("End SendDeviceCommandTask");

                if (schedule.ScheduleType == ScheduleType.Once)
                {
                    // finish task completion
                    TaskManager.CompleteResultTask();

                    // remove schedule
                    SchedulerController.DeleteSchedule(schedule.ScheduleId);
                }
            }
        }

        /// <summary>
        /// A non-empty name is resolved with Type.GetType, so a type outside the calling assembly
        /// and core library needs an assembly-qualified name. The namespace must equal the command
        /// namespace N or start with "N.": "N.Sub" passes, while "NExtra" fails because of the
        /// required dot. Anything else throws InvalidOperationException, which DoWork logs.
        /// </summary>
        private static Type ResolveCommandType(string commandType)
        {
            var type = String.IsNullOrEmpty(commandType) ? null : Type.GetType(commandType);
            var commandsType = typeof(InstallUpdatesCommand);
            if (type == null || type.Assembly != commandsType.Assembly || type.Namespace == null
                || !(type.Namespace == commandsType.Namespace || type.Namespace.StartsWith(commandsType.Namespace + ".", StringComparison.Ordinal)))
            {
                throw new InvalidOperationException($"Unsupported command type: {commandType}");
            }

            return type;
        }

        /// <summary>
        /// top is passed by value. Each child package starts from the count left after this
        /// package's own items and earlier child packages. Reaching zero returns before any
        /// further package is visited. Returns the count left.
        /// </summary>
        private int? Send(int packageId, ScheduleType scheduleType, object command, int? top)
        {
            TaskManager.Write($"packageId: {packageId}, commandType: {command.GetType()}, scheduleType: {scheduleType}");

            var items = PackageController.GetPackageItems(packageId);

            foreach (var item in items)
            {
                // An InstallUpdatesCommand goes only to devices the data provider reports as
                // needing updates; other commands go to all of the item's devices. The remaining
                // limit is passed to the lookup in both cases.
                var deviceIds = command is InstallUpdatesCommand
                        ? Singleton<WindowsAgentDataProvider>.Inst.GetNeedInstallUpdatesDevices(item.Id, top)
                        : Singleton<WindowsAgentDataProvider>.Inst.GetDevicesByItemId(item.Id, top);

                foreach (var deviceId in deviceIds)
                {
                    TaskManager.Write($"deviceId: {deviceId}");
                    // The count is decreased before the send attempt, so a device whose command
                    // fails still uses up the limit.
                    if (top.HasValue)
                        top--;

                    try
                    {
                        WindowsAgentController.AddDeviceCommand(deviceId, command, true);
                    }
                    catch (Exception ex)
                    {
                        // A failure for one device is logged as a warning, and the loop moves on
                        // to the next device.
                        TaskManager.WriteWarning(ex.ToString());
                    }

                    // Example: with top 3 and an item that returns three devices, top reaches 0
                    // after the third, and Send returns before other items or child packages are
                    // visited.
                    if (top.HasValue && top == 0)
                        return top;
                }
            }

            var childPackages = PackageController.GetPackagePackages(packageId, false);
            foreach (var childPackage in childPackages)
            {
                // A child package that has its own schedule of this task with the same schedule
                // type is skipped, along with its subtree.
                if (SchedulerController.AnySchedule(childPackage.PackageId, TaskId, scheduleType))
                {
                    TaskManager.Write($"Schedule for package {childPackage.PackageId} already exists");
                    continue;
                }

                top = Send(childPackage.PackageId, scheduleType, command, top);
                if (top.HasValue && top == 0)
                    return top;
            }

            return top;
        }
    }
}
