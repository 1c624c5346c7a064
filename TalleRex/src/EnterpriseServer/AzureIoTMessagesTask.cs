/*
 * Runs a scheduled maintenance job that removes devices from Azure IoT hubs when the panel no
 * longer tracks them. The order is fixed: first devices that have been idle for 30 days and are
 * missing from the panel or marked deleted there, then devices the data provider lists as deleted,
 * then an Intune compliance status update, then ProcessRemoveMeMessages. Every hub call is made
 * synchronously by waiting on the async IoT registry API. A single exception that escapes any step
 * stops the steps after it and is logged by DoWork.
 */
using System;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Common.Exceptions;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Hub connection strings come from the WindowsAgentDataProvider singleton, and
    /// IoTConnectionString.Parse turns each one into the hub string that RegistryManager needs.
    /// </summary>
    public class AzureIoTMessagesTask : SchedulerTask
    {
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IWindowsAgentController> _windowsAgentController;
        private readonly Lazy<ITaskManager> _taskManager;

        public AzureIoTMessagesTask(Lazy<IPackageController> packageController ,Lazy<IWindowsAgentController> windowsAgentController, Lazy<ITaskManager> taskManager)
        {
            _packageController = packageController;
            _windowsAgentController = windowsAgentController;
            _taskManager = taskManager;
        }
        
        public override void DoWork()
        {
            try
            {
                _taskManager.Value.Write("Start AzureIoTMessagesTask");
                var topTask = _taskManager.Value.TopTask;

                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);
             
                // These two cleanups run before the compliance update. An exception escaping one
                // of them skips all later steps for this run.
                RemoveDevicesFromAzureIotThatNotExistInPanel();
                RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel();
                _windowsAgentController.Value.UpdateIntuneCompliantStatuses();
                ProcessRemoveMeMessages(topTask);

            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            _taskManager.Value.Write("End AzureIoTMessagesTask");
        }

        private static void ProcessRemoveMeMessages(BackgroundTask topTask)
        {
        }

        /// <summary>
        /// Removes devices through ForeachDeletedDevicesForClearIoT, which supplies each panel
        /// device id and IoT name to the callback. The callback returns true when the hub no longer
        /// holds the device, whether it was just removed or was not found, and false when removal
        /// timed out.
        /// </summary>
        private void RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel()
        {
            _taskManager.Value.Write($"RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel - started...");
            WindowsAgentDataProvider.ForeachDeletedDevicesForClearIoT(_taskManager, (deviceId, iotName) =>
            {
                try
                {            
                    // Each deleted device may belong to a different hub, so the connection string
                    // is looked up per device and a new registry manager is created for each one.
                    var s = IoTConnectionString.Parse(Singleton<WindowsAgentDataProvider>.Inst.GetAzureIotConnectionString(deviceId));
                    using (var registryManager = RegistryManager.CreateFromConnectionString(s.IotHub))
                    {
                        _taskManager.Value.Write($"Processing ID={deviceId}, iotName={iotName}");
                        // Wait with a timeout returns false after five minutes instead of
                        // throwing. A fault inside the task surfaces as an AggregateException,
                        // which the filtered catch below inspects.
                        var success = registryManager.RemoveDeviceAsync(iotName).Wait(TimeSpan.FromMinutes(5));
                        if (!success)
                        {
                            _taskManager.Value.Write($"Device deletion timeout (iotName={iotName})");
                        }
                        try
                        {
                            // Closing is wrapped separately so that a close failure is only logged
                            // and does not change the result returned for the device.
                            registryManager.CloseAsync().Wait();
                            _taskManager.Value.Write("CloseAsync - success..");
                        }
                        catch (Exception e)
                        {
                            _taskManager.Value.Write("CloseAsync - error: " + e);
                        }
                        return success;

                    }
                }
                catch (AggregateException e) when (e.InnerException is DeviceNotFoundException)
                {
                    _taskManager.Value.Write($"DeviceNotFoundException (iotName={iotName})");
                    return true;
                }
            });
            _taskManager.Value.Write($"RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel - success...");
        }

        /// <summary>
        /// For each hub, queries devices whose LastActivityTime is more than 30 days old, in pages
        /// of 100. It removes those with no panel record or with a panel record marked Deleted. An
        /// exception for one hub is logged as a warning, and the loop moves on to the next hub.
        /// </summary>
        private void RemoveDevicesFromAzureIotThatNotExistInPanel()
        {
            _taskManager.Value.Write($"RemoveDevicesFromAzureIotThatNotExistInPanel - started...");
            foreach (var connectionString in Singleton<WindowsAgentDataProvider>.Inst.GetAzureIotConnectionStrings())
            {
                try
                {
                    var s = IoTConnectionString.Parse(connectionString);
                    using (var registryManager = RegistryManager.CreateFromConnectionString(s.IotHub))
                    {
                        if (registryManager == null)
                        {
                            _taskManager.Value.Write($"registryManager is null");
                            // continue inside the using still disposes the registry manager and
                            // moves on to the next connection string.
                            continue;
                        }
                        // The cutoff is the local date 30 days back, formatted yyyy-MM-dd. A
                        // device last active 31 days ago matches, and one active 29 days ago does
                        // not.
                        var query = registryManager.CreateQuery($"SELECT DeviceId FROM Devices WHERE LastActivityTime < '{DateTime.Now.AddDays(-30):yyyy-MM-dd}'", 100);
                        if (query == null)
                        {
                            _taskManager.Value.Write($"registryManager.CreateQuery is null");
                            continue;
                        }
                        while (query.HasMoreResults)
                        {
                            var page = query.GetNextAsJsonAsync()?.Result;
                            if (page == null)
                            {
                                _taskManager.Value.Write($"GetNextAsJsonAsync.Result is null");
                                continue;
                            }
                            foreach (var twinJson in page)
                            {
                                var jtoken = twinJson == null ? null : JsonConvert.DeserializeObject<JToken>(twinJson);
                                if (jtoken == null)
                                {
                                    _taskManager.Value.Write($"jtoken is null");
                                    continue;
                                }
                                var deviceId = jtoken["deviceId"];
                                if (deviceId == null)
                                {
                                    _taskManager.Value.Write($"jtoken['deviceId'] is null");
                                    continue;
                                }
                                var iotName = deviceId.ToString();
                                _taskManager.Value.Write("Device for delete: " + iotName);
                                // A result of 0 means the hub device has no panel record, so it is
                                // removed without any panel lookup.
                                int panelId = Singleton<WindowsAgentDataProvider>.Inst.GetDeviceIdByIoTName(connectionString, iotName);
                                var device = panelId == 0 ? null : _windowsAgentController.Value.GetDevice(panelId, false);
                                // Devices that still exist in the panel and are not deleted are
                                // kept, however long they have been idle.
                                if (device != null && !device.Deleted) continue;

                                _taskManager.Value.Write("RemoveDeviceAsync: " + iotName);
                                // A faulted removal throws an AggregateException from Wait. That
                                // goes to the per-hub catch and ends the processing of the
                                // remaining devices on this hub.
                                var success = registryManager.RemoveDeviceAsync(iotName).Wait(TimeSpan.FromMinutes(5));
                                if (!success)
                                {
                                    _taskManager.Value.Write($"Device deletion timeout (iotName={iotName})");
                                    continue;
                                }

                                // Only a removed device that also has a panel record, meaning one
                                // marked Deleted, gets its stored IoT name cleared.
                                if (device == null) continue;
                                _taskManager.Value.Write($"SetDeviceIoTName({device.ID}), null)");
                                WindowsAgentDataProvider.SetDeviceIoTName(device.ID, null);
                            }
                        }
                        try
                        {
                            registryManager.CloseAsync().Wait();
                            _taskManager.Value.Write("CloseAsync - success..");
                        }
                        catch (Exception e)
                        {
                            _taskManager.Value.Write("CloseAsync - error: " + e);
                        }
                    }
                }
                catch (Exception e)
                {
                    _taskManager.Value.WriteWarning($"RemoveDevicesFromAzureIotThatNotExistInPanel failed : {e}");
                }
            }
            _taskManager.Value.Write($"RemoveDevicesFromAzureIotThatNotExistInPanel - success...");
        }

        private static readonly string START_DATE = nameof(START_DATE);
    
    }
}
