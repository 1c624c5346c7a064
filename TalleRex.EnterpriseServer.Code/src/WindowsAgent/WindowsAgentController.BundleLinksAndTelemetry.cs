using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
	public async Task<DiagnosticAnalysisFeedback?> SubmitDiagnosisFeedback(int analysisId, DiagnosisFeedbackVerdict verdict, string? actualCause, int? orgItemId = null)
	{
		DeviceDiagnosticAnalysisInfo? analysis = await _deviceDiagnosticAnalysisService.Value.GetAsync(analysisId, orgItemId);
		if (analysis == null)
		{
			// A missing analysis returns null before any device lookup, so no access check happens
			// for unknown ids.
			return null;
		}

		DeviceInfoLite device = GetDeviceLite(analysis.DeviceId);
		// The access check comes after the lookup, so the device's own organization is checked
		// even when orgItemId was passed.
		_securityContext.CheckDeviceOrganizationAccess(device.ItemId);

		// An explicit orgItemId takes precedence over the device's organization.
		return await _deviceDiagnosticAnalysisService.Value.SubmitFeedbackAsync(analysisId, orgItemId ?? device.ItemId, _securityContext.User.UserId, verdict, actualCause);
	}

	public async Task<DiagnosticAnalysisFeedback[]> GetDiagnosisFeedback(int analysisId, int? orgItemId = null)
	{
		DeviceDiagnosticAnalysisInfo? analysis = await _deviceDiagnosticAnalysisService.Value.GetAsync(analysisId, orgItemId);
		if (analysis == null)
		{
			return Array.Empty<DiagnosticAnalysisFeedback>();
		}

		DeviceInfoLite device = GetDeviceLite(analysis.DeviceId);
		_securityContext.CheckDeviceOrganizationAccess(device.ItemId);

		return await _deviceDiagnosticAnalysisService.Value.GetFeedbackAsync(analysisId, orgItemId ?? device.ItemId);
	}

	public async Task<DiagnosticBundleDownloadLink> CreateDiagnosticBundleDownloadLink(int bundleId, string? sendTo, int? orgItemId = null)
	{
		// Limited to this organization's own devices.
		DeviceDiagnosticBundleInfo? bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(bundleId, orgItemId);
		if (bundle == null)
		{
			return new DiagnosticBundleDownloadLink { Created = false, RejectionReason = "Bundle not found." };
		}

		DeviceInfoLite device = GetDeviceLite(bundle.DeviceId);
		_securityContext.CheckDeviceOrganizationAccess(device.ItemId);

		return await _deviceDiagnosticBundleService.Value.CreateDownloadLinkAsync(bundleId, sendTo, orgItemId ?? device.ItemId, DiagnosticBundleLinkPurpose.Shared);
	}

	public async Task<DiagnosticBundleAssistantLink> GetDiagnosticBundleAssistantLink(int bundleId, int? orgItemId = null)
	{
		DeviceDiagnosticBundleInfo? bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(bundleId, orgItemId);
		if (bundle == null)
		{
			return new DiagnosticBundleAssistantLink { Created = false, RejectionReason = "Bundle not found." };
		}

		DeviceInfoLite device = GetDeviceLite(bundle.DeviceId);
		_securityContext.CheckDeviceOrganizationAccess(device.ItemId);

		int requestingUserId = _securityContext.User.UserId;
		UserInfoInternal? requester = _userController.Value.GetUser(requestingUserId);
		// Email is preferred, then username, then the numeric user id, so the note is never empty.
		string? requesterLabel = !string.IsNullOrWhiteSpace(requester?.Email) ? requester.Email : requester?.Username;
		string note = "AI assistant for " + (string.IsNullOrWhiteSpace(requesterLabel) ? "user " + requestingUserId : requesterLabel);

		return _diagnosticBundlePublicLinkService.Value.CreateAssistantLink(bundle, orgItemId ?? device.ItemId, requestingUserId, note);
	}

	public async Task<DiagnosticBundleRedemption> RedeemDiagnosticBundlePublicLink(string linkCode, string? ipAddress)
	{
		return await _diagnosticBundlePublicLinkService.Value.RedeemAsync(linkCode, ipAddress);
	}

	public async Task<DiagnosticBundleRedemption> GetDiagnosticBundleDirectDownload(int bundleId, int? orgItemId = null)
	{
		// Only for a device of the caller's own organization; missing bundles answer NotAuthorized.
		DeviceDiagnosticBundleInfo? bundle = await _deviceDiagnosticBundleService.Value.GetBundleAsync(bundleId, orgItemId);
		if (bundle == null)
		{
			// A missing bundle returns NotAuthorized rather than a not-found status.
			return new DiagnosticBundleRedemption { Status = DiagnosticBundleRedemptionStatus.Invalid };
		}

		DeviceInfoLite device = GetDeviceLite(bundle.DeviceId);
		_securityContext.CheckDeviceOrganizationAccess(device.ItemId);

		return await _deviceDiagnosticBundleService.Value.GetDirectDownloadAsync(bundleId, orgItemId ?? device.ItemId);
	}

	public async Task<DiagnosticBundleRedemption> RedeemDiagnosticBundleDownloadLink(Guid tokenGuid, string pincode)
	{
		return await _deviceDiagnosticBundleService.Value.RedeemDownloadLinkAsync(tokenGuid, pincode);
	}

	public void RemoveDeviceFromAzureIoTHub(Guid deviceGuid, int? orgItemId = null)
	{
		DeviceInfoLite device = GetDeviceLiteOrgAware(deviceGuid, orgItemId);
		// The hub is chosen by the device's own connection string.
		_azureIoTHub[_windowsAgentDataProvider.GetAzureIotConnectionString(device.Id)].RemoveDevice(device, _taskManager);
	}

	internal static TelemetryInfo GapSample(TelemetryInfo last, DateTime date)
	{
		// Memory and paging file in use drop to zero so the chart dips at the gap, while totals
		// keep the last values so the axis scale stays the same.
		decimal inUseMb = 0;
		// The paging file falls back to this memory total when the last reading has no paging
		// total.
		decimal totalMb = last.Memory?.TotalMb ?? 0; //Common base for memory/pagingfile (MB type)!
		return new TelemetryInfo
		{
			Date = date,
			Cpu = last.Cpu?.Select(o => new TelemetryInfo.CpuInfo { Name = o.Name, PercentUssage = 0 }).ToArray() ?? Array.Empty<TelemetryInfo.CpuInfo>(),
			Drive = last.Drive?.Select(o => new TelemetryInfo.DriveInfo { Name = o.Name, InUseMb = o.InUseMb, TotalMb = o.TotalMb }).ToArray() ?? Array.Empty<TelemetryInfo.DriveInfo>(),
			Memory = new TelemetryInfo.MemoryInfo { InUseMb = inUseMb, TotalMb = totalMb },
			Network = last.Network?.Select(o => new TelemetryInfo.NetworkInfo { Name = o.Name, PercentUssage = 0, Bandwidth = o.Bandwidth, ReceivedBytesPerSec = 0, SentBytesPerSec = 0 }).ToArray() ?? Array.Empty<TelemetryInfo.NetworkInfo>(),
			PagingFile = new TelemetryInfo.PagingFileInfo { InUseMb = inUseMb, TotalMb = last.PagingFile?.TotalMb ?? totalMb },
			Location = last.Location
		};
	}

	public TelemetryInfo[] GetTelemetry(int deviceId, DateTime dateStart, DateTime dateEnd)
	{
		try
		{
			DeviceInfoLite device = GetDeviceLite(deviceId);
			_securityContext.CheckDeviceOrganizationAccess(device.ItemId);

			string connectionString = _windowsAgentDataProvider.GetAzureIotConnectionString(device.Id);
			// An empty connection string or an unset hub client means telemetry is unavailable for
			// this device; an empty array is returned instead of an error.
			if (string.IsNullOrEmpty(connectionString) || _azureIoTHub[connectionString].IsNull) //choosing the right hub
			{
				return Array.Empty<TelemetryInfo>();
			}

			TelemetryInfo[] telemetryReadings = _azureIoTHub[connectionString].GetTelemetry(device.IoTName, dateStart, dateEnd)
				.OrderBy(o => o.Date).ToArray();

			// Hub Storages minimal resolution is 15 minnutes. This poses a problem for PC's which go offline to reset or sleep for long periods.
			// We insert two zero-readings in the middle of the gap so a line chart shows a gap between the last/first readings
			// instead of a straight diagonal line between them.
			List<TelemetryInfo> gapSamples = new();
			// With two or fewer readings no gap samples are added, so a single long gap between
			// exactly two readings is drawn as a straight line.
			if (telemetryReadings.Length > 2)
			{
				TimeSpan olderThan = TimeSpan.FromMinutes(15); //Hub Storages are at a 15 minute minimum resolution
				TimeSpan intoGap = TimeSpan.FromMinutes(5);

				for (int i = 0; i < telemetryReadings.Length - 1; i++)
				{
					TelemetryInfo last = telemetryReadings[i];
					TelemetryInfo next = telemetryReadings[i + 1];

					// A gap of exactly 15 minutes is the hub's normal resolution and does not count.
					// Example: readings at 10:00 and 10:45 get zero samples
					// at 10:05 and 10:40.
					if (next.Date - last.Date > olderThan)
					{
						gapSamples.Add(GapSample(last, last.Date + intoGap));
						gapSamples.Add(GapSample(last, next.Date - intoGap));
					}
				}
			}
			// Union also drops duplicate readings, and the result is ordered by date so the gap
			// samples fall between the readings.
			return telemetryReadings.Union(gapSamples).OrderBy(o => o.Date).ToArray();
		}
		catch (Exception ex)
		{
			// The failure is logged inside its own task scope and then rethrown unchanged, so
			// callers still see the original exception.
			using (_taskManager.StartTask("WINDOWS_AGENT", nameof(GetTelemetry)))
			{
				_taskManager.WriteError(ex);
				throw;
			}
		}
	}

	// Prefer the exact AzureAdDeviceId match, falling back to this PC's most recently synced AAD device
	private static AadManagedDevice? FindManagedDevice(AadManagedDevice[] managedDevices, Guid? azureAdId, string deviceName)
	{
		// An empty Guid is treated the same as no Azure AD id.
		bool hasAzureAdId = azureAdId is { } && azureAdId != Guid.Empty;

		if (hasAzureAdId)
		{
			// Devices whose AzureAdDeviceId does not parse as a Guid never match here.
			AadManagedDevice? exact = managedDevices.FirstOrDefault(o => Guid.TryParse(o.AzureAdDeviceId, out Guid aad) && aad == azureAdId!.Value);
			if (exact != null)
			{
				return exact;
			}
		}

		// Name match among devices without another Azure AD device id. Pick this PC's latest sync.
		return managedDevices
			.Where(o => string.Equals(o.DisplayName, deviceName, StringComparison.InvariantCultureIgnoreCase) &&
			            (!hasAzureAdId || !Guid.TryParse(o.AzureAdDeviceId, out Guid aad) || aad == Guid.Empty))
			.OrderByDescending(o => o.LastSyncDateTime)
			.FirstOrDefault();
	}

	// Mirrors the Intune primary user onto the Device row
	private static bool UpdatePrimaryUserMirror(ITaskManager taskManager, EnterpriseServerContext dbContext, int deviceId, AadManagedDevice? managedDevice)
	{
		// A missing managed device, an unparsable user id or an empty Guid all count as no primary
		// user, which clears the mirror below.
		bool hasPrimaryUserId = Guid.TryParse(managedDevice?.UserId, out Guid primaryUserObjectId) && primaryUserObjectId != Guid.Empty;
		Guid? primaryUserObjectIdNullable = hasPrimaryUserId ? primaryUserObjectId : null;
		string? primaryUserPrincipalName = hasPrimaryUserId ? managedDevice!.UserPrincipalName : null; //null also clears a stale mirror from a deassigned primary user

		// Changes are only made on the tracked row; saving is left to the caller's context.
		DeviceEntity? deviceRow = dbContext.Device.FirstOrDefault(o => o.ID == deviceId);
		if (deviceRow == null)
		{
			return false;
		}

		// Guid? Equals treats null == null, so this is a change check for both assigning and clearing a primary user
		if (deviceRow.PrimaryUserObjectId == primaryUserObjectIdNullable && deviceRow.PrimaryUserPrincipalName == primaryUserPrincipalName)
		{
			return false;
		}

		taskManager.Write(hasPrimaryUserId
			? $"DeviceId={deviceId}, PrimaryUser mirrored: {primaryUserPrincipalName} ({primaryUserObjectIdNullable})"
			: $"DeviceId={deviceId}, PrimaryUser cleared (no Intune primary user assigned)");

		deviceRow.PrimaryUserObjectId = primaryUserObjectIdNullable;
		deviceRow.PrimaryUserPrincipalName = primaryUserPrincipalName;
		deviceRow.PrimaryUserSyncedUtc = DateTime.UtcNow;
		return true;
	}

	// Evaluates whether this PC can accept cloud-managed updates. Cross-references the device-level signals (AAD join, Intune
	// enrollment, Windows edition, WSfB condition) with the organization's eligible Exchange accounts
	// matched to the device's primary user
	private static bool UpdateCloudUpdateReadiness(ITaskManager taskManager, EnterpriseServerContext dbContext, int itemId, int deviceId, AadManagedDevice? managedDevice, DeviceInfoEntity? deviceInfo, HashSet<int> eligibleAccountIds, out bool readinessChanged)
	{
		readinessChanged = false;
		DeviceEntity? deviceRow = dbContext.Device.FirstOrDefault(o => o.ID == deviceId);
		if (deviceRow == null)
		{
			return false;
		}

		// User-axis look-up: AzureObjectIdHash is SHA-512 of the unicode-lowercased primary-user
		// object id; a device without a synced primary user has no matching account
		int? primaryUserEligibleAccountId = null;
		// This uses the primary user already stored on the row, so the primary-user mirror should
		// be updated before this runs.
		if (deviceRow.PrimaryUserObjectId.HasValue)
		{
			// The hash input must be the lowercase "D"-format Guid text encoded as UTF-16, or it
			// will not match the stored AzureObjectIdHash.
			byte[] objectIdHash = SHA512.HashData(Encoding.Unicode.GetBytes(deviceRow.PrimaryUserObjectId.Value.ToString().ToLowerInvariant()));
			primaryUserEligibleAccountId = dbContext.ExchangeAccounts
				.Where(a => a.ItemID == itemId && a.AzureObjectIdHash == objectIdHash)
				.Select(a => (int?) a.AccountID)
				.FirstOrDefault();
		}

		CloudUpdateReadinessReasons cloudUpdateReadinessReasons = default;
		CloudUpdateReadiness cloudUpdateReadiness = CloudUpdateReadinessEvaluator.Evaluate(
			azureAdJoined: deviceInfo?.AzureAdJoined ?? false,
			intuneEnrolled: managedDevice != null,
			osCaption: deviceInfo?.OsCaption,
			osBuildNumber: deviceInfo?.OsBuildNumber,
			wuPolicyGpoManaged: deviceInfo?.WuPolicyGpoManaged,
			hasResolvableUser: primaryUserEligibleAccountId.HasValue,
			hasQualifyingLicense: primaryUserEligibleAccountId.HasValue && eligibleAccountIds.Contains(primaryUserEligibleAccountId.Value),
			out cloudUpdateReadinessReasons);

		// The log line is written when either the readiness or the reasons change;
		// readinessChanged reports only a readiness change.
		if (deviceRow.CloudUpdateReadiness != (int) cloudUpdateReadiness || deviceRow.CloudUpdateReadinessReasons != (int) cloudUpdateReadinessReasons)
		{
			taskManager.Write($"DeviceId={deviceId}, CloudUpdateReadiness = {cloudUpdateReadiness}, CloudUpdateReadinessReasons = {cloudUpdateReadinessReasons}");
		}

		readinessChanged = deviceRow.CloudUpdateReadiness != (int) cloudUpdateReadiness;
		deviceRow.CloudUpdateReadiness = (int) cloudUpdateReadiness;
		deviceRow.CloudUpdateReadinessReasons = (int) cloudUpdateReadinessReasons;
		// The evaluation time and sync point are written on every call, even when nothing else
		// changed, so the row is always modified when it exists.
		deviceRow.CloudUpdateReadinessEvaluatedUtc = DateTime.UtcNow;

		// Intune's per-device sync point
		deviceRow.IntuneLastSyncUtc = managedDevice?.LastSyncDateTime?.UtcDateTime;

		return true;
	}
}
