/*
 * Builds Excel reports about Windows agent devices and manages the hierarchy of Windows agent
 * settings. Report methods read each device's JSON `Info` blob, skip any device whose needed
 * section is empty, and log per-device failures so one bad device does not stop the report. The
 * resulting rows go to sheet managers and an `ExcelReportGenerator`, and the finished stream is
 * written into a package folder through the files controller. Settings methods resolve a settings
 * record against its parent, or against the system default for organization-scoped records, before
 * returning or saving it. When an organization-scoped record is saved, the method also syncs Azure
 * Log Analytics workspace keys and event log setup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Core.Common.Providers.Base.WinAgent;
using TalleRex.Core.Common.Providers.Base.WinAgent.Infos;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.CoreEnterpriseServer.Code.WindowsAgent.Managers;
using TalleRex.CoreEnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UserInfo = TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport.UserInfo;

namespace TalleRex.EnterpriseServer
{
	public partial class WindowsAgentController : IWindowsAgentController
	{
		/// <summary>
		/// Returns one row per device that has a matching organization and a non-empty
		/// `SystemInfo.Updates` section, holding the count in each update category. A device whose
		/// `ItemID` matches no organization `Id` is skipped. Any exception, such as from a missing
		/// JSON key, is logged with the device and organization ids, and that device is left out.
		/// </summary>
		private List<OrganizationMissingUpdatesInfo> GetOrganizationMissingUpdatesInfos(DeviceInfo[] devices, Organization[] organizations)
		{
			var list = new List<OrganizationMissingUpdatesInfo>();

			foreach (var device in devices)
			{
				try
				{
					var organization = organizations.FirstOrDefault(o => o.Id == device.ItemID);
					if (organization == null)
					{
						continue;
					}

					if (string.IsNullOrEmpty(device.Info))
					{
						continue;
					}
					var info = JsonHelper.DeserializeExcludingNulls(device.Info);
					if (info == null || !info.HasValues)
					{
						continue;
					}

					if (!info["SystemInfo"].HasValues)
					{
						continue;
					}
					if (!info["SystemInfo"]["Updates"].HasValues)
					{
						continue;
					}
					var item = new OrganizationMissingUpdatesInfo
					{
						OrganizationName = organization.Name,
						CustomerName = device.UserName,
						DeviceName = device.Name
					};

					// The `Updates` subtree is serialized back to text so that `JsonConvert` can
					// bind it to the typed update lists whose `Count` values fill the row.
					var dev = JsonConvert.DeserializeObject<DeviceInfo_Updates>(info["SystemInfo"]["Updates"].ToString());

					item.CriticalUpdatesCount = dev.CriticalUpdates.Count;
					item.DefinitionUpdatesCount = dev.DefinitionUpdates.Count;
					item.DriversCount = dev.Drivers.Count;
					item.FeaturePacksCount = dev.FeaturePacks.Count;
					item.SecurityUpdatesCount = dev.SecurityUpdates.Count;
					item.ServicePacksCount = dev.ServicePacks.Count;
					item.ToolsCount = dev.Tools.Count;
					item.UpdateRollupsCount = dev.UpdateRollups.Count;
					item.UpdatesCount = dev.Updates.Count;

					list.Add(item);
				}
				catch (Exception ex)
				{
					_taskManager.Value.WriteError(ex, $"Device ID = {device.ID} Org ID = {device.ItemID}");
				}
			}
			return list;
		}

		/// <summary>
		/// Produces a two-sheet workbook: sheet "DevicesMissingUpdates" from the per-device list
		/// and sheet "OrganizationsMissingUpdates" from the per-organization summaries. Each
		/// sheet's columns are built by its own manager.
		/// </summary>
		public MemoryStream GenerateMissingUpdatesDevicesExcelData(List<MissingUpdateDevice> missingUpdateDevices, List<OrganizationMissingUpdatesInfo> organizationMissingUpdatesInfoReport)
		{
			try
			{
				var missingUpdateDeviceManager = new DevicesMissingUpdatesManager(missingUpdateDevices, _taskManager);
				var missingUpdateDeviceSheetData = missingUpdateDeviceManager.GenerateReportExcelData();

				var organizationMissingUpdatesInfoManager =
					new OrganizationMissingUpdatesInfoManager(organizationMissingUpdatesInfoReport, _taskManager);
				var organizationMissingUpdatesInfoSheetData = organizationMissingUpdatesInfoManager.GenerateReportExcelData();

				var generator = new ExcelReportGenerator(new List<ExcelSheetReportData>
				{
					new ExcelSheetReportData
					{
						Name = "DevicesMissingUpdates",
						Columns = missingUpdateDeviceSheetData
					},
					new ExcelSheetReportData
					{
						Name = "OrganizationsMissingUpdates",
						Columns = organizationMissingUpdatesInfoSheetData
					},
				});

				return generator.Generate();
			}
			catch (Exception ex)
			{
				// `WriteError` returns the exception that gets thrown, so the caller sees whatever
				// the task manager hands back after logging.
				throw _taskManager.Value.WriteError(ex);
			}
		}

		/// <summary>
		/// Writes the software inventory of every device under `itemId` as an Excel file at
		/// `directory/file` in the package. It returns a failed result instead of throwing.
		/// </summary>
		public ResultObject GenerateDevicesSoftwareReportFile(int itemId, int packageId, string directory, string file)
		{
			ResultObject result = new ResultObject();
			try
			{
				// Asking for rows 0 through `int.MaxValue` with empty filters fetches every device
				// of the item in a single page.
				DeviceInfo[] allDevices = GetDevicesPaged(itemId, "", "", "", 0, int.MaxValue, false).Items.ToArray();

				List<SoftwareDeviceReport> deviceReports = GetDevicesSoftwareReport(allDevices);
				byte[] fileBinaryContent = GenerateSoftwareDevicesReportExcelData(deviceReports).ToArray();

				// The folder is created before the file, and the whole workbook is sent as one
				// binary chunk appended to the new empty file.
				_filesController.Value.CreateFolder(packageId, directory);

				string reportFilePath = Path.Combine(directory, file);
				_filesController.Value.CreateFile(packageId, reportFilePath);
				_filesController.Value.AppendFileBinaryChunk(packageId, reportFilePath, fileBinaryContent);
				result.IsSuccess = true;
				return result;
			}
			catch (Exception exception)
			{
				// A task is opened only to carry the error log entry, then closed, so this failure
				// is recorded even if no task is running.
				_taskManager.Value.StartTask("DEVICES_REPORT", "GenerateDevicesSoftwareReportFile");
				_taskManager.Value.WriteError(exception);
				_taskManager.Value.CompleteTask();
				result.IsSuccess = false;
				result.AddError("DEVICES_REPORT", exception);
				return result;
			}
		}

		/// <summary>
		/// Flattens each device's installed apps into one row per app. Rows are grouped by
		/// organization name and then by location name, and devices without a location sort as an
		/// empty string. A device is skipped when its `Info` is empty, when its user list is null,
		/// or when its software section is empty.
		/// </summary>
		private List<SoftwareDeviceReport> GetDevicesSoftwareReport(DeviceInfo[] devices)
		{
			List<SoftwareDeviceReport> deviceReportSoftwares = new List<SoftwareDeviceReport>();

			Dictionary<int, string> locations = new Dictionary<int, string>();

			// Location names are looked up once per device that has a positive location id. This
			// map is keyed by device ID so the sort below can read it without further calls.
			foreach (var item in devices.Where(d => d.OrganizationLocationId > 0))
			{
				var location = _organizationController.Value.GetOrganizationLocationFast(item.OrganizationLocationId.Value);
				if (location != null)
				{
					locations.Add(item.ID, location.LocationName);
				}
			}

			foreach (var device in devices.OrderBy(d => d.OrganizationName).ThenBy(d => locations.ContainsKey(d.ID) ? locations[d.ID] : ""))
			{
				try
				{
					if (string.IsNullOrEmpty(device.Info))
					{
						continue;
					}
					var info = JsonHelper.DeserializeExcludingNulls(device.Info);
					if (info == null || !info.HasValues)
					{
						continue;
					}
					var deviceUsers = GetDeviceUsers(device.ID, device.ItemID);
					if (deviceUsers == null)
					{
						continue;
					}
					// Account display names are deduplicated and later joined with ", ", so a user
					// with several sessions appears once in each row.
					var distinctDeviceUserName = deviceUsers.Select(u => u.AccountDisplayName).Distinct();

					if (!info["SystemInfo"].HasValues)
					{
						continue;
					}
					if (!info["SystemInfo"]["Software"].HasValues)
					{
						continue;
					}
					// An app with an empty version is shown as "No info". Names and versions are
					// stripped of characters that XML does not allow, because the Excel output
					// would otherwise reject them.
					var dev = JsonConvert.DeserializeObject<DeviceReportSoftware>(info["SystemInfo"]["Software"].ToString());
					dev.Apps.ForEach(a =>
					{
						SoftwareDeviceReport deviceReportSoftware = new SoftwareDeviceReport
						{
							DeviceName = device.Name,
							Users = string.Join(", ", distinctDeviceUserName),
							App = new DeviceReportSoftwareApp
							{
								Name = RemoveInvalidXmlChars(a.Name),
								Version = string.IsNullOrEmpty(a.Version) ? "No info" : RemoveInvalidXmlChars(a.Version),
							}
						};

						deviceReportSoftwares.Add(deviceReportSoftware);
					});
				}
				catch (Exception ex)
				{
					_taskManager.Value.WriteError(ex, $"Device ID = {device.ID} Org ID = {device.ItemID}");
				}
			}

			return deviceReportSoftwares;
		}

		/// <summary>
		/// Keeps only characters that `XmlConvert.IsXmlChar` accepts. For example, a name
		/// containing a U+0001 control character comes back without it.
		/// </summary>
		private string RemoveInvalidXmlChars(string text)
		{
			return new string(text.Where(ch => XmlConvert.IsXmlChar(ch)).ToArray());
		}

		/// <summary>
		/// Wraps the software rows into a workbook with one sheet, "DevicesSoftwareReport". Errors
		/// are logged and rethrown the same way as in the missing-updates workbook.
		/// </summary>
		private MemoryStream GenerateSoftwareDevicesReportExcelData(List<SoftwareDeviceReport> deviceReports)
		{
			try
			{
				var devicesSoftwareReportManager = new DevicesSoftwareReportManager(deviceReports, _taskManager);
				var sheetData = devicesSoftwareReportManager.GenerateReportExcelData();

				var generator = new ExcelReportGenerator(new List<ExcelSheetReportData>
				{
					new ExcelSheetReportData
					{
						Name = "DevicesSoftwareReport",
						Columns = sheetData
					}
				});

				return generator.Generate();
			}
			catch (Exception ex)
			{
				throw _taskManager.Value.WriteError(ex);
			}
		}

		/// <summary>
		/// Writes a devices report for the item's devices whose external IP cannot be matched to
		/// their assigned location. File writing and error handling follow the software report.
		/// </summary>
		public ResultObject GenerateUnknownLocationsDevicesReportFile(int itemId, int packageId, string directory, string file)
		{
			ResultObject result = new ResultObject();
			try
			{
				var devices = new List<DeviceInfo>();

				foreach (var d in GetDevicesPaged(itemId, "", "", "", 0, int.MaxValue, false).Items)
				{
					var helper = new DeviceStatusHelper();
					helper.DeserializeDeviceInfo(d.Info);

					// A device counts as known only when its external IP maps to a positive
					// location id equal to its own `OrganizationLocationId`. If the IP maps to
					// location 7 and the device is assigned to 7, it is excluded. A device with no
					// external IP, or one whose IP maps to 0 or to another location, is included.
					bool isUnknownLocation = true;
					var externalIpAddress = helper.ExternalIPAddress();

					if (!string.IsNullOrEmpty(externalIpAddress))
					{
						var locationId = WindowsAgentDataProvider.GetLocationByIPAddress(externalIpAddress);
						if (locationId > 0 && locationId == d.OrganizationLocationId)
						{
							isUnknownLocation = false;
						}
					}

					if (isUnknownLocation)
					{
						devices.Add(d);
					}
				}

				var deviceReports = _windowsAgentService.Value.GetDevicesReport(devices.ToArray(), true).ToList();
				byte[] fileBinaryContent = GenerateDevicesReportExcelData(deviceReports).ToArray();
				
				_filesController.Value.CreateFolder(packageId, directory);

				string reportFilePath = Path.Combine(directory, file);
				_filesController.Value.CreateFile(packageId, reportFilePath);
				_filesController.Value.AppendFileBinaryChunk(packageId, reportFilePath, fileBinaryContent);
				result.IsSuccess = true;
				return result;
			}
			catch (Exception exception)
			{
				_taskManager.Value.StartTask("DEVICES_REPORT", "GenerateUnknownLocationsDevicesReportFile");
				_taskManager.Value.WriteError(exception);
				_taskManager.Value.CompleteTask();
				result.IsSuccess = false;
				result.AddError("DEVICES_REPORT", exception);
				return result;
			}
		}

		#region WinAgent Settings
		/// <summary>
		/// Loads a settings record by id and resolves it against its parent before returning it.
		/// </summary>
		public WinAgentSettings GetWinAgentSettings(int id)
		{
			var result = WindowsAgentDataProvider.Inst.GetWinAgentSettingsById(_systemController, id);

			return PrepareWinAgentSettings(result);
		}

		/// <summary>
		/// The parent is the record named by `ParentId` when one is set. Otherwise an
		/// organization-scoped record (with `ItemId` set) falls back to the system default, and a
		/// record with neither gets a null parent.
		/// </summary>
		private WinAgentSettings PrepareWinAgentSettings(WinAgentSettings result)
		{
			var parent = result.ParentId.HasValue ?
				WindowsAgentDataProvider.Inst.GetWinAgentSettingsById(_systemController, result.ParentId.Value) :
				result.ItemId.HasValue ? WindowsAgentDataProvider.Inst.GetWinAgentSettingsDefault(_systemController) : null;

			result.ApplyParent(parent);
			return result;
		}

		public WinAgentSettings GetWinAgentSettingsDefault()
		{
			return WindowsAgentDataProvider.Inst.GetWinAgentSettingsDefault(_systemController);
		}

		/// <summary>
		/// For organization-scoped settings, this first refreshes the Log Analytics primary key and
		/// the event log setup from the chosen workspace, and fills the site key from the site id.
		/// It then merges the record with its parent for saving and returns the provider's result.
		/// </summary>
		public int CreateOrUpdateWinAgentSettings(WinAgentSettings settings)
		{
			if (settings.ItemId != null)
			{
				// The workspace list is fetched lazily, so no Azure call is made when neither the
				// new nor the stored record names a workspace.
				var workspaces = new Lazy<AzureOMSWorkspace[]>(() => _azureSubscriptionsController.Value.GetAzureOMSWorkspaces(settings.ItemId.Value));

				var workspace = !string.IsNullOrEmpty(settings[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue) ?
					workspaces.Value?.FirstOrDefault(o => o.CustomerId == settings[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue) : null;

				// `currentWorkspace` is the workspace named by the record as stored now, or null
				// for a new record (`Id` 0). Both lookups take their element from the same lazily
				// loaded array, so the reference comparison below tells whether the workspace
				// changed.
				var currentWorkspace = settings.Id == 0 ? null : new[]
				{
					WindowsAgentDataProvider.Inst.GetWinAgentSettingsById(_systemController, settings.Id)[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue
				}.Where(o => !string.IsNullOrEmpty(o)).Select(o => workspaces.Value?.FirstOrDefault(o1 => o1.CustomerId == o)).FirstOrDefault();

				// Clearing the workspace id also clears the stored primary key, because a null
				// workspace writes null here.
				settings[WinAgentSettingsKey.LogAnalyticsPrimaryKey].StringValue = workspace == null ? null : _azureSubscriptionsController.Value
					.GetAzureOmsWorkspaceSharedKeys(settings.ItemId.Value, workspace.GroupName, workspace.Name).PrimarySharedKey;

				// Event log collection is switched off on the workspace being left before it is
				// switched on for the selected one. When the workspace is unchanged, it is only
				// switched on again.
				if (workspace != currentWorkspace && currentWorkspace != null)
					_azureSubscriptionsController.Value.SetupAzureOmsWorkspaceEventLog(settings.ItemId.Value, currentWorkspace.GroupName, currentWorkspace.Name, "CYNEDEX Autopilot", false);
				if (workspace != null)
					_azureSubscriptionsController.Value.SetupAzureOmsWorkspaceEventLog(settings.ItemId.Value, workspace.GroupName, workspace.Name, "CYNEDEX Autopilot", true);

				if (!string.IsNullOrEmpty(settings[WinAgentSettingsKey.SetupBelnetiaSiteId].StringValue))
					settings[WinAgentSettingsKey.SetupBelnetiaKey].StringValue = _belnetiaController.Value
						.GetBelnetiaGSMSite(WindowsAgentDataProvider.Inst.GetPackageIdByItemId(settings.ItemId.Value), settings[WinAgentSettingsKey.SetupBelnetiaSiteId].StringValue).AccountKeyCode;
			}

			// Import-type settings never use their stated parent. The parent goes through
			// `GetWinAgentSettings`, so it already carries its own resolved ancestors. When no
			// parent is found, organization-scoped settings fall back to the system default.
			var parent = settings.ParentId.HasValue && settings.Type != WinAgentSettingsType.Import ?
						GetWinAgentSettings(settings.ParentId.Value) : null;
			if (parent == null)
			{
				if (settings.ItemId != null)
				{
					parent = WindowsAgentDataProvider.Inst.GetWinAgentSettingsDefault(_systemController);
				}
			}

			settings.ApplyParentForSaving(parent);
			var result = WindowsAgentDataProvider.Inst.CreateOrUpdateWinAgentSettings(_systemController, settings);

			return result;
		}

		public DataTable GetWinAgentSettingsDataSource(int? itemId)
		{
			return WindowsAgentDataProvider.Inst.GetWinAgentSettingsDataSource(itemId);
		}

		public void DeleteWinAgentSettings(int id)
		{
			WindowsAgentDataProvider.Inst.DeleteWinAgentSettings(_systemController, id);
		}

		public void ResetWinAgentSettings(int itemId, int settingId)
		{
			WindowsAgentDataProvider.Inst.ResetWinAgentSettings(itemId, settingId);
		}

		public void SetDeviceWinAgentSettings(int deviceId, int? settingId)
		{
			WindowsAgentDataProvider.Inst.SetDeviceWinAgentSettings(deviceId, settingId);
		}

		/// <summary>
		/// Resolves settings for a device by looking up the device's organization, assigned setting
		/// id, and stored device type.
		/// </summary>
		public WinAgentSettings GetWinAgentSettingsByDeviceGuid(Guid deviceGuid)
		{
			var device = GetDevice(deviceGuid, false);

			return _windowsAgentService.Value.GetWinAgentSettingsBySettingId(device.ItemID, device.SettingId, device.DeviceType);
		}

		/// <summary>
		/// Like the lookup by device GUID, but uses the caller's device type instead of the stored
		/// one.
		/// </summary>
		public WinAgentSettings GetWinAgentSettingsByDeviceGuidType(Guid deviceGuid, Core.Common.Providers.Base.WinAgent.DeviceType deviceType)
		{
			var device = GetDevice(deviceGuid, false);

			return _windowsAgentService.Value.GetWinAgentSettingsBySettingId(device.ItemID, device.SettingId, deviceType);
		}

		[Obsolete]
		public WinAgentSettings GetWinAgentSettingsByItemId(int itemId, Core.Common.Providers.Base.WinAgent.DeviceType deviceType)
		{
			return _windowsAgentService.Value.GetWinAgentSettingsBySettingId(itemId, null, deviceType);
		}

		/// <summary>
		/// Any exception is logged with the item, setting id and device type inside its own task,
		/// then rethrown unchanged. The inner empty catch keeps a logging failure from hiding the
		/// original exception. The finally block closes the task in every case.
		/// </summary>
		public OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, int? settingId, Core.Common.Providers.Base.WinAgent.DeviceType deviceType)
		{
			try
			{
				return _windowsAgentService.Value.GetWinAgentSettingsBySettingId(itemId, settingId, deviceType)
				.GetOrgDeviceSettings(WindowsAgentDataProvider.Inst.GetDriveMappingProvider(itemId));
			}
			catch (Exception ex)
			{
				_taskManager.Value.StartTask("WINDOWS_AGENT", "GetOrganizationDeviceSettingsBySettingId");
				try
				{
					try
					{
						_taskManager.Value.Write($"ItemId: {itemId}, SettingId: {settingId}, DeviceType: {deviceType}");
						_taskManager.Value.WriteError(ex);
					}
					catch { }
				}
				finally
				{
					_taskManager.Value.CompleteTask();
				}

				throw;
			}
		}

		[Obsolete]
		public OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin(Core.Common.Providers.Base.WinAgent.DeviceType deviceType, string login)
		{
			FullExchangeAccount exchangeAccount = _exchangeServerController.Value.GetSharedFoldersUserByAccountName(login);
			// The organization comes from the shared-folders account's `ItemID`. Its drive mapping
			// provider is read for that same organization.
			return GetWinAgentSettingsByItemId(exchangeAccount.ItemID, deviceType).GetOrgDeviceSettings(WindowsAgentDataProvider.Inst.GetDriveMappingProvider(exchangeAccount.ItemID));
		}

		/// <summary>
		/// Settings come from the device's own organization. The drive mapping and remote app
		/// folder values may then be replaced by those of the current user's organization.
		/// </summary>
		public OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid(Guid deviceGuid)
		{	
			var settings = GetWinAgentSettingsByDeviceGuid(deviceGuid).GetOrgDeviceSettings(WindowsAgentDataProvider.Inst.GetDriveMappingProvider(deviceGuid));
			SetUserDeviceSettings(deviceGuid, settings);
			return settings;
		}

		/// <summary>
		/// Runs only when the device has a current user whose account belongs to a different
		/// organization than the device. In that case, the four drive mapping and remote app folder
		/// values are copied from the user's organization settings. Failures are logged and leave
		/// the device organization's values in place.
		/// </summary>
		private void SetUserDeviceSettings(Guid deviceGuid, OrganizationDeviceSettings settings)
		{
			try
			{
				var device = GetDevice(deviceGuid, false);

				if (device.CurrentUserId <= 0)
				{
					return;
				}

				var account = _exchangeServerController.Value.GetAccountById(device.CurrentUserId);
				if (account == null || account.ItemId == device.ItemID)
				{
					return;
				}

				var userSettings = _windowsAgentService.Value.GetWinAgentSettingsBySettingId(account.ItemId, null, device.DeviceType)
					.GetOrgDeviceSettings(WindowsAgentDataProvider.Inst.GetDriveMappingProvider(account.ItemId));

				settings.DriveMappingEnabled = userSettings.DriveMappingEnabled;
				settings.DriveMappingProvider = userSettings.DriveMappingProvider;
				settings.RemoteAppFolderEnabled = userSettings.RemoteAppFolderEnabled;
				settings.RemoteAppFolderName = userSettings.RemoteAppFolderName;
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex, "Can't get User Device Settings");
			}
		}
		#endregion
	}
}
