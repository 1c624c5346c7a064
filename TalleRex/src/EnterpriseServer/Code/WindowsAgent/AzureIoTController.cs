/*
 * Connects Windows agent devices to an Azure IoT hub: it reads and updates device twins, invokes
 * the direct methods Unmap and Remap, sends device commands and provisions a hub identity for a
 * device. Most operations first resolve the device's stored IoT name through GetIoTDeviceName,
 * which also runs an access check on the device's item. They then pick a hub client by the
 * connection string stored for that device. Provisioning finds or creates a hub device named from
 * the organization id and the device name, queues a ProvisioningIoTCommand carrying the device
 * connection string, and saves the hub id as the device's IoT name. Failures are written to the
 * task manager and rethrown.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.Providers.Base.WinAgent.Notifications;
using LogExt = TalleRex.EnterpriseServer.Extensions.LogExtension;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using CErr = TalleRex.CoreEnterpriseServer.BusinessErrorCodes;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.AzureIoT;
using Ltools = Utils;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Shared;
using Newtonsoft.Json;
using TalleRex.CoreEsToServerProxy.Proxy;
using ProvisioningIoTCommand = TalleRex.Core.Common.Providers.Base.WinAgent.Commands.ProvisioningIoTCommand;
using TalleRex.Core.Common.Providers.Base.WinAgent.Commands;
using static TalleRex.EnterpriseServer.Code.Common.Singleton<TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers.AzureIoTHub>;
using TwinProperty = TalleRex.CoreEnterpriseServer.Base.WindowsAgent.AzureIoT.TwinProperty;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public class AzureIoTController : IAzureIoTController, IController
    {
        /// <summary>
        /// Each dependency is wrapped in Lazy, so it is resolved only on the first use of .Value.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IWindowsAgentController> _windowsAgentController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IOrganizationController> _organizationController;

        public AzureIoTController(
            Lazy<SecurityContext> securityContext, Lazy<IWindowsAgentController> windowsAgentController, Lazy<ITaskManager> taskManager, Lazy<IOrganizationController> organizationController)
        {
            _securityContext = securityContext;
            _windowsAgentController = windowsAgentController;
            _taskManager = taskManager;
            _organizationController = organizationController;
        }

        public DeviceTwin GetTwin(int deviceId)
        {
            // Collects a trace with <br> separators, which is written out only if the call throws.
            var logInfo = "Start:<br>";
            try
            {
                logInfo += $"DeviceId {deviceId}<br>";

                var iotDeviceName = GetIoTDeviceName(deviceId);

                logInfo += ("DeviceId " + iotDeviceName) + "<br>";
                // A device without a stored IoT name has no twin, so the method returns null
                // instead of failing.
                if (iotDeviceName == null)
                    return null;
                // .Result blocks on the async twin fetch. If the hub lookup gives null, ?. makes
                // twin null, and CreateDeviceTwin then returns an empty DeviceTwin.
                var twin = Inst[WindowsAgentDataProvider.Inst.GetAzureIotConnectionString(deviceId)]?.GetTwin(iotDeviceName, _taskManager).Result;
                logInfo += $"twin {twin}<br>";
                return CreateDeviceTwin(twin, ref logInfo);
            }
            catch (Exception ex)
            {
                // The task is opened only on failure, so a successful read leaves no task log.
                _taskManager.Value.StartTask("WINDOWS_AGENT", "GetTwin", deviceId);
                LogExt.WriteVariables(new { deviceId }, _taskManager, "");
                _taskManager.Value.Write(logInfo);
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        public void UpdateDesiredProperies(int deviceId, List<TwinProperty> desiredProperties)
        {
            try
            {
                var iotDeviceName = GetIoTDeviceName(deviceId);
                // As in GetTwin, a device without an IoT name is a silent no-op.
                if (iotDeviceName == null)
                    return;

                Inst[WindowsAgentDataProvider.Inst.GetAzureIotConnectionString(deviceId)].UpdateDesiredProperies(iotDeviceName, desiredProperties, _taskManager);
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("WINDOWS_AGENT", nameof(UpdateDesiredProperies), deviceId);
                LogExt.WriteVariables(new { deviceId }, _taskManager, "");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        public void Unmap(int deviceId)
        {
            // The task starts before the try block, so the finally block completes it on every
            // path.
            _taskManager.Value.StartTask("WINDOWS_AGENT", "UNMAP", deviceId);
            try
            {
                var result = InvokeMethod(deviceId, "Unmap");
                // A null result means the device has no IoT name, which is raised as business
                // error -3701.
                if (result == null)
                    throw CErr.Throw(-3701);

                // Logs the status and the JSON payload that the device returned for the method.
                LogExt.WriteVariables(new { result.Status, Payload = result.GetPayloadAsJson() }, _taskManager, "");
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }

        }

        public void Remap(int deviceId)
        {
            _taskManager.Value.StartTask("WINDOWS_AGENT", "REMAP", deviceId);
            try
            {
                var result = InvokeMethod(deviceId, "Remap");
                if (result == null)
                    throw CErr.Throw(-3701);

                LogExt.WriteVariables(new { result.Status, Payload = result.GetPayloadAsJson() }, _taskManager, "");
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }

        }

        public bool SendDeviceCommand(int deviceId, object command)
        {
            _taskManager.Value.StartTask("WINDOWS_AGENT", "SEND_DEVICE_COMMAND", deviceId);
            try
            {
                // Provisioning and userless-registered commands are never sent through the hub;
                // the method returns false for them.
                if(command is ProvisioningIoTCommand || command is UserlessRegistredCommand)
                    return false;

                var iotDeviceName = GetIoTDeviceName(deviceId);
                // It also returns false when the device has no IoT name. True means the command
                // was handed to the hub client.
                if (iotDeviceName == null)
                    return false;

                Inst[WindowsAgentDataProvider.Inst.GetAzureIotConnectionString(deviceId)].SendDeviceCommand(iotDeviceName, command, _taskManager);
                return true;
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void ProvisioningIoT(Guid deviceGuid)
        {
            _taskManager.Value.StartTask("WINDOWS_AGENT", "IoTConnectionString", deviceGuid);
            string conectionString;
            try
            {
                LogExt.WriteVariables(new { deviceGuid }, _taskManager, "");
                // The first check runs before the device is known; the second, further down, is
                // scoped to the device's item.
                _securityContext.Value.CheckAccess();
                _taskManager.Value.Write("_securityContext.Value.CheckAccess: Ok...");

                var deviceInfo = _windowsAgentController.Value.GetDevice(deviceGuid);
                _taskManager.Value.Write("_windowsAgentController.Value.GetDevice: Ok...");

                // An unknown guid is an error, unlike the null returns in the other methods.
                if (deviceInfo == null)
                    throw new Exception($"Can't find device {deviceGuid}.");

                _securityContext.Value.CheckAccess(deviceInfo.ItemID);
                _taskManager.Value.Write($"_securityContext.Value.CheckAccess({deviceInfo.ItemID}): Ok...");

                var org = _organizationController.Value.GetOrganization(deviceInfo.ItemID);
                _taskManager.Value.Write($"OrgId: {org?.Id}");

                conectionString = WindowsAgentDataProvider.Inst.GetAzureIotConnectionString(deviceInfo.ID); 
                // With no connection string, or when the hub client reports IsNull, provisioning
                // ends quietly without queuing a command.
                if (string.IsNullOrEmpty(conectionString) || Inst[conectionString].IsNull)
                {
                    _taskManager.Value.Write("conectionString is null...");
                    return;
                }
                _taskManager.Value.Write("conectionString is not null...");

                // For organization id "org1" and device "PC1", the name is "org1.PC1".
                var deviceName = org.OrganizationId + "." + deviceInfo.Name;
                _taskManager.Value.Write("deviceName: " + deviceName);

                // RunSync blocks on the async hub calls so this method can stay synchronous.
                var iotDevice = AsyncHelpers.RunSync(() => Inst[conectionString].GetIoTDevice(deviceName, _taskManager));
                if (iotDevice == null)
                {
                    _taskManager.Value.Write("GetIoTDevice is null. Attempt to CreateIoTDevice...");
                    iotDevice = AsyncHelpers.RunSync(() => Inst[conectionString].CreateIoTDevice(deviceName, _taskManager));
                }
                else
                {
                    // Tries the suffixes -2 to -99 while the current name maps to another device.
                    // Example: "org1.PC1" is recorded for device 7 but this is device 9, so
                    // "org1.PC1-2" is tried. If it is absent, it is created and the loop stops. If
                    // it exists, the next pass checks whether it belongs to device 9. If every
                    // candidate is taken, the loop ends with iotDevice set to the last existing
                    // device fetched.
                    for (int i = 2; i < 100; i++)
                    {
                        // Asks which local device id is recorded for this hub name on this hub.
                        var deviceId = WindowsAgentDataProvider.Inst.GetDeviceIdByIoTName(conectionString, deviceName);
                        if (deviceId == deviceInfo.ID)
                        {
                            _taskManager.Value.Write($"IoTDevice {deviceName} exists and id correct ({deviceId})");
                            break;
                        }

                        _taskManager.Value.Write($"$IoTDevice {deviceName} exists but Id is different - {deviceId}, not {deviceInfo.ID}");
                        deviceName = $"{org.OrganizationId}.{deviceInfo.Name}-{i}";
                        _taskManager.Value.Write("Try deviceName: " + deviceName);

                        iotDevice = AsyncHelpers.RunSync(() => Inst[conectionString].GetIoTDevice(deviceName, _taskManager));
                        if (iotDevice == null)
                        {
                            _taskManager.Value.Write("GetIoTDevice is null. Attempt to CreateIoTDevice...");
                            iotDevice = AsyncHelpers.RunSync(() => Inst[conectionString].CreateIoTDevice(deviceName, _taskManager));
                            break;
                        }
                    }
                }

                _taskManager.Value.Write("iotDevice.Id: " + iotDevice?.Id);
                // The device connection string comes from whichever device the search above ended
                // on.
                var deviceConnectionString = Inst[conectionString].BuildDeviceConnectionString(iotDevice);
                _taskManager.Value.Write($"device connString is null: {string.IsNullOrEmpty(deviceConnectionString)}");

                var command = new ProvisioningIoTCommand { ConnectionString = deviceConnectionString };
                // The command is queued before the IoT name is saved, so the name is stored only
                // after queuing succeeds.
                _windowsAgentController.Value.AddDeviceCommand(deviceInfo.ID, command);
                _taskManager.Value.Write("_windowsAgentController.Value.AddDeviceCommand: Ok...");

                WindowsAgentDataProvider.SetDeviceIoTName(deviceInfo.ID, iotDevice.Id);
                _taskManager.Value.Write("WindowsAgentDataProvider.SetDeviceIoTName: Ok...");
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }



        /// <summary>
        /// Returns the stored IoT name, or null when the device is missing or its name is empty.
        /// The access check runs before the name is returned.
        /// </summary>
        public string GetIoTDeviceName(int deviceId)
        {
            var deviceInfo = _windowsAgentController.Value.GetDevice(deviceId);
            if (deviceInfo == null)
                return null;

            _securityContext.Value.CheckAccess(deviceInfo.ItemID);
            if (!string.IsNullOrEmpty(deviceInfo.IoTName))
                return deviceInfo.IoTName;

            return null;
        }

        private CloudToDeviceMethodResult InvokeMethod(int deviceId, string methodName, object content = null)
        {
            var iotDeviceName = GetIoTDeviceName(deviceId);
            if (iotDeviceName == null)
                return null;
            // The method payload is the JSON of content, or "{}" when there is none.
            var contentStr = content != null ? JsonConvert.SerializeObject(content) : "{}";
            // .Result blocks until the device answers the direct method.
            return Inst[WindowsAgentDataProvider.Inst.GetAzureIotConnectionString(deviceId)].InvokeMethod(iotDeviceName, methodName, _taskManager, contentStr).Result;
        }

        private DeviceTwin CreateDeviceTwin(Twin twin, ref string logInfo)
        {
            var deviceTwin = new DeviceTwin();
            logInfo+= "CreateDeviceTwin<br>";
            // A null twin or property set leaves the matching list empty instead of throwing.
            if (twin?.Properties?.Desired != null)
            {
                foreach (var data in twin.Properties.Desired)
                {
                    // Logged values are shortened with AutoEllipses(5) so the trace stays small.
                    logInfo += $"desired {data.Key},{data.Value?.ToString().AutoEllipses(5)}<br>";
                    // Each value is stored as its ToString text; null values stay null.
                    deviceTwin.DesiredProperties.Add(new TwinProperty(data.Key, data.Value?.ToString()));

                }
            }
            if (twin?.Properties?.Reported != null)
            {
                foreach (var data in twin.Properties.Reported)
                {
                    logInfo += $"reported {data.Key},{data.Value?.ToString().AutoEllipses(5)}<br>";
                    deviceTwin.ReportedProperties.Add(new TwinProperty(data.Key, data.Value?.ToString()));
                }
            }
            return deviceTwin;
        }
    }
}
