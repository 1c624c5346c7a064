/*
 * Checks whether Intune has applied the right cloud update ring to one device. It first loads the
 * device and its Entra id from the database and resolves the effective update mode from the
 * profile's settings and the device's readiness. It then fetches the device's ring states through
 * the online services controller. These are split into rings for the current mode and leftover
 * rings from the other mode, and the best-ranked current ring's state becomes the result.
 * Everything runs inside a background task that logs the ring list, and any exception is logged
 * there and rethrown.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
    /// <summary>Confirms that Intune has applied the Windows cloud update ring of <paramref name="deviceGuid"/>'s
    /// device, chosen by the profile's effective update mode (see <c>CloudUpdateModeResolver</c>): the profile's
    /// ring in Windows update rings mode, the Windows Autopatch ring otherwise. Reports success when the ring is
    /// installed or installing, failure when Intune reports another error state, and keeps waiting otherwise.</summary>
    public async Task<CloudUpdateRingConfirmation> ConfirmCloudUpdateRing(Guid deviceGuid, int? orgItemId = null)
    {
        using RunningBackgroundTask runningTask = _taskManager.StartTask("WINDOWS_AGENT", "CONFIRM_CLOUD_UPDATE_RING", deviceGuid);
        try
        {
            // A missing device throws instead of returning NotConfirmed, so it reaches the catch
            // block, is written to the task log and propagates to the caller.
            var deviceInfo = GetDevice(deviceGuid, false, orgItemId) ?? throw new InvalidOperationException($"Device not found for Guid {deviceGuid}");

            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // First throws when no Device row has this ID. The DeviceInfo lookup uses the same ID
            // and yields null when there is no row or no stored Entra id.
            DeviceEntity device = dbContext.Device.AsNoTracking().First(d => d.ID == deviceInfo.ID);
            Guid? deviceAzureId = dbContext.DeviceInfo.AsNoTracking().Where(di => di.Id == device.ID)
                .Select(di => di.AzureAdId).FirstOrDefault();
            WinAgentSettings agentSettings = GetWinAgentSettingsByDevice(GetDeviceLite(deviceInfo.ID));
            var mode = agentSettings[WinAgentSettingsKey.CloudUpdateMode].Get<CloudUpdateModeEnum>();
            var readiness = (CloudUpdateReadiness)device.CloudUpdateReadiness;
            var updateSettings = agentSettings[WinAgentSettingsKey.CloudUpdateSettings].Get<CloudUpdateSettings>();
            // When the profile has no cloud update settings, or no fallback mode in them,
            // WindowsUpdate is passed as the fallback.
            var effectiveMode = CloudUpdateModeResolver.GetEffectiveMode(
                mode,
                readiness,
                updateSettings?.FallbackMode ?? CloudUpdateFallbackModeEnum.WindowsUpdate);
            // Non-cloud modes return here, before the Entra id check and any Intune call.
            if (!CloudUpdateModeResolver.IsCloudManaged(effectiveMode))
                return new CloudUpdateRingConfirmation { Result = CloudUpdateRingConfirmationResult.NotConfirmed, Message = $"The device's update mode is {effectiveMode}, not a cloud mode." };
            if (deviceAzureId == null)
                return new CloudUpdateRingConfirmation { Result = CloudUpdateRingConfirmationResult.NotConfirmed, Message = "The device hasn't reported its Entra device id, so it can't be found in Intune." };

            // The ring object id is required only in Wufb mode. In Autopatch mode it is still used
            // below to spot leftover Wufb rings, and an empty id then simply matches only rings
            // with an empty name.
            string ringId = agentSettings[WinAgentSettingsKey.AzureWindowsUpdateRingObjectId].StringValue;
            if (effectiveMode == CloudUpdateModeEnum.Wufb && string.IsNullOrEmpty(ringId))
                return new CloudUpdateRingConfirmation { Result = CloudUpdateRingConfirmationResult.NotConfirmed, Message = "The profile's update ring hasn't been created in Intune yet." };

            // Null means Intune doesn't know the device. An empty array is not caught here and
            // falls through to the final "not applied yet" result.
            DeviceUpdateRingState[]? states = await _microsoftOnlineServicesController.Value.GetDeviceUpdateRingStates(deviceInfo.ItemID, deviceAzureId.Value.ToString());
            if (states == null)
                return new CloudUpdateRingConfirmation { Result = CloudUpdateRingConfirmationResult.NotConfirmed, Message = "The device isn't found in Intune." };

            // The effective mode's rings, and the other mode's rings still on the device after a mode switch
            DeviceUpdateRingState[] modeRings = states.Where(effectiveMode == CloudUpdateModeEnum.Wufb ? (Func<DeviceUpdateRingState, bool>)(r => r.RingName == ringId) : IsAutopatchRing).ToArray();
            // Leftover rings never change the result. They only feed the log line and the Conflict
            // message.
            DeviceUpdateRingState[] leftoverRings = states.Where(effectiveMode == CloudUpdateModeEnum.Wufb ? (Func<DeviceUpdateRingState, bool>)IsAutopatchRing : r => r.RingName == ringId).ToArray();
            _taskManager.Write($"Mode={effectiveMode}, rings on the device: {string.Join(", ", states.Select(r => $"{r.RingName}={r.State}"))}, " +
                $"of them for this mode: {modeRings.Length}, of the previous mode: {leftoverRings.Length}");

            // When several rings match the mode, only the one with the lowest confirmation rank is
            // judged. With no matching ring this is null, and the property patterns below fail on
            // null.
            DeviceUpdateRingState? ring = modeRings.OrderBy(r => r.State.GetConfirmationRank()).FirstOrDefault();
            if (ring is { State: DeviceUpdateRingApplyState.Installed or DeviceUpdateRingApplyState.Installing })
                return new CloudUpdateRingConfirmation { Result = CloudUpdateRingConfirmationResult.Confirmed };
            
            // Conflict is treated as temporary, for example while the previous mode's ring is
            // still leaving the device, so it keeps waiting rather than reporting an error.
            if (ring != null && ring.State == DeviceUpdateRingApplyState.Conflict)
                return new CloudUpdateRingConfirmation
                {
                    Result = CloudUpdateRingConfirmationResult.NotConfirmed,
                    Message = $"Intune reports the update ring '{ring.RingName}' as Conflict on this device" + (leftoverRings.Length > 0 ? $" while the ring '{leftoverRings[0].RingName}' of the previous update mode is still on it - waiting for it to leave." : " - waiting for Intune to report the ring again.")
                };

            // Any state other than Installed, Installing, Conflict, NotApplicable or Applicable is
            // reported as an error, with Intune's setting errors appended when present.
            if (ring is { State: not (DeviceUpdateRingApplyState.NotApplicable or DeviceUpdateRingApplyState.Applicable) })
                return new CloudUpdateRingConfirmation
                {
                    Result = CloudUpdateRingConfirmationResult.Error,
                    Message = $"Intune reports the update ring '{ring.RingName}' as {ring.State} on this device" + (ring.SettingErrors != null ? $": {ring.SettingErrors}" : ".")
                };
            // Reached with no matching ring, or with the ring still NotApplicable or Applicable.
            return new CloudUpdateRingConfirmation
            {
                Result = CloudUpdateRingConfirmationResult.NotConfirmed,
                Message = effectiveMode == CloudUpdateModeEnum.Autopatch && modeRings.Length == 0
                        ? "Intune hasn't reported a Windows Autopatch update ring on this device yet. Is the profile's Autopatch devices group added to a deployment ring of an Autopatch group in Intune?"
                        : "Intune hasn't reported the update ring as applied to this device yet."
            };
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "ConfirmCloudUpdateRing failed");
            // A bare throw keeps the original stack trace. The using declaration still disposes
            // the running task when the exception leaves the method.
            throw;
        }
    }
}
