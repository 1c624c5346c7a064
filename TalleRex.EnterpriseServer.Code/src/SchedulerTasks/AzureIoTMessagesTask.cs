/*
 * Runs as a scheduled job that reconciles Azure IoT Hub device registries with the panel's Windows
 * agent devices, then asks the Windows agent controller to refresh Intune compliance statuses and
 * clear incomplete registrations. DoWorkAsync runs these four steps in a fixed order inside one
 * try block, so an exception that escapes a step skips the rest and is logged as a task error.
 * Both clean-up methods open a RegistryManager from the hub part of a parsed connection string,
 * wait up to five minutes per device delete, and close the manager while only logging close
 * failures. The stale-device pass contains failures per hub, while the deleted-device pass
 * rethrows anything other than a missing device.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Common.Exceptions;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class AzureIoTMessagesTask : SchedulerTask
	{
		private readonly Defer<IPackageController> _packageController;
		private readonly Defer<IWindowsAgentController> _windowsAgentController;
		private readonly ITaskManager _taskManager;
		private readonly WindowsAgentDataProvider _windowsAgentDataProvider;

		public AzureIoTMessagesTask(
			Defer<IPackageController> packageController,
			Defer<IWindowsAgentController> windowsAgentController,
			ITaskManager taskManager,
			WindowsAgentDataProvider windowsAgentDataProvider)
		{
			_packageController = packageController;
			_windowsAgentController = windowsAgentController;
			_taskManager = taskManager;
			_windowsAgentDataProvider = windowsAgentDataProvider;
		}

		public override async Task DoWorkAsync()
		{
			// Awaiting a completed task only satisfies the async signature; all the work below
			// runs synchronously and blocks.
			await Task.CompletedTask;

			try
			{
				_taskManager.Write("Start AzureIoTMessagesTask");
				var task = _taskManager.TopTask;
				// The owner is used only for the 'user' log parameter, but a null owner throws on
				// the next line and skips every clean-up step.
				var owner = _packageController.Value.GetPackageOwner(task.PackageId);
				_taskManager.WriteParameter("user", owner.Username);

				RemoveDevicesFromAzureIotThatNotExistInPanel();
				RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel();
				_windowsAgentController.Value.UpdateIntuneCompliantStatuses();
				_windowsAgentController.Value.ClearIncompleteRegistrationDevices();
			}
			catch (OperationCanceledException)
			{
				// Cancellation propagates to the scheduler instead of being logged, and the 'End'
				// line below is not written.
				throw;
			}
			catch (Exception exception)
			{
				_taskManager.WriteError(exception);
			}

			_taskManager.Write("End AzureIoTMessagesTask");
		}

		private void RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel()
		{
			_taskManager.Write("RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel - started...");
			// The callback's bool goes back to ForeachDeletedDevicesForClearIoT: true when the
			// device was deleted or was already gone, false when the delete did not finish within
			// five minutes.
			_windowsAgentDataProvider.ForeachDeletedDevicesForClearIoT(_taskManager, (deviceId, iotName) =>
			{
				_taskManager.InterruptionPoint();

				try
				{
					// The connection string is looked up per deleted device, so a registry manager
					// is created and closed for every device rather than once per hub.
					var cs = _windowsAgentDataProvider.GetAzureIotConnectionString(deviceId);
					var parsedCs = IoTConnectionString.Parse(cs);

					using (var registryManager = RegistryManager.CreateFromConnectionString(parsedCs.IotHub))
					{
						_taskManager.Write($"Processing ID={deviceId}, iotName={iotName}");
						// Wait(TimeSpan) returns false on timeout without cancelling the delete,
						// while a faulted delete throws an AggregateException that the catch below
						// inspects.
						var deleteSuccess = registryManager.RemoveDeviceAsync(iotName).Wait(TimeSpan.FromMinutes(5));
						if (!deleteSuccess)
						{
							_taskManager.Write($"Device deletion timeout (iotName={iotName})");
						}

						try
						{
							// A failing close is only logged, so it cannot turn a completed delete
							// into a failure.
							registryManager.CloseAsync().Wait();
							_taskManager.Write("CloseAsync - success..");
						}
						catch (Exception exception)
						{
							_taskManager.Write("CloseAsync - error: " + exception);
						}

						return deleteSuccess;
					}
				}
				catch (AggregateException ex)
				{
					// A device already absent from the hub counts as removed; any other failure is
					// rethrown out of the callback.
					if (ex.InnerException is DeviceNotFoundException)
					{
						// device not exists already..
						_taskManager.Write($"DeviceNotFoundException (iotName={iotName})");
						return true;
					}
					throw;
				}
			});

			_taskManager.Write("RemoveDevicesFromAzureIotThatMarkedAsDeletedInPanel - success...");
		}

		private void RemoveDevicesFromAzureIotThatNotExistInPanel()
		{
			_taskManager.Write("RemoveDevicesFromAzureIotThatNotExistInPanel - started...");

			// One pass per stored IoT hub connection string; the catch at the bottom keeps a
			// failure confined to the current hub.
			foreach (string cs in _windowsAgentDataProvider.GetAzureIotConnectionStrings())
			{
				_taskManager.InterruptionPoint();

				try
				{
					var parsedCs = IoTConnectionString.Parse(cs);

					using (var registryManager = RegistryManager.CreateFromConnectionString(parsedCs.IotHub))
					{
						if (registryManager == null)
						{
							_taskManager.Write("registryManager is null");
							continue;
						}

						// Selects hub devices whose last activity is more than 30 days before
						// local now, 100 per page; a device silent for 31 days is listed, one
						// active 29 days ago is not.
						var query = registryManager.CreateQuery($"SELECT DeviceId FROM Devices WHERE LastActivityTime < '{DateTime.Now.AddDays(-30):yyyy-MM-dd}'", 100);

						if (query == null)
						{
							_taskManager.Write("registryManager.CreateQuery is null");
							continue;
						}

						while (query.HasMoreResults)
						{
							_taskManager.InterruptionPoint();
							var page = query.GetNextAsJsonAsync()?.Result;

							if (page == null)
							{
								_taskManager.Write("GetNextAsJsonAsync.Result is null");
								continue;
							}

							foreach (var result in page)
							{
								_taskManager.InterruptionPoint();
								// Each page entry is a JSON string; entries that are null or have
								// no deviceId are logged and skipped.
								var jtoken = result == null ? null : JsonConvert.DeserializeObject<JToken>(result);
								if (jtoken == null)
								{
									_taskManager.Write("jtoken is null");
									continue;
								}

								if (jtoken["deviceId"] == null)
								{
									_taskManager.Write("jtoken['deviceId'] is null");
									continue;
								}

								string iotName = jtoken["deviceId"].ToString();
								_taskManager.Write("Device for delete: " + iotName);

								// A hub device is kept only when its name maps to a non-zero panel
								// device id and GetDeviceLite returns that device; an id of 0
								// means no panel match, so the hub device is deleted.
								int deviceId = _windowsAgentDataProvider.GetDeviceIdByIoTName(cs, iotName);
								var device = deviceId == 0 ? null : _windowsAgentController.Value.GetDeviceLite(deviceId);
								if (device != null)
								{
									// do not remove device if it exists as a panel device
									continue;
								}

								_taskManager.Write("RemoveDeviceAsync: " + iotName);

								if (registryManager.RemoveDeviceAsync(iotName).Wait(TimeSpan.FromMinutes(5)))
								{
									// remove iotName on device, if still exists
									if (device != null)
									{
										_taskManager.Write($"SetDeviceIoTName({device.Id}), null)");
										_windowsAgentDataProvider.SetDeviceIoTName(device.Id, null);
									}
								}
								else
								{
									// A timed-out delete is only logged and is not retried in this
									// run.
									_taskManager.Write($"Device deletion timeout (iotName={iotName})");
								}
							}
						}

						try
						{
							registryManager.CloseAsync().Wait();
							_taskManager.Write("CloseAsync - success..");
						}
						catch (Exception exception)
						{
							_taskManager.Write("CloseAsync - error: " + exception);
						}
					}
				}
				catch (Exception exception)
				{
					// Logged as a warning rather than an error, and the loop moves on to the next
					// hub.
					_taskManager.WriteWarning($"RemoveDevicesFromAzureIotThatNotExistInPanel failed : {exception}");
				}
			}

			_taskManager.Write("RemoveDevicesFromAzureIotThatNotExistInPanel - success...");
		}
	}
}
