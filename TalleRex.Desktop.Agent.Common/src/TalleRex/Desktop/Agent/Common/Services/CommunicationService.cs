/*
 * Runs one agent cycle against the server API. A heartbeat POST reports this device and user, then
 * each command the server sent back is executed and acknowledged, then directory users and backup
 * data are synced. The access model is fetched once per cycle and passed to every step. Each step
 * catches and logs its own errors, so a failed heartbeat or sync does not stop the steps after it.
 * Requests are serialized to JSON and sent with UploadString. Replies are parsed as AgentResult,
 * and IsSuccess false becomes a DeviceCommandException.
 */
using System;
using System.Data;
using System.Linq;
using System.Security.Principal;
using System.Web.Script.Serialization;
using TalleRex.Desktop.Agent.Common.Exceptions.Services;
using TalleRex.Desktop.Agent.Common.Helpers;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.WebClient;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.WinAgent;
using TalleRex.Providers.WinAgent.Commands;
using Newtonsoft.Json;

namespace TalleRex.Desktop.Agent.Common.Services
{
	public class CommunicationService
	{
		/// <summary>
		/// The completion message is also written when Heartbeat returned early because no access
		/// model was available.
		/// </summary>
		public static void Run()
		{
			Heartbeat();
			Log.For(typeof(CommunicationService)).Info("Heartbeat command executed.");
		}

		/// <summary>
		/// With onlySendData true, the cycle stops after reporting: no returned commands run and
		/// neither sync happens. With no access model, nothing is sent at all.
		/// </summary>
		public static void Heartbeat(bool onlySendData = false)
		{
			Log.For(typeof(CommunicationService)).Info("Heartbeat");

			var accessModel = ApiHelper.GetAgentAccessModel();

			if (accessModel == null)
			{
				Log.For(typeof(CommunicationService)).Error("Heartbeat GetAgentAccessModel failed.");
				return;
			}

			// Null on any failure. ExecuteReturnedCommands treats null as nothing to run, so both
			// syncs still run after a failed heartbeat.
			var heartbeatResult = SendHeartbeat(accessModel);

			if (onlySendData)
			{
				Log.For(typeof(CommunicationService)).Info("Heartbeat without executing commangds (onlySendData).");
				return;
			}

			ExecuteReturnedCommands(heartbeatResult, accessModel);
			AdSync(accessModel);
			VeeamSync(accessModel);
		}

		/// <summary>
		/// Builds the heartbeat from the user and device GUIDs, the Windows identity, the machine
		/// name, the cached info and the credentials. It returns the parsed reply. A reply with
		/// IsSuccess false is assigned before the throw, so it is logged twice but still returned
		/// with whatever CommandsToExecute it carries.
		/// </summary>
		private static AgentResult SendHeartbeat(AgentAccessModel accessModel)
		{
			AgentResult heartbeatCommandResult = null;
			try
			{
				var serviceManager = AppHelper.GetServiceManager();
				// The device GUID, the info and the AD flag all need the service manager. Throwing
				// here lets the outer catch log the problem and return null.
				if (serviceManager == null)
				{
					throw new Exception(
						$"Service manager equals null, can not get {nameof(serviceManager.IsAdSyncEnabled)} value in {nameof(SendHeartbeat)}.");
				}

				var serverUrl = accessModel.ApiUrl + "/api/device/heartbeat";

				var jsCommand = new HeartbeatCommand
				{
					Guid = GuidHelper.GetUserGuid(),
					DeviceGuid = GuidHelper.GetDeviceGuid(serviceManager),
					UserName = WindowsIdentity.GetCurrent().Name,
					DeviceName = Environment.MachineName,
					Info = InfoHelper.GetInfo(serviceManager),
					Login = accessModel.Credentials?.Username,
					Password = accessModel.Credentials?.Password,
					ApiKey = accessModel.ApiKey?.Key,
					IsRemoteAd = serviceManager.IsAdSyncEnabled()
				};

				// Only shortened values go to the log, and the password is left out.
				Log.For(typeof(CommunicationService)).Info($"Heartbeat command: Url: {accessModel.ApiUrl}, Guid {jsCommand.Guid.Ellipsis()}, DeviceGuid {jsCommand.DeviceGuid.Ellipsis()}, UserName {jsCommand.UserName?.Ellipsis()}, DeviceName {jsCommand.DeviceName?.Ellipsis()}, ApiKey {jsCommand.ApiKey?.Ellipsis()}.");
				var jsonData = new JavaScriptSerializer().Serialize(jsCommand);

				try
				{
					using (var webClient = ApiHelper.WebClient())
					{
						var heartbeatCommandResultJson = webClient.UploadString(serverUrl, jsonData);
						heartbeatCommandResult =
							new JavaScriptSerializer().Deserialize<AgentResult>(heartbeatCommandResultJson);

						if (!heartbeatCommandResult.IsSuccess)
						{
							throw new DeviceCommandException(heartbeatCommandResult.Error);
						}
					}
				}
				catch (Exception ex)
				{
					Log.For(typeof(CommunicationService)).Error("Heartbeat failed.", ex);
					// Rethrowing skips the success log; the outer catch logs the error again and
					// swallows it.
					throw;
				}

				Log.For(typeof(CommunicationService)).Info("Heartbeat executed successfully");
			}
			catch (Exception ex)
			{
				Log.For(typeof(CommunicationService)).Error("Heartbeat unexpected failed.", ex);
			}

			return heartbeatCommandResult;
		}

		/// <summary>
		/// Runs each command and then posts its id to acknowledge it. If Execute throws, that
		/// command is not acknowledged. A failed acknowledgement is only logged. In both cases the
		/// loop moves on to the next command.
		/// </summary>
		private static void ExecuteReturnedCommands(AgentResult heartbeatResult, AgentAccessModel accessModel)
		{
			// A null result and a null command list both mean there is nothing to run.
			if (heartbeatResult?.CommandsToExecute == null)
			{
				Log.For(typeof(CommunicationService)).Info("heartbeatResult is empty");
				return;
			}

			var deleteCommandUrl = accessModel.ApiUrl + "/api/device/commandexecuted";
			foreach (var command in heartbeatResult.CommandsToExecute)
			{
				try
				{
					Log.For(typeof(CommunicationService)).Info($"Execute command: {command.Id}, {command.CommandType}");
					CommandsHelper.Execute(command);

					Log.For(typeof(CommunicationService)).Info("Delete executed command");

					using (var webClient = ApiHelper.WebClient())
					{
						var jsonCommand = new JavaScriptSerializer().Serialize(new CommandExecutedCommand
						{
							CommandId = command.Id,
							Login = accessModel.Credentials?.Username,
							Password = accessModel.Credentials?.Password,
							DeviceGuid = GuidHelper.GetDeviceGuid(null),
							ApiKey = accessModel.ApiKey?.Key
						});

						webClient.UploadString(deleteCommandUrl, jsonCommand);
					}
					Log.For(typeof(CommunicationService)).Info("Command is done");
				}
				catch (Exception ex)
				{
					Log.For(typeof(CommunicationService)).Error($"Execute returned command failed.", ex);
				}
			}
		}

		/// <summary>
		/// A new VeeamSyncService is built with the same access model on every call. Any exception
		/// is logged and swallowed.
		/// </summary>
		public static void VeeamSync(AgentAccessModel accessModel)
		{
			Log.For(typeof(CommunicationService)).Info("VeeamSync started...");
			try
			{
				var veeamSyncService = new VeeamSyncService(accessModel);
				veeamSyncService.Run();
				Log.For(typeof(CommunicationService)).Info("VeeamSync ended...");
			}
			catch (Exception ex)
			{
				Log.For(typeof(CommunicationService)).Error("VeeamSync failed. Please check Service.log for details.", ex);
			}
		}

		/// <summary>
		/// Posts the outcome of reading directory users. On success the message is null; on failure
		/// it is the exception text. Errors here are only logged, so reporting never aborts AdSync.
		/// </summary>
		private static void UpdateDeviceSettingsAdLastLoginResult(
			AgentAccessModel accessModel,
			bool result,
			string message)
		{
			try
			{
				var requestData = JsonConvert.SerializeObject(new
				{
					Request = new
					{
						Login = accessModel.Credentials?.Username,
						Password = accessModel.Credentials?.Password,
						DeviceGuid = GuidHelper.GetDeviceGuid(null),
						ApiKey = accessModel.ApiKey?.Key
					},
					AdLastLoginSuccess = result,
					AdLastLoginResult = message
				});

				using (var webClient = ApiHelper.WebClient())
				{
					webClient.UploadString($"{accessModel.ApiUrl}/api/WindowsAgentSettings/UpdateDeviceSettingsAdLastLoginResult",
						requestData);
				}
			}
			catch (Exception ex)
			{
				Log.For(typeof(CommunicationService)).Error("UpdateDeviceSettingsAdLastLoginResult error", ex);
			}
		}

		/// <summary>
		/// Returns early when there is no service manager or the sync is disabled. Reading the
		/// users is reported to the server whether it succeeds or fails. Only after a successful
		/// read is the user list posted to the adsync endpoint.
		/// </summary>
		public static void AdSync(AgentAccessModel accessModel)
		{
			Log.For(typeof(CommunicationService)).Info("AdSync started...");
			try
			{
				var serviceManager = AppHelper.GetServiceManager();
				if (serviceManager == null)
				{
					Log.For(typeof(CommunicationService)).Error("Service manager equals null.");
					return;
				}

				OrganizationUser[] adUsers;
				try
				{
					if (!serviceManager.IsAdSyncEnabled())
					{
						Log.For(typeof(CommunicationService)).Info("AdSync is disabled. Stop sync.");

						return;
					}

					Log.For(typeof(CommunicationService)).Info("AdSync is enabled.");

					adUsers = serviceManager.GetAdUsers();
					// Success is reported only after GetAdUsers returns. If it throws, the catch
					// below reports false with the exception message instead.
					UpdateDeviceSettingsAdLastLoginResult(accessModel, true, null);

					Log.For(typeof(CommunicationService)).Info("Users found.");
				}
				catch (Exception ex)
				{
					Log.For(typeof(CommunicationService)).Error("AdSync preparing failed. Please check Service.log for details.", ex);
					UpdateDeviceSettingsAdLastLoginResult(accessModel, false, ex.Message);

					return;
				}

				var serverUrl = accessModel.ApiUrl + "/api/device/adsync";

				var adSyncModel = new AdSyncModel
				{
					AgentAccount = new AgentAccount
					{
						Login = accessModel.Credentials?.Username,
						Password = accessModel.Credentials?.Password,
						DeviceGuid = GuidHelper.GetDeviceGuid(null),
						ApiKey = accessModel.ApiKey?.Key
					},
					Users = adUsers.ToArray()
				};

				Log.For(typeof(CommunicationService)).Info($"AdSync command: Url: {accessModel.ApiUrl}, adSyncModel.Users.Length {adSyncModel.Users.Length}");
				var jsonData = new JavaScriptSerializer().Serialize(adSyncModel);

				try
				{
					using (var webClient = ApiHelper.WebClient())
					{
						var commandResultJson = webClient.UploadString(serverUrl, jsonData);
						var commandResult =
							new JavaScriptSerializer().Deserialize<AgentResult>(commandResultJson);

						if (!commandResult.IsSuccess)
						{
							throw new DeviceCommandException(commandResult.Error);
						}
					}
				}
				catch (Exception ex)
				{
					Log.For(typeof(CommunicationService)).Error("AdSync call failed.", ex);
					// Rethrowing skips the success log so the outer catch records the overall
					// failure.
					throw;
				}
				Log.For(typeof(CommunicationService)).Info("AdSync executed successfully");
			}
			catch (Exception ex)
			{
				Log.For(typeof(CommunicationService)).Error("AdSync failed. Please check Service.log for details.", ex);
			}
		}
	}
}
