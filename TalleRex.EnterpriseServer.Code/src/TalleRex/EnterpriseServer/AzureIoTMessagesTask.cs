/*
 * Keeps Azure IoT Hub device registrations in line with the panel's device records. DoWork runs
 * two removal passes in order. The first goes through every hub connection string from the data
 * provider and removes devices that have been idle for more than 30 days and whose panel record is
 * missing or marked deleted. The second lets the provider walk its deleted devices and removes
 * each one from that device's own hub. After both passes, Intune compliance statuses are
 * refreshed. An exception that escapes any step is logged and skips the steps after it, but the
 * end message is still written.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TalleRex.Providers.ResultObjects;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Common.Exceptions;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using Ionic.Zlib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer
{
    public class AzureIoTMessagesTask : SchedulerTask
    {
        private static readonly string START_DATE = "START_DATE";

        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start AzureIoTMessagesTask");

                BackgroundTask topTask = TaskManager.TopTask;
                // The owner is looked up only so that its user name can be recorded in the task
                // log.
                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                //removing devices from Microsoft Azure IoT Hub that not exist in the panel 
                RemoveDevicesFromAzureIotThatNotExistInPanel();
                // This pass runs after the idle-device pass, and it resolves a connection string
                // per device instead of walking the full list of hubs.
                RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel();

                // Update Intune compliant statuses 
                WindowsAgentController.UpdateIntuneCompliantStatuses();

                ProcessRemoveMeMessages(topTask);

            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            TaskManager.Write("End AzureIoTMessagesTask");
        }

        private static void ProcessRemoveMeMessages(BackgroundTask topTask)
        {
        }

        /// <summary>
        /// The provider calls the lambda once for each deleted device, passing the panel ID and the
        /// hub device name. The lambda returns true when the removal finished or the device was
        /// already gone. It returns false when the removal timed out. What the provider does with
        /// that result is decided on the provider's side.
        /// </summary>
        private static void RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel()
        {
            TaskManager.Write("RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel - started...");

            WindowsAgentDataProvider.ForeachDeletedDevicesForClearIoT((deviceId, iotName) => 
            {
                try
                {
                    // The connection string is looked up for each device, so devices registered on
                    // different hubs are each removed from their own hub. The parsed IotHub part
                    // is the string handed to the registry manager.
                    var iotHubName = IoTConnectionString.Parse(Code.Common.Singleton<WindowsAgentDataProvider>.Inst.GetAzureIotConnectionString(deviceId)).IotHub;
                    using (RegistryManager registryManager = RegistryManager.CreateFromConnectionString(iotHubName))
                    {
                        TaskManager.Write($"Processing ID={deviceId}, iotName={iotName}");
                        // Wait(TimeSpan) returns false if the removal has not finished within five
                        // minutes. The removal itself is not cancelled. A removal that fails
                        // throws an AggregateException instead.
                        var res = registryManager.RemoveDeviceAsync(iotName).Wait(TimeSpan.FromMinutes(5));
                        if (!res)
                        {
                            TaskManager.Write("Device deletion timeout (iotName=" + iotName + ")");
                        }
                        // All registryManager operations are time-costly. We need to close registryManager to avoid memory lacking exception.
                        try
                        {
                            // Closing is attempted even after a timeout. A failure while closing
                            // is only logged, so it never changes the result returned to the
                            // provider.
                            registryManager.CloseAsync().Wait();
                            TaskManager.Write("CloseAsync - success..");
                        }
                        catch (Exception ex)
                        {
                            TaskManager.Write("CloseAsync - error: " + ex);
                        }
                        return res;
                    }
                }catch (AggregateException ex) when (ex.InnerException is DeviceNotFoundException)
                {
                    // no device is OK and we can delete it
                    TaskManager.Write("DeviceNotFoundException (iotName=" + iotName + ")");
                    // Because of the exception filter, only an AggregateException that wraps
                    // DeviceNotFoundException is treated as success, since the device is already
                    // absent from the hub. Any other exception leaves the lambda uncaught.
                    return true;
                }
            });

            // This success line is written once the provider returns, whatever the individual
            // removal results were.
            TaskManager.Write("RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel - success...");
        }

        /// <summary>
        /// Each hub is processed in its own try block. A failure on one hub is logged as a warning,
        /// and the loop continues with the next connection string.
        /// </summary>
        private static void RemoveDevicesFromAzureIotThatNotExistInPanel()
        {
            TaskManager.Write("RemoveDevicesFromAzureIotThatNotExistInPanel - started...");
            var connectionStrings = Code.Common.Singleton<WindowsAgentDataProvider>.Inst.GetAzureIotConnectionStrings();
            foreach (var connectionString in connectionStrings)
            {
                try
                {
                    // The using block disposes the registry manager even when a continue statement
                    // inside it jumps to the next hub.
                    using (RegistryManager registryManager = RegistryManager.CreateFromConnectionString(IoTConnectionString.Parse(connectionString).IotHub))
                    {
                        if (registryManager == null)
                        {
                            TaskManager.Write("registryManager is null");
                            continue;
                        }

                        // The cutoff is the current local time minus 30 days, formatted as a date
                        // only. A run at any time on day D therefore compares against the start of
                        // day D-30. The last argument asks for pages of up to 100 results.
                        IQuery query = registryManager.CreateQuery(string.Format("SELECT DeviceId " +
                                                                                "FROM Devices WHERE LastActivityTime < '{0:yyyy-MM-dd}'",
                                                                                DateTime.Now.AddDays(-30)),
                                                                                100);
                        if (query == null)
                        {
                            TaskManager.Write("registryManager.CreateQuery is null");
                            continue;

                        }

                        // Each pass of this loop fetches one page, so a hub with 250 idle devices
                        // takes three pages: 100, 100 and 50.
                        while (query.HasMoreResults)
                        {
                            // .Result blocks until the page arrives. The null-conditional operator
                            // turns a null task into a null page, which is logged and skipped.
                            IEnumerable<string> devicesJson = query.GetNextAsJsonAsync()?.Result;
                            if (devicesJson == null)
                            {
                                TaskManager.Write("GetNextAsJsonAsync.Result is null");
                                continue;
                            }

                            foreach (string deviceJson in devicesJson)
                            {
                                // The query selects only DeviceId, so each entry is expected to be
                                // a small JSON object carrying a deviceId field.
                                var jtoken = deviceJson == null ? null : JsonConvert.DeserializeObject<JToken>(deviceJson);

                                if (jtoken == null)
                                {
                                    TaskManager.Write("jtoken is null");
                                    continue;
                                }

                                if (jtoken["deviceId"] == null)
                                {
                                    TaskManager.Write("jtoken['deviceId'] is null");
                                    continue;
                                }

                                var jtokenDeviceId = jtoken["deviceId"].ToString();

                                TaskManager.Write("Device for delete: " + jtokenDeviceId);

                                // The hub device name is mapped back to a panel ID within this
                                // connection string. An ID of 0 means the panel has no record, so
                                // device stays null and the hub entry is removed.
                                var id = Code.Common.Singleton<WindowsAgentDataProvider>.Inst.GetDeviceIdByIoTName(connectionString, jtokenDeviceId);
                                var device = id == 0 ? null : WindowsAgentController.GetDevice(id, false);

                                // Devices that are idle but still active in the panel are left
                                // registered. Only devices with no record, or with a record marked
                                // deleted, are removed.
                                if (device == null || device.Deleted)
                                {
                                    TaskManager.Write("RemoveDeviceAsync: " + jtokenDeviceId);
                                    var res = registryManager.RemoveDeviceAsync(jtokenDeviceId).Wait(TimeSpan.FromMinutes(5));
                                    if (res)
                                    {
                                        // The stored IoT name is cleared only after a confirmed
                                        // removal, and only when a panel record exists. On a
                                        // timeout the name is kept.
                                        if (device != null)
                                        {
                                            TaskManager.Write($"SetDeviceIoTName({device.ID}), null)");
                                            WindowsAgentDataProvider.SetDeviceIoTName(device.ID, null);
                                        }
                                    }
                                    else
                                    {
                                        TaskManager.Write("Device deletion timeout (iotName=" + jtokenDeviceId + ")");
                                    }
                                }
                            }
                        }
                        // All registryManager operations are time-costly. We need to close registryManager to avoid memory lacking exception.
                        try
                        {
                            // The registry manager is closed once, after all pages for this hub
                            // have been processed.
                            registryManager.CloseAsync().Wait();
                            TaskManager.Write("CloseAsync - success..");
                        }
                        catch (Exception ex)
                        {
                            TaskManager.Write("CloseAsync - error: " + ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    TaskManager.WriteWarning($"RemoveDevicesFromAzureIotThatNotExistInPanel failed : {ex}");
                }
            }
            TaskManager.Write("RemoveDevicesFromAzureIotThatNotExistInPanel - success...");
        }

    }
}
