/*
 * Builds rows for a Windows agent device report and supplies the rules behind them: agent settings
 * resolved with parent inheritance, pending-update and OS-servicing status, update-management
 * drift, Defender counts and DEX scores. GetDevicesReport sorts devices by organization and,
 * optionally, location. It emits a bold subtotal row whenever the group changes, and it enriches
 * each device by calling the settings, update-status, drift and Defender helpers in this class.
 * The OS-servicing check compares a device's caption and build against a catalog read from the
 * OperationSystems table. The same check also drives a bulk refresh that writes only changed
 * flags, in batches. Each method that touches the database creates its own context from the
 * factory and disposes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helper;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.HostedSolution;
using NodaTime;
using Microsoft.EntityFrameworkCore;
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Services
{
	/// <summary>
	/// Controllers wrapped in Defer are reached through .Value only at the point a method needs
	/// them; the remaining dependencies are used directly.
	/// </summary>
	public class WindowsAgentService : IWindowsAgentService
	{
		/// <summary>
		/// Placeholder text shown in geolocation cells when a value is missing, blank or marked as
		/// not existing.
		/// </summary>
		private const string NoInfoString = "Not Available";

		private readonly Defer<IOrganizationController> _organizationController;
		private readonly IDbContextFactory _dbContextFactory;
		private readonly SecurityContext _securityContext;
		private readonly Defer<IServerController> _serverController;
		private readonly WindowsAgentDataProvider _windowsAgentDataProvider;
		private readonly Defer<ISystemController> _systemController;
		private readonly ITaskManager _taskManager;
		private readonly IMemoryCache _memoryCache;
		private readonly IClock _clock;
		private readonly Defer<IPasswordsController> _passwordsController;

		public WindowsAgentService(SecurityContext securityContext, ITaskManager taskManager,
			Defer<IOrganizationController> organizationController, Defer<ISystemController> systemController,
			Defer<IServerController> serverController, WindowsAgentDataProvider windowsAgentDataProvider, IMemoryCache memoryCache,
			IDbContextFactory dbContextFactory, IClock clock,
			Defer<IPasswordsController> passwordsController)
		{
			_systemController = systemController;
			_organizationController = organizationController;
			_securityContext = securityContext;
			_taskManager = taskManager;
			_serverController = serverController;
			_windowsAgentDataProvider = windowsAgentDataProvider;
			_memoryCache = memoryCache;
			_dbContextFactory = dbContextFactory;
			_clock = clock;
			_passwordsController = passwordsController;
		}

		/// <summary>
		/// Delegates to the passwords controller. GetDevicesReport takes the returned set as
		/// devicesWithBitLockerKeys to fill the BitLockerKeySaved column.
		/// </summary>
		public HashSet<int> GetDeviceIdsWithSavedBitLockerKeys(int[] deviceIds)
		{
			return _passwordsController.Value.GetDeviceIdsWithSavedBitLockerKeys(deviceIds);
		}

		/// <summary>
		/// Mutates its input: it writes OrganizationLocationName onto the passed DeviceInfo
		/// objects. It also edits the deserialized report info before storing it on each row. The
		/// returned list mixes device rows with subtotal rows, which carry only an OrganizationName
		/// that starts with "_bold:".
		/// </summary>
		public IEnumerable<DeviceReportBase> GetDevicesReport(DeviceInfo[] devices, HashSet<int> devicesWithBitLockerKeys, bool showDriveInfo = true,
			bool hideTpm = false, bool groupByLocation = true)
		{
			var devicesReport = new List<DeviceReportBase>();

			// This deferred query is enumerated twice, once to collect the distinct ids and once
			// to assign names, so both passes see the same filter of positive location ids.
			var devicesWithValidOrgLocationId = devices.Where(d => d.OrganizationLocationId != null && d.OrganizationLocationId.Value > 0);

			var organizationLocationIds = devicesWithValidOrgLocationId.Select(x => x.OrganizationLocationId!.Value).Distinct().ToList();
			var organizationLocations = new List<OrganizationLocation>();
			// Each distinct location is fetched once. Ids that return null are dropped, so devices
			// with those ids keep whatever OrganizationLocationName they already had.
			foreach (var id in organizationLocationIds)
			{
				var loc = _organizationController.Value.GetOrganizationLocationFast(id);
				if (loc != null) organizationLocations.Add(loc);
			}

			foreach (var d in devicesWithValidOrgLocationId)
			{
				var location = organizationLocations.FirstOrDefault(x => x.Id == d.OrganizationLocationId!.Value);
				if (location != null)
				{
					// The name written here feeds both the ThenBy ordering below and the
					// LocationName column of the row.
					d.OrganizationLocationName = location.LocationName;
				}
			}

			// The subtotal logic in the loop depends on this order. A new subtotal row is emitted
			// every time the organization or location changes from the previous device, so
			// unsorted input would split one group into several subtotals.
			var query = devices
				.OrderBy(d => d.OrganizationName);

			if (groupByLocation)
			{
				// Null location names sort as the empty string, so devices without a location come
				// before the named locations inside each organization.
				query = query.ThenBy(d => d.OrganizationLocationName ?? string.Empty);
			}

			// Read once for the whole report; when it is false, the per-device geolocation lookup
			// is skipped entirely.
			var ipGeolocationApiCheck = _serverController.Value.CheckIfIpGeolocationAPIEnabled();

			// DEX values for every device come from a single no-tracking query keyed by device id.
			// Devices with no matching row simply get no DexScore section.
			var dexDeviceIds = devices.Select(d => d.ID).ToList();
			using var dexDbContext = _dbContextFactory.Create();
			var dexRows = dexDbContext.DeviceInfo.AsNoTracking()
				.Where(d => dexDeviceIds.Contains(d.Id))
				.Select(d => new
				{
					d.Id,
					d.DexScoreOverall,
					d.DexBand,
					d.DexReasons,
					d.DexGeneratedUtc
				})
				.ToList();
			var dexByDeviceId = dexRows.ToDictionary(x => x.Id, x => (x.DexScoreOverall, x.DexBand, x.DexReasons, x.DexGeneratedUtc));

			// Running group state. The previous organization and location stay null until the
			// first device with non-empty Info seeds them.
			string? prevOrgName = null;
			OrganizationLocation? prevLocation = null;
			var orgDevicesCounter = 0;
			var locationDevicesCounter = 0;
			var totalDevicesCounter = 0;

			foreach (var d in query)
			{
				try
				{
					// Devices without Info are skipped before any counter is touched, so they
					// appear in no subtotal and not in the total.
					if (string.IsNullOrEmpty(d.Info)) continue;

					var orgLocation = new OrganizationLocation { Id = d.OrganizationLocationId ?? 0, LocationName = d.OrganizationLocationName ?? string.Empty };

					// Seeding from the first counted device means no subtotal is emitted before
					// that device's own row.
					prevLocation ??= orgLocation;
					prevOrgName ??= d.OrganizationName;

					// An organization change closes the location subtotal first and then the
					// organization subtotal. For example, devices A/L1, A/L1, B/L2 give: two A
					// rows, "Devices with Location 'L1': 2", "Devices in 'A': 2", then the B row.
					if (prevOrgName != d.OrganizationName)
					{
						if (groupByLocation)
						{
							devicesReport.Add(new DeviceReportBase { OrganizationName = SubTotalLocation(prevLocation.LocationName, locationDevicesCounter) });

							prevLocation = orgLocation;
							locationDevicesCounter = 0;
						}

						devicesReport.Add(new DeviceReportBase { OrganizationName = SubTotalOrg(prevOrgName, orgDevicesCounter) });

						prevOrgName = d.OrganizationName;
						orgDevicesCounter = 0;
					}
					else if (groupByLocation && prevLocation.Id != orgLocation.Id)
					{
						// Within the same organization, groups are split by location Id, and the
						// subtotal reuses the previous location's name.
						devicesReport.Add(new DeviceReportBase { OrganizationName = SubTotalLocation(prevLocation.LocationName, locationDevicesCounter) });

						prevLocation = orgLocation;
						locationDevicesCounter = 0;
					}

					// Counting happens before deserialization. A device whose Info fails to parse
					// or parses to null, or that throws later in the loop, still counts in its
					// subtotals but gets no row.
					locationDevicesCounter++;
					orgDevicesCounter++;
					totalDevicesCounter++;

					DeviceReportInfo? deviceReportInfo;

					try
					{
						// With NullValueHandling.Ignore, explicit JSON nulls leave the properties
						// at their default values instead of overwriting them.
						deviceReportInfo = JsonConvert.DeserializeObject<DeviceReportInfo>(d.Info, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
					}
					catch (Exception e)
					{
						_taskManager.WriteWarning($"Can't deserialize {d.Name} ({d.ID}) device info: {d.Info} ||| Error: {e.Message}; {e.InnerException?.Message}; {e.StackTrace}");
						continue;
					}

					// A JSON literal null deserializes without error to a null object, which is
					// handled here separately from a parse failure.
					if (deviceReportInfo == null)
					{
						_taskManager.Write($"{d.Name} ({d.ID}) device info is empty.");
						continue;
					}

					// The three-argument overload falls back to the global settings for the device
					// type when no specific settings are found. Each call goes to the data
					// provider, once per device.
					var settings = GetWinAgentSettingsBySettingId(d.ItemID, d.SettingId, d.DeviceType);
					// Opens a separate database context per device and returns null when the
					// device has no Defender record.
					var defenderStats = GetDeviceDefenderStats(d.ID);

					// UnsignedDrivers lists the comma-joined names of unsigned drivers, or shows
					// "Ok". BitLockerEnabled is "Yes" when any logical disk reports BitLocker.
					// BitLockerKeySaved is "Yes" only when a BitLocker-enabled disk with a
					// DeviceId exists and the device id is also in devicesWithBitLockerKeys.
					// IntuneMembership is "True" or "False".
					var deviceInfoRow = new DeviceReportBase
					{
						Id = d.ID,
						OrganizationName = d.OrganizationName,
						CustomerName = d.UserName,
						DeviceName = d.Name,
						UpTime = d.UpTime?.ToString("dd\\.hh\\:mm\\:ss", CultureInfo.InvariantCulture) ?? string.Empty,
						DeviceLastContact = d.LastHeartbeat.ToString(CultureInfo.InvariantCulture),
						Users = d.DeviceUser,
						AgentVersion = deviceReportInfo?.SystemInfo?.Software?.GetAgentVersion(),
						TssInstalled = deviceReportInfo?.SystemInfo?.Software?.IsTssInstalled(),
						TspInstalled = deviceReportInfo?.SystemInfo?.Software?.IsTspInstalled(),
						O365Installed = deviceReportInfo?.SystemInfo?.Software?.IsO365Installed(),
						OldOfficeInstalled = deviceReportInfo?.SystemInfo?.Software?.IsOldOfficeInstalled(),
						LogAnaliticsInstalled = deviceReportInfo?.SystemInfo?.Software?.IsLogAnaliticsInstalled(),
						PurviewInformationProtectionInstalled = deviceReportInfo?.SystemInfo?.Software?.IsPurviewInformationProtectionInstalled(),
						ChromeInstalled = deviceReportInfo?.SystemInfo?.Software?.IsChromeInstalled(),
						TeamsInstalled = deviceReportInfo?.SystemInfo?.Software?.IsTeamsInstalled(),
						AdobeAcrobatInstalled = deviceReportInfo?.SystemInfo?.Software?.IsAdobeAcrobatInstalled(),
						DeviceReportInfo = deviceReportInfo,
						SettingName = d.SettingName,
						UnsignedDrivers = (deviceReportInfo?.SystemInfo?.Drivers?.Drivers?.Any(o => !o.IsSigned) ?? false)
							? string.Join(", ", deviceReportInfo?.SystemInfo?.Drivers?.Drivers?.Where(o => !o.IsSigned).Select(o => o.DeviceName) ?? Array.Empty<string>())
							: "Ok",
						IntuneMembership = (d.IntuneCompliantStatus != IntuneCompliantStatus.NotAvailable).ToString(),
						IntuneComplainceStatus = d.IntuneCompliantStatus == IntuneCompliantStatus.NotAvailable ? null : d.IntuneCompliantStatus == IntuneCompliantStatus.Compliant ? "Compliant" : "Not Compliant",
						ExcludeFromIntuneCompliance = d.ExcludeFromIntuneCompliance ? "Yes" : "No",
						ExclusionReason = d.ExclusionReason ?? string.Empty,
						IoTName = d.IoTName,
						FirewallStatus = deviceReportInfo?.SystemInfo?.Firewall?.GetFirewallStatus(),
						LocationName = d.OrganizationLocationName ?? string.Empty,
						FriendlyName = string.IsNullOrWhiteSpace(d.FriendlyName) ? string.Empty : d.FriendlyName,
						DefenderCriticalityLevel = defenderStats != null ? defenderStats.CriticalityLevel.ToString() : null,
						DefenderExposureLevel = defenderStats?.ExposureLevel,
						DefenderRecommendationsCount = defenderStats?.RecommendationsCount ?? 0,
						DefenderWeaknessesCount = defenderStats?.WeaknessesCount ?? 0,
						BitLockerEnabled = deviceReportInfo?.SystemInfo?.DisksLogical?.Disks?.Any(d => d.IsBitlockerEnabled) ?? false ? "Yes" : "No",
						MigrationStatus = d.AzureAdMigrationStatus.ToString()!,
						MigrationStatusMessage = d.AzureAdMigrationStatusDescription ?? string.Empty,
						BitLockerKeySaved = deviceReportInfo?.SystemInfo?.DisksLogical?.Disks?.Where(d => d.IsBitlockerEnabled && !string.IsNullOrEmpty(d.DeviceId))?.ToList() is { Count: > 0 } &&
											devicesWithBitLockerKeys.Contains(d.ID)
							? "Yes"
							: "No"
					};

					// WsusServerInfo holds the result of comparing the reported WSUS server with
					// the template URL. GetUpdateManagementDrift reads a null result as a
					// different server, and reads the "isn't installed" text as meaning no
					// template server.
					var wsusServerUrl = settings[WinAgentSettingsKey.WsusServerUrl].StringValue;
					deviceInfoRow.WsusServerInfo = deviceReportInfo?.SystemInfo?.WsusServer?.GetWsusServerInfo(wsusServerUrl);

					// Cloud-Managed Updates fields — derived from the device's own reported registry
					// state against the assigned template's CloudUpdate* keys.
					var templateMode = settings[WinAgentSettingsKey.CloudUpdateMode].Get<CloudUpdateModeEnum>();
					// The effective mode combines the template mode, the device's cloud-update
					// readiness and the configured fallback. When no CloudUpdateSettings exist,
					// the fallback defaults to WSUS.
					var effectiveTemplateMode = CloudUpdateModeResolver.GetEffectiveMode(templateMode, d.CloudUpdateReadiness, settings[WinAgentSettingsKey.CloudUpdateSettings].Get<CloudUpdateSettings>()?.FallbackMode ?? CloudUpdateFallbackModeEnum.Wsus);
					// A ring counts as assigned only when the effective mode is WUfB and the
					// template holds a non-empty ring object id.
					var updateRingAssigned = effectiveTemplateMode == CloudUpdateModeEnum.Wufb && !string.IsNullOrEmpty(settings[WinAgentSettingsKey.AzureWindowsUpdateRingObjectId].StringValue);
					// The CloudUpdateMode column shows the template's mode, while the drift and
					// SLA logic below use the effective mode.
					deviceInfoRow.CloudUpdateMode = templateMode.ToString();
					deviceInfoRow.UpdateRingAssigned = updateRingAssigned ? "Yes" : "No";
					// Formatted with the invariant culture's general pattern, so the text does not
					// depend on the server's locale.
					deviceInfoRow.IntuneLastCheckIn = d.IntuneLastSyncUtc.HasValue ? d.IntuneLastSyncUtc.Value.ToString("G", CultureInfo.InvariantCulture) : string.Empty;
					deviceInfoRow.UpdateManagementDrift = GetUpdateManagementDrift(
						effectiveTemplateMode,
						d.CloudUpdateTransitionStatus,
						d.CloudUpdateTransitionError,
						deviceReportInfo?.SystemInfo?.WsusServer?.IsWsusServerUsed,
						deviceInfoRow.WsusServerInfo,
						updateRingAssigned,
						ParseNullableBool(deviceReportInfo?.SystemInfo?.System?.WuPolicyGpoManaged),
						ParseNullableBool(deviceReportInfo?.SystemInfo?.System?.LegacyWindowsUpdatePolicyPresent));

					// When the patch-management setting or its SLA value is missing, the base SLA
					// is 30 days. CloudUpdateSlaRules then adjusts it for the effective mode.
					var patchSlaDays = settings[WinAgentSettingsKey.WindowsPatchManagement]?.Get<WindowsPatchManagement>()?.SLAForNumberOfDays ?? 30;
					var updateStatus = GetUpdatesStatus(deviceReportInfo?.SystemInfo, CloudUpdateSlaRules.GetCriticalUpdateSlaDays(patchSlaDays, effectiveTemplateMode, settings[WinAgentSettingsKey.CloudUpdateSettings].Get<CloudUpdateSettings>()));

					deviceInfoRow.UpdatesStatus = UpdatesStatusToString(updateStatus);

					if (deviceInfoRow.DeviceReportInfo!.SystemInfo!.OperatingSystem != null)
					{
						// A null status means GetUpdatesStatus failed, and that case is marked the
						// same way as end of servicing: the build number gets the
						// ExcelReportGenerator.Red prefix.
						var unsupportedOsPrefix = updateStatus == null || ((DeviceMissingUpdatesStatus)updateStatus).HasFlag(DeviceMissingUpdatesStatus.EndOfServicing) ? ExcelReportGenerator.Red : string.Empty;
						deviceInfoRow.DeviceReportInfo!.SystemInfo!.OperatingSystem!.BuildNumber = unsupportedOsPrefix + deviceInfoRow.DeviceReportInfo!.SystemInfo!.OperatingSystem!.BuildNumber;
						// Only the exact text "windows is not activated", compared
						// case-insensitively, becomes NOT ACTIVATED. A null or any other value
						// shows ACTIVATED.
						deviceInfoRow.DeviceReportInfo!.SystemInfo!.OperatingSystem!.WindowsActivationStatus = deviceInfoRow.DeviceReportInfo!.SystemInfo!.OperatingSystem!.WindowsActivationStatus?.ToLower() == "windows is not activated" ? "NOT ACTIVATED" : "ACTIVATED";
					}

					// Formatted with the current culture's "G" pattern, unlike the invariant
					// formats used for the other dates in the row.
					deviceInfoRow.LastWindowsUpdateDate = GetLastWindowsUpdateDate(deviceReportInfo?.SystemInfo?.Updates);

					// When the device reported no Windows Update settings, an empty formatted
					// object is used so the row always has one.
					deviceInfoRow.WindowsUpdateSettings = deviceReportInfo?.SystemInfo?.WindowsUpdateSettings == null ? new DeviceReportWindowsUpdateSettingsFormatted() : new DeviceReportWindowsUpdateSettingsFormatted(deviceReportInfo.SystemInfo.WindowsUpdateSettings);

					if (hideTpm)
					{
						// Removing TPM data from the deserialized object is what hides it from
						// everything that later reads DeviceReportInfo.
						deviceInfoRow.DeviceReportInfo.SystemInfo.Tpm = null;
					}

					if (!showDriveInfo)
					{
						// Drive sections are replaced with empty objects rather than nulled, so
						// consumers still find the sections, just without disks.
						deviceInfoRow.DeviceReportInfo.SystemInfo.DisksLogical = new DeviceReportLogicalDisks();
						deviceInfoRow.DeviceReportInfo.SystemInfo.DisksPhysical = new DeviceReportPhysicalDisks();
					}
					else
					{
						// Blank physical-disk statuses are shown as "No info".
						deviceInfoRow.DeviceReportInfo.SystemInfo.DisksPhysical!.Disks!.ForEach(d =>
						{
							if (string.IsNullOrEmpty(d.Status))
							{
								d.Status = "No info";
							}
						});
					}

					if (deviceInfoRow.DeviceReportInfo.SystemInfo != null)
					{
						// The antivirus section is created when absent so the Defender machine id
						// from the DeviceInfo record always has a place to go.
						deviceInfoRow.DeviceReportInfo.SystemInfo.Antivirus ??= new DeviceReportAntivirus();
						deviceInfoRow.DeviceReportInfo.SystemInfo.Antivirus.MsDefenderId = d.MsDefenderId?.ToString();

						if (dexByDeviceId.TryGetValue(d.ID, out var dex))
						{
							deviceInfoRow.DeviceReportInfo.SystemInfo.DexScore ??= new DeviceReportDexScore();
							var dexRow = deviceInfoRow.DeviceReportInfo.SystemInfo.DexScore;
							dexRow.Overall = dex.DexScoreOverall;
							// The integer columns are cast to the DeviceHealth enums and rendered
							// by name. Null columns stay null.
							dexRow.Band = dex.DexBand.HasValue ? ((TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth.DexBand)dex.DexBand.Value).ToString() : null;
							dexRow.Reasons = dex.DexReasons.HasValue ? ((TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth.DexReason)dex.DexReasons.Value).ToString() : null;
							// The "u" format gives a sortable universal date-time string.
							dexRow.GeneratedUtc = dex.DexGeneratedUtc?.ToString("u", CultureInfo.InvariantCulture);
						}
					}

					// Geolocation errors are logged and swallowed here, so a lookup failure leaves
					// the row without geolocation but still in the report.
					if (ipGeolocationApiCheck)
					{
						try
						{
							// The external IP is read from the raw Info JSON, not from the
							// deserialized report object.
							var helper = new ESDeviceInfoHelper(d.Info);

							var ip = helper.GetExternalIpAddress();
							var ipGeolocationData = _serverController.Value.GetIpGeolocationDataFromDb(ip);

							if (ipGeolocationData != null)
							{
								// Blank values become "Not Available". The country shows only when
								// LocationExists is true, latitude and longitude fall back when
								// null, and an empty domain list becomes "No Domains".
								deviceInfoRow.GeolocationData = new DeviceReportBaseGeolocationData
								{
									LocationFullText = ipGeolocationData.LocationFullText,
									LocationCountry = ipGeolocationData.LocationExists ? ipGeolocationData.LocationCountry : NoInfoString,
									LocationRegion = FormatGeolocationStringValue(ipGeolocationData.LocationRegion),
									LocationCity = FormatGeolocationStringValue(ipGeolocationData.LocationCity),
									LocationLatitude = ipGeolocationData.LocationLatitude == null ? NoInfoString : ipGeolocationData.LocationLatitude.ToString(),
									LocationLongitude = ipGeolocationData.LocationLongitude == null ? NoInfoString : ipGeolocationData.LocationLongitude.ToString(),
									LocationPostalCode = FormatGeolocationStringValue(ipGeolocationData.LocationPostalCode),
									LocationTimezone = FormatGeolocationStringValue(ipGeolocationData.LocationTimezone),
									Domains = !string.IsNullOrWhiteSpace(ipGeolocationData.Domains) ? ipGeolocationData.Domains : "No Domains",
									AsAsn = FormatGeolocationStringValue(ipGeolocationData.AsAsn),
									AsName = FormatGeolocationStringValue(ipGeolocationData.AsName),
									AsRoute = FormatGeolocationStringValue(ipGeolocationData.AsRoute),
									AsDomain = FormatGeolocationStringValue(ipGeolocationData.AsDomain),
									AsType = FormatGeolocationStringValue(ipGeolocationData.AsType),
									Isp = FormatGeolocationStringValue(ipGeolocationData.Isp),
									ConnectionType = FormatGeolocationStringValue(ipGeolocationData.ConnectionType)
								};
							}
						}
						catch (Exception exception)
						{
							_taskManager.WriteError(exception, $"Can't get geolocation data for {d.Name} ({d.ID}). ");
						}
					}

					// The row is added only after all enrichment succeeds. An exception before
					// this point goes to the outer catch, and the device ends up counted but
					// missing from the rows.
					devicesReport.Add(deviceInfoRow);
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex, $"Can't add {d.Name} ({d.ID}) to the report. ");
				}
			}

			// The final groups are closed after the loop. When no device was counted, prevLocation
			// is null and the text reads "Devices without specifying Location: 0".
			if (groupByLocation)
			{
				devicesReport.Add(new DeviceReportBase { OrganizationName = SubTotalLocation(prevLocation?.LocationName, locationDevicesCounter) });
			}

			// If no device was counted, prevOrgName is still null and interpolates as empty,
			// giving "Devices in '': 0".
			devicesReport.Add(new DeviceReportBase { OrganizationName = SubTotalOrg(prevOrgName, orgDevicesCounter) });
			devicesReport.Add(new DeviceReportBase { OrganizationName = $"_bold:Total Devices: {totalDevicesCounter}"});

			return devicesReport;
		}

		public IEnumerable<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId)
		{
			// Access to the item is checked before any device data is read.
			_securityContext.CheckAccess(itemId);

			var deviceUsers = _windowsAgentDataProvider.GetDeviceUsers(deviceId, itemId);

			return deviceUsers;
		}

		public WinAgentSettings? GetWinAgentSettingsBySettingId(int itemId, int settingId)
		{
			// A setting with a ParentId inherits from that parent. One with only an ItemId
			// inherits from the global default. One with neither is treated as global and gets no
			// parent. ApplyParent merges the parent into the loaded setting.
			var currentSettings = _windowsAgentDataProvider.GetWinAgentSettingsById(_systemController, settingId);

			// Specific ItemId or global
			var parentSettings = currentSettings?.ParentId != null
				? _windowsAgentDataProvider.GetWinAgentSettingsById(_systemController, currentSettings.ParentId.Value)
				: currentSettings?.ItemId != null
					? _windowsAgentDataProvider.GetWinAgentSettingsDefault(_systemController)
					: null;

			if (currentSettings != null && parentSettings != null)
			{
				currentSettings.ApplyParent(parentSettings);
			}

			return currentSettings;
		}

		public WinAgentSettings? GetWinAgentSettingsBySettingId(int itemId, int? settingId, DeviceType deviceType)
		{
			// Without a settingId, the settings are chosen by item and device type; with one, they
			// are loaded by id. Parent resolution then follows the same rules as the two-argument
			// overload.
			var currentSettings = settingId == null
				? _windowsAgentDataProvider.GetWinAgentSettingsByDeviceType(_systemController, itemId, deviceType)
				: _windowsAgentDataProvider.GetWinAgentSettingsById(_systemController, settingId.Value);

			var parentSettings = currentSettings?.ParentId != null
				? _windowsAgentDataProvider.GetWinAgentSettingsById(_systemController, currentSettings.ParentId.Value)
				: currentSettings?.ItemId != null
					? _windowsAgentDataProvider.GetWinAgentSettingsDefault(_systemController)
					: null;

			if (currentSettings != null && parentSettings != null)
			{
				currentSettings.ApplyParent(parentSettings);
			}

			// When nothing was found, the global settings for the device type are used, with a
			// null item.
			currentSettings ??= _windowsAgentDataProvider.GetWinAgentSettingsByDeviceType(_systemController, null, deviceType);

			return currentSettings;
		}

		/// <summary>
		/// Example: ("HQ", 3) returns "_bold:Devices with Location 'HQ': 3". A null or empty name
		/// returns the "without specifying Location" text.
		/// </summary>
		public static string SubTotalLocation(string? locationName, int locationDevicesCount)
		{
			if (string.IsNullOrEmpty(locationName))
			{
				return $"_bold:Devices without specifying Location: {locationDevicesCount}";
			}

			return $"_bold:Devices with Location '{locationName}': {locationDevicesCount}";
		}

		public static string SubTotalOrg(string orgName, int orgDevicesCount) => $"_bold:Devices in '{orgName}': {orgDevicesCount}";

		/// <summary>
		/// Pending updates are gathered from the critical, security, service-pack and rollup lists
		/// plus the non-optional general updates, leaving out the agent's time-out placeholder
		/// entry. A null info or null Updates throws inside the try, and the method then returns
		/// null instead of a status.
		/// </summary>
		public DeviceMissingUpdatesStatus? GetUpdatesStatus(DeviceReportSystemInfo? info, int? criticalUpdateSlaDays)
		{
			var result = DeviceMissingUpdatesStatus.None;

			try
			{
				var updates = (info?.Updates?.CriticalUpdates ?? new List<DeviceReportUpdate>())
					.Concat(info!.Updates!.SecurityUpdates)
					.Concat(info.Updates.ServicePacks)
					.Concat(info.Updates.UpdateRollups)
					.Concat(info.Updates.Updates.Where(x => x.IsOptional == false))
					.Where(x => !string.Equals(x.Title ?? string.Empty, "Time-out on getting updates by Agent", StringComparison.OrdinalIgnoreCase))
					.ToArray();

				// Example: with a 7-day SLA, an update whose deployment change time was 10 days
				// ago gives change time + 7 days earlier than now, so MissingCriticalUpdates is
				// set.
				if (criticalUpdateSlaDays != null && Array.Exists(updates, x => x.LastDeploymentChangeTime.AddDays(criticalUpdateSlaDays.Value) < _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime)) // Change time is UTC
				{
					result |= DeviceMissingUpdatesStatus.MissingCriticalUpdates;
				}

				if (info.OperatingSystem != null)
				{
					// Each call opens its own context and reloads the OS catalog to check
					// servicing.
					if (!IsDeviceOperationSystemMeetSla(info.OperatingSystem.Caption, info.OperatingSystem.BuildNumber))
					{
						result |= DeviceMissingUpdatesStatus.EndOfServicing;
					}
				}
				else
				{
					_taskManager.WriteWarning("Can't get OS info for " + info.System!.Name + " device");
				}

				// Any remaining pending update sets MissingOptionalUpdates, including updates
				// still inside the SLA window, so this flag often appears alongside the other two.
				if (updates.Any()) // In any case
				{
					result |= DeviceMissingUpdatesStatus.MissingOptionalUpdates;
				}
			}
			catch (Exception e)
			{
				_taskManager.WriteWarning("Get Updates Status Error: " + e.ToString());
				return null;
			}

			return result;
		}

		private string FormatGeolocationStringValue(string? value)
		{
			// Whitespace-only strings count as missing, as well as null and empty.
			return string.IsNullOrWhiteSpace(value) ? NoInfoString : value;
		}

		private string? GetLastWindowsUpdateDate(DeviceReportUpdates? updatesInfo)
		{
			// A null updates section or a null last-update date gives an empty string.
			return updatesInfo?.DateOfLastWindowsUpdate == null ? string.Empty : ((DateTime)updatesInfo.DateOfLastWindowsUpdate).ToString("G");
		}

		/// <summary>
		/// Returns false when the caption or build is missing or the caption matches no catalog
		/// entry. Otherwise OsServicingPolicy decides from the matched OS families and the current
		/// UTC time.
		/// </summary>
		public bool IsDeviceOperationSystemMeetSla(string? osName, string buildNumber)
		{
			if (string.IsNullOrEmpty(osName) || string.IsNullOrEmpty(buildNumber))
			{
				return false;
			}

			using var dbContext = _dbContextFactory.Create();
			var catalog = LoadOsCatalog(dbContext);
			var os = OsServicingPolicy.FindOperatingSystem(catalog, osName);

			return os != null && OsServicingPolicy.MeetsServicing(osName, buildNumber, os.Families, GetTodayUtc());
		}

		/// <summary>
		/// Reads the OS fields and the stored flag for every device in one query and recomputes the
		/// flag for each with one catalog and one timestamp. Only devices whose result differs are
		/// written. Devices without a caption or build are counted as skipped and left unchanged.
		/// </summary>
		public OsServicingRefreshResult RefreshOsServicingStatusForAllDevices()
		{
			var result = new OsServicingRefreshResult();

			using var dbContext = _dbContextFactory.Create();
			var catalog = LoadOsCatalog(dbContext);
			var today = GetTodayUtc();

			var snapshot = dbContext.DeviceInfo
				.Select(d => new { d.Id, d.OsCaption, d.OsBuildNumber, d.IsOperationSystemMeetSla })
				.ToList();

			var markAsServiced = new List<int>();
			var markAsEol = new List<int>();

			foreach (var device in snapshot)
			{
				if (string.IsNullOrEmpty(device.OsCaption) || string.IsNullOrEmpty(device.OsBuildNumber))
				{
					result.SkippedNoOsInfo++;
					continue;
				}

				result.Evaluated++;
				var os = OsServicingPolicy.FindOperatingSystem(catalog, device.OsCaption);
				var meetsSla = os != null && OsServicingPolicy.MeetsServicing(device.OsCaption, device.OsBuildNumber, os.Families, today);

				if (meetsSla == device.IsOperationSystemMeetSla)
				{
					continue;
				}

				(meetsSla ? markAsServiced : markAsEol).Add(device.Id);
			}

			result.ChangedToServiced = SetServicingFlag(dbContext, markAsServiced, true);
			result.ChangedToEndOfServicing = SetServicingFlag(dbContext, markAsEol, false);

			return result;
		}

		/// <summary>
		/// Returns the clock's current instant as a UTC DateTime, time of day included.
		/// </summary>
		public DateTime GetTodayUtc() => _clock.GetCurrentInstant().ToDateTimeUtc();

		public List<OsCatalogEntry> LoadOsServicingCatalog()
		{
			using var dbContext = _dbContextFactory.Create();
			return LoadOsCatalog(dbContext);
		}

		private static List<OsCatalogEntry> LoadOsCatalog(EnterpriseServerContext dbContext)
		{
			// Each catalog entry carries its OS families, with the end-of-servicing dates for the
			// consumer, enterprise and LTSC editions.
			return dbContext.OperationSystems
				.Select(os => new OsCatalogEntry
				{
					Name = os.Name,
					Families = os.Families.Select(f => new OsFamilyServicing
					{
						Major = f.Major,
						DisplayVersion = f.DisplayVersion,
						EndOfServicingConsumer = f.EndOfServicingConsumer,
						EndOfServicingEnterprise = f.EndOfServicingEnterprise,
						EndOfServicingLtsc = f.EndOfServicingLtsc
					}).ToList()
				})
				.ToList();
		}

		/// <summary>
		/// Ids are sent in batches of 500 so each IN list stays bounded. ExecuteUpdate runs
		/// directly in the database without change tracking and returns the affected row count.
		/// Example: 1200 ids run three updates, of 500, 500 and 200 ids.
		/// </summary>
		private static int SetServicingFlag(EnterpriseServerContext dbContext, List<int> deviceIds, bool value)
		{
			var updated = 0;
			const int batchSize = 500;

			for (var offset = 0; offset < deviceIds.Count; offset += batchSize)
			{
				var batch = deviceIds.Skip(offset).Take(batchSize).ToList();
				updated += dbContext.DeviceInfo
					.Where(d => batch.Contains(d.Id))
					.ExecuteUpdate(s => s.SetProperty(d => d.IsOperationSystemMeetSla, value));
			}

			return updated;
		}

		/// <summary>
		/// Maps the unified <see cref="DeviceMissingUpdatesStatus"/> (which may be composite - see
		/// <c>GetUpdatesStatus</c>) to a single value.
		/// Priority: EndOfServicing &gt; NoMeetSla &gt; HasUpdates; otherwise Ok or no data.
		/// </summary>
		public DeviceMissingUpdatesStatus? GetVisibleUpdatesStatus(DeviceMissingUpdatesStatus? status)
		{
			// Example: a status of EndOfServicing with MissingOptionalUpdates returns
			// EndOfServicing alone. A status with no flags returns None.
			if (status == null)
			{
				return null;
			}

			if (status.Value.HasFlag(DeviceMissingUpdatesStatus.EndOfServicing))
			{
				return DeviceMissingUpdatesStatus.EndOfServicing;
			}

			if (status.Value.HasFlag(DeviceMissingUpdatesStatus.MissingCriticalUpdates))
			{
				return DeviceMissingUpdatesStatus.MissingCriticalUpdates;
			}

			if (status.Value.HasFlag(DeviceMissingUpdatesStatus.MissingOptionalUpdates))
			{
				return DeviceMissingUpdatesStatus.MissingOptionalUpdates;
			}

			return DeviceMissingUpdatesStatus.None;
		}

		/// <summary>
		/// Uses the same priority order as GetVisibleUpdatesStatus, but maps to text. Example:
		/// MissingCriticalUpdates with MissingOptionalUpdates gives "SLA Not Met", and null gives
		/// "No Info".
		/// </summary>
		public string UpdatesStatusToString(DeviceMissingUpdatesStatus? status)
		{
			if (status == null)
			{
				return "No Info";
			}

			if (status.Value.HasFlag(DeviceMissingUpdatesStatus.EndOfServicing))
			{
				return "End of Servicing";
			}

			if (status.Value.HasFlag(DeviceMissingUpdatesStatus.MissingCriticalUpdates))
			{
				return "SLA Not Met";
			}

			if (status.Value.HasFlag(DeviceMissingUpdatesStatus.MissingOptionalUpdates))
			{
				return "Missing Updates";
			}

			return "Up To Date";
		}

		// Human-readable reason an Intune/WSUS mismatch exists, or "" when the device
		// already matches its template's intended Update Management source.
		private static string GetUpdateManagementDrift(CloudUpdateModeEnum cloudUpdateMode, CloudUpdateTransitionStatus? transitionStatus, string? transitionError, bool? isWsusServerUsed, string? wsusServerMatchInfo, bool updateRingAssigned, bool? wuPolicyGpoManaged, bool? legacyWindowsUpdatePolicyPresent)
		{
			// Within each mode the checks run in order and the first match is the reported reason.
			switch (cloudUpdateMode)
			{
				case CloudUpdateModeEnum.Wsus:
					// A null WSUS flag counts as not pointed at any WSUS server.
					if (!(isWsusServerUsed ?? false))
					{
						return "Intended WSUS, but the device isn't pointed at any WSUS server.";
					}

					// null means the device reports a different WSUS server than the template specifies.
					if (wsusServerMatchInfo == "Wsus server isn't installed.")
					{
						return "Device reports WSUS management, but the template has no WSUS server configured.";
					}

					if (wsusServerMatchInfo == null)
					{
						return "Device is WSUS-managed, but by a different server than the template configures.";
					}

					return string.Empty;

				case CloudUpdateModeEnum.Wufb:
				case CloudUpdateModeEnum.Autopatch:
					// WUfB and Autopatch share these checks. A transition error or a pending
					// transition is reported before any policy state, and only WUfB requires an
					// assigned ring.
					if (transitionStatus == CloudUpdateTransitionStatus.Error)
					{
						// A null transitionError concatenates as empty, leaving just the prefix
						// text.
						return "Switch to cloud-managed updates failed: " + transitionError;
					}

					if (transitionStatus == CloudUpdateTransitionStatus.Pending)
					{
						return "Switch to cloud-managed updates is pending: the Intune update policy hasn't reached the device yet, so WSUS/local policy is kept until it does.";
					}

					if (cloudUpdateMode == CloudUpdateModeEnum.Wufb && !updateRingAssigned)
					{
						return "Intended WUfB, but no Update Ring is assigned yet.";
					}

					if (wuPolicyGpoManaged ?? false)
					{
						return "Domain Group Policy overrides the intended cloud-managed Update Ring.";
					}

					if (legacyWindowsUpdatePolicyPresent ?? false)
					{
						return "Legacy local Windows Update policy is still present despite the intended cloud-managed source.";
					}

					if (isWsusServerUsed ?? false)
					{
						return "Device is still WSUS-managed despite the intended cloud-managed source.";
					}

					return string.Empty;

				case CloudUpdateModeEnum.WindowsUpdate:
					if (isWsusServerUsed ?? false)
					{
						return "Intended plain Windows Update, but the device is still WSUS-managed.";
					}

					return string.Empty;

				// Any other mode reports no drift.
				default:
					return string.Empty;
			}
		}

		private static bool? ParseNullableBool(string? value)
		{
			// Only text that bool.TryParse accepts as a boolean yields a value. Null or any other
			// text gives null, which the drift checks treat as false.
			return bool.TryParse(value, out var result) ? result : null;
		}

		public DeviceDefenderStats? GetDeviceDefenderStats(int deviceId)
		{
			using var dbContext = _dbContextFactory.Create();

			// The device's first Defender last-seen record is used. Without one, the method
			// returns null and the report leaves the Defender columns empty or zero.
			var machine = dbContext.AzureDefenderMachineDeviceLastSeen
				.FirstOrDefault(x => x.DeviceId == deviceId);

			if (machine == null)
			{
				return null;
			}

			// A null criticality is cast from 0. The two counts include only items not yet
			// resolved, and each count runs as its own query on the same context.
			return new DeviceDefenderStats
			{
				CriticalityLevel = (DeviceDefenderCriticalityLevel?)(machine.CriticalityLevel ?? 0),
				ExposureLevel = machine.ExposureLevel ?? string.Empty,
				RecommendationsCount = dbContext.AzureDefenderMachineRecommendation
					.Count(x => x.MachineId == machine.Id && x.ResolvedAt == null),
				WeaknessesCount = dbContext.AzureDefenderMachineVulnerability
					.Count(x => x.MachineId == machine.Id && x.ResolvedAt == null)
			};
		}
	}
}
