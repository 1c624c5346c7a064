using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Shared;
using Newtonsoft.Json;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

/// <summary>
/// Links panel devices to the IoT hub. Every hub call resolves the hub through AzureIoTHub, using the connection
/// string stored for that device.
/// </summary>
public class AzureIoTController : IAzureIoTController
{
	private readonly SecurityContext _securityContext;
	private readonly ITaskManager _taskManager;
	private readonly WindowsAgentDataProvider _windowsAgentDataProvider;
	private readonly AzureIoTHub _azureIoTHub;
	private readonly Defer<IWindowsAgentController> _windowsAgentController;
	private readonly Defer<IOrganizationController> _organizationController;

	public AzureIoTController(SecurityContext securityContext, ITaskManager taskManager, WindowsAgentDataProvider windowsAgentDataProvider,
		AzureIoTHub azureIoTHub, Defer<IWindowsAgentController> windowsAgentController, Defer<IOrganizationController> organizationController)
	{
		_securityContext = securityContext;
		_taskManager = taskManager;
		_windowsAgentDataProvider = windowsAgentDataProvider;
		_azureIoTHub = azureIoTHub;
		_windowsAgentController = windowsAgentController;
		_organizationController = organizationController;
	}

	private AzureIoTHubItem Hub(int deviceId) => _azureIoTHub[_windowsAgentDataProvider.GetAzureIotConnectionString(deviceId)];

	/// <summary>
	/// Null when the device is unknown or has no stored IoT name. A task is logged only when the read fails.
	/// </summary>
	public DeviceTwin GetTwin(int deviceId)
	{
		// Collects each step so the failure record shows how far the read got.
		var logInfo = "Start:<br>";
		try
		{
			logInfo += $"DeviceId {deviceId}<br>";
			var iotDeviceName = GetIoTDeviceName(deviceId);
			logInfo += ("DeviceId " + iotDeviceName) + "<br>";
			if (iotDeviceName == null)
				return null;
			var twin = Hub(deviceId).GetTwin(iotDeviceName, _taskManager).Result;
			logInfo += $"twin {twin}<br>";
			return CreateDeviceTwin(twin, ref logInfo);
		}
		catch (Exception ex)
		{
			using (_taskManager.StartTask("WINDOWS_AGENT", "GetTwin", deviceId))
			{
				new { deviceId }.WriteVariables(_taskManager);
				_taskManager.Write(logInfo);
				_taskManager.WriteError(ex);
			}
			throw;
		}
	}

	/// <summary>
	/// Does nothing when the device has no IoT name; a task is logged only when something fails.
	/// </summary>
	public void UpdateDesiredProperies(int deviceId, List<TwinProperty> desiredProperties)
	{
		try
		{
			var iotDeviceName = GetIoTDeviceName(deviceId);
			if (iotDeviceName == null)
				return;
			Hub(deviceId).UpdateDesiredProperies(iotDeviceName, desiredProperties, _taskManager);
		}
		catch (Exception ex)
		{
			using (_taskManager.StartTask("WINDOWS_AGENT", nameof(UpdateDesiredProperies), deviceId))
			{
				new { deviceId }.WriteVariables(_taskManager);
				_taskManager.WriteError(ex);
			}
			throw;
		}
	}

	public Task Unmap(int deviceId) => InvokeLoggedMethod(deviceId, "UNMAP", "Unmap");

	public Task Remap(int deviceId) => InvokeLoggedMethod(deviceId, "REMAP", "Remap");

	/// <summary>
	/// Asks the agent for its uptime through the "GetUpTime" direct method; the agent answers the TimeSpan's text as
	/// a JSON string. Null when the device has no IoT name, does not answer or answers otherwise.
	/// </summary>
	public async Task<TimeSpan?> GetUpTime(int deviceId)
	{
		var result = await InvokeMethod(deviceId, "GetUpTime");
		if (result == null || result.Status != 200 || string.IsNullOrEmpty(result.GetPayloadAsJson()))
			return null;
		try
		{
			return TimeSpan.TryParse(JsonConvert.DeserializeObject<string>(result.GetPayloadAsJson()), out var upTime) ? upTime : null;
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>
	/// False when the command is not for the hub or the device has no IoT name; true once the hub took it. With
	/// throwOnError false a failure is logged and answered false.
	/// </summary>
	public bool SendDeviceCommand(int deviceId, object command, bool throwOnError = true, DateTime? expiryTimeUtc = null)
	{
		using (_taskManager.StartTask("WINDOWS_AGENT", "SEND_DEVICE_COMMAND", deviceId))
		{
			try
			{
				// A provisioning command carries the device's own hub connection string: it goes through the
				// heartbeat, not through the hub.
				if (command is ProvisioningIoTCommand)
					return false;

				var iotDeviceName = GetIoTDeviceName(deviceId);
				if (iotDeviceName == null)
					return false;

				Hub(deviceId).SendDeviceCommand(iotDeviceName, command, _taskManager, expiryTimeUtc);
				return true;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
				if (throwOnError)
					throw;
				return false;
			}
		}
	}

	/// <summary>
	/// Registers the device on its organization's IoT hub as "&lt;OrganizationId&gt;.&lt;device name&gt;" (a name held by
	/// another device gets "-2" ... "-99"), queues the device's connection string as a ProvisioningIoTCommand and
	/// stores the IoT name. Answers 0, RegisterDevice's success code, also when no hub is configured for the device.
	/// </summary>
	public int ProvisioningIoT(Guid deviceGuid, int? itemId = null)
	{
		using (_taskManager.StartTask("WINDOWS_AGENT", "IoTConnectionString", deviceGuid))
		{
			try
			{
				new { deviceGuid, itemId }.WriteVariables(_taskManager);
				_securityContext.CheckAccess();
				_taskManager.Write("_securityContext.CheckAccess: Ok...");

				var deviceInfo = itemId.HasValue
					? _windowsAgentController.Value.GetDeviceLiteForOrg(deviceGuid, itemId.Value)
					: _windowsAgentController.Value.GetDeviceLite(deviceGuid);
				_taskManager.Write("_windowsAgentController.GetDevice: Ok...");
				if (deviceInfo == null)
					throw new Exception($"Can't find device {deviceGuid}.");

				_securityContext.CheckAccess(deviceInfo.ItemId);
				_taskManager.Write($"_securityContext.CheckAccess({deviceInfo.ItemId}): Ok...");

				var org = _organizationController.Value.GetOrganization(deviceInfo.ItemId);
				_taskManager.Write($"OrgId: {org?.Id}");

				var connectionString = _windowsAgentDataProvider.GetAzureIotConnectionString(deviceInfo.Id);
				// With no hub configured for this device, provisioning ends quietly.
				if (string.IsNullOrEmpty(connectionString) || _azureIoTHub[connectionString].IsNull)
				{
					_taskManager.Write("conectionString is null...");
					return 0;
				}
				_taskManager.Write("conectionString is not null...");
				var hub = _azureIoTHub[connectionString];

				var deviceName = org.OrganizationId + "." + deviceInfo.Name;
				_taskManager.Write("deviceName: " + deviceName);

				var iotDevice = hub.GetIoTDevice(deviceName, _taskManager).GetAwaiter().GetResult();
				if (iotDevice == null)
				{
					_taskManager.Write("GetIoTDevice is null. Attempt to CreateIoTDevice...");
					iotDevice = hub.CreateIoTDevice(deviceName, _taskManager).GetAwaiter().GetResult();
				}
				else
				{
					for (int i = 2; i < 100; i++)
					{
						// A device re-provisioned under its own name reuses its hub entry.
						var deviceId = _windowsAgentDataProvider.GetDeviceIdByIoTName(connectionString, deviceName);
						if (deviceId == deviceInfo.Id)
						{
							_taskManager.Write($"IoTDevice {deviceName} exists and id correct ({deviceId})");
							break;
						}

						_taskManager.Write($"IoTDevice {deviceName} exists but Id is different - {deviceId}, not {deviceInfo.Id}");
						deviceName = $"{org.OrganizationId}.{deviceInfo.Name}-{i}";
						_taskManager.Write("Try deviceName: " + deviceName);

						iotDevice = hub.GetIoTDevice(deviceName, _taskManager).GetAwaiter().GetResult();
						if (iotDevice == null)
						{
							_taskManager.Write("GetIoTDevice is null. Attempt to CreateIoTDevice...");
							iotDevice = hub.CreateIoTDevice(deviceName, _taskManager).GetAwaiter().GetResult();
							break;
						}
					}
				}

				_taskManager.Write("iotDevice.Id: " + iotDevice?.Id);
				var deviceConnectionString = hub.BuildDeviceConnectionString(iotDevice);
				_taskManager.Write($"device connString is null: {string.IsNullOrEmpty(deviceConnectionString)}");

				// The device receives its connection string through the agent command queue.
				_windowsAgentController.Value.AddDeviceCommand(deviceInfo.Id, new ProvisioningIoTCommand { ConnectionString = deviceConnectionString }, false);
				_taskManager.Write("_windowsAgentController.AddDeviceCommand: Ok...");

				// Once the IoT name is stored, twin reads, updates, commands and methods reach this device.
				_windowsAgentDataProvider.SetDeviceIoTName(deviceInfo.Id, iotDevice.Id);
				_taskManager.Write("WindowsAgentDataProvider.SetDeviceIoTName: Ok...");
				return 0;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
				throw;
			}
		}
	}

	/// <summary>
	/// Gate for every hub call: access to the device's item is checked before the name is returned. An empty stored
	/// name is treated as none.
	/// </summary>
	public string GetIoTDeviceName(int deviceId)
	{
		var deviceInfo = _windowsAgentController.Value.GetDeviceLite(deviceId);
		if (deviceInfo == null)
			return null;

		_securityContext.CheckAccess(deviceInfo.ItemId);
		return string.IsNullOrEmpty(deviceInfo.IoTName) ? null : deviceInfo.IoTName;
	}

	/// <summary>
	/// The device's OS name changed: its hub registration moves to "&lt;OrganizationId&gt;.&lt;new name&gt;" (the name
	/// ProvisioningIoT gives). Null when the device has no IoT name or the IoT name already stands for the new name.
	/// </summary>
	public DeviceRenamedResult DeviceRenamed(int deviceId, string name)
	{
		using (_taskManager.StartTask("WINDOWS_AGENT", "DEVICE_RENAMED", deviceId))
		{
			try
			{
				new { deviceId, name }.WriteVariables(_taskManager);
				var iotDeviceName = GetIoTDeviceName(deviceId);
				if (iotDeviceName == null)
					return null;

				var deviceInfo = _windowsAgentController.Value.GetDeviceLite(deviceId);
				var org = _organizationController.Value.GetOrganization(deviceInfo.ItemId);
				return Hub(deviceId).DeviceRenamed(deviceId, iotDeviceName, org.OrganizationId + "." + name, _taskManager).GetAwaiter().GetResult();
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
				throw;
			}
		}
	}

	private async Task InvokeLoggedMethod(int deviceId, string taskName, string methodName)
	{
		using (_taskManager.StartTask("WINDOWS_AGENT", taskName, deviceId))
		{
			try
			{
				var result = await InvokeMethod(deviceId, methodName);
				// No result (unknown device, no IoT name, hub failure) is a business error, not a silent success.
				if (result == null)
					throw BusinessErrorCodes.Throw(-3701);

				new { result.Status, Payload = result.GetPayloadAsJson() }.WriteVariables(_taskManager);
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
				throw;
			}
		}
	}

	private async Task<CloudToDeviceMethodResult> InvokeMethod(int deviceId, string methodName, object content = null)
	{
		var iotDeviceName = GetIoTDeviceName(deviceId);
		if (iotDeviceName == null)
			return null;
		// The payload is always JSON; null content is sent as an empty object.
		var contentStr = content != null ? JsonConvert.SerializeObject(content) : "{}";
		return await Hub(deviceId).InvokeMethod(iotDeviceName, methodName, _taskManager, contentStr);
	}

	/// <summary>
	/// A null twin or a missing section yields empty property lists; values are kept as their string form.
	/// </summary>
	private static DeviceTwin CreateDeviceTwin(Twin twin, ref string logInfo)
	{
		var deviceTwin = new DeviceTwin();
		logInfo += "CreateDeviceTwin<br>";
		if (twin?.Properties?.Desired != null)
		{
			foreach (var data in twin.Properties.Desired)
			{
				logInfo += $"desired {data.Key},{data.Value?.ToString().AutoEllipses(5)}<br>";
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
