/*
 * Pushes device and group configuration into a tenant through the Microsoft Online Services proxy,
 * logging each outcome through _taskManager. SetupTargetTenantDevice loads a Windows agent device
 * and its stored DeviceInfo row. It then makes the most recently heartbeating AzureAD user the
 * device's Intune primary user, and registers the device's hardware hash with Windows Autopilot.
 * Each step warns and moves on when its data is missing or its call throws.
 * SetupWindowsUpdateRingForGroup reads the profile's cloud update mode and either unassigns a
 * stored update ring or creates or updates one from the profile settings, stores any new ring id,
 * and assigns the ring to the group. Both methods catch and log their exceptions instead of
 * rethrowing them.
 */
using Microsoft.Azure.Devices;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using TalleRex.Base;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;
using NodaTime;
using OpenAI.Chat;
using OpenAI.Files;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Twilio.Rest.Pricing.V1;
using io = System.IO;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Runs both tenant steps for one device; orgItemId is only passed on to GetDevice, and the
        /// method returns nothing, so callers learn of problems only from the task log.
        /// </summary>
        public async Task SetupTargetTenantDevice(Guid deviceGuid, int? orgItemId = null)
        {
            try
            {
                _taskManager.Write($"SetupTargetTenantDevice: Guid={deviceGuid}");

                // Get the device by GUID
                var device = _windowsAgentController.Value.GetDevice(deviceGuid, withInfo: true, orgItemId: orgItemId);
                // The agent info below is deserialized from Info, so a device without it cannot be
                // processed and the method stops here with a warning.
                if (device == null || string.IsNullOrEmpty(device.Info))
                {
                    _taskManager.WriteWarning($"SetupTargetTenantDevice: device or Info not found for Guid {deviceGuid}");
                    return;
                }

                // Deserialize agent info from the device Info field
                var agentInfo = JsonConvert.DeserializeObject<Base.WindowsAgent.Base.AgentInfo>(device.Info);

                // Get DeviceInfoEntity from DB
                var dbContext = _dbContextFactory.Create();

                // The context comes from a factory rather than being shared, so this try/finally
                // disposes it on every path, including exceptions from the Graph calls.
                try
                {
                    // DeviceInfo rows are keyed by the device's ID, so a missing row means nothing
                    // was recorded for this device and both tenant steps are skipped.
                    var deviceInfoEntity = await dbContext.DeviceInfo.FindAsync(device.ID);
                    if (deviceInfoEntity != null)
                    {
                        // The proxy and the O365 settings are resolved from the device's ItemID,
                        // so both steps act on the tenant of the organization that owns the
                        // device.
                        var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, device.ItemID);
                        // Primary user assignment needs the Azure AD device id, while Autopilot
                        // registration below does not and runs either way.
                        if (deviceInfoEntity.AzureAdId != null)
                        {
                            // This inner try keeps a failed primary user assignment from stopping
                            // the Autopilot registration that follows.
                            try
                            {
                                // Graph addresses Intune devices by their managed device id, so
                                // the Azure AD device id is translated first; an empty result
                                // means Intune does not know the device.
                                var managedDeviceId = await mos.FindManagedDeviceIdByAzureAdDeviceIdAsync(
                                    o365Settings, deviceInfoEntity.AzureAdId.Value.ToString());

                                // Only users named with the "AzureAD\" prefix are considered, so
                                // local accounts are ignored. For example, if AzureAD\alice last
                                // sent a heartbeat at 10:00 and AzureAD\bob at 09:00, alice is
                                // picked.
                                if (!string.IsNullOrEmpty(managedDeviceId))
                                {
                                    // Get the device user with the latest Heartbeat timestamp
                                    var deviceUser = await dbContext.DeviceUsers
                                        .Where(x => x.DeviceId == device.ID && x.Name.StartsWith("AzureAD\\"))
                                        .OrderByDescending(x => x.LastHeartbeat)
                                        .FirstOrDefaultAsync();
                                    // The Azure object id comes from the linked Exchange account,
                                    // so a device user without an AccountID cannot be resolved.
                                    if (deviceUser != null && deviceUser.AccountID != null)
                                    {
                                        // Intune portal: "Primary user" will be assigned to the device (not "last login user")
                                        var account = await dbContext.ExchangeAccounts
                                            .Where(x => x.AccountID == deviceUser.AccountID)
                                            .FirstOrDefaultAsync();
                                        // The account must carry an AzureObjectId, because Intune
                                        // assigns the primary user by directory object id.
                                        if (account != null && !string.IsNullOrEmpty(account.AzureObjectId))
                                        {
                                            await mos.SetManagedDevicePrimaryUserAsync(o365Settings, managedDeviceId, account.AzureObjectId);

                                            _taskManager.Write(
                                                $"SetupTargetTenantDevice: set primary user {account.AzureObjectId} on managed device {managedDeviceId}");
                                        }
                                        else
                                        {
                                            _taskManager.WriteWarning(
                                                "SetupTargetTenantDevice: could not resolve user ObjectId for primary user assignment");
                                        }
                                    }
                                    else
                                    {
                                        _taskManager.WriteWarning(
                                            "SetupTargetTenantDevice: no AzureAD device user found for primary user assignment");
                                    }
                                }
                                else
                                {
                                    _taskManager.WriteWarning(
                                        "SetupTargetTenantDevice: managed device not found in Intune by AzureAdId");
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged only as a warning so that the Autopilot step still runs.
                                _taskManager.WriteWarning($"SetupTargetTenantDevice: primary user assignment failed: {ex.Message}");
                            }
                        }

                        // Register device in Windows Autopilot - hardware-based provisioning
                        if (agentInfo?.SystemInfo?.System != null && !string.IsNullOrEmpty(agentInfo.SystemInfo.System.HardwareHash))
                        {
                            // Convert.FromBase64String throws a FormatException on a malformed
                            // hash; this catch turns that into a warning as well.
                            try
                            {
                                // SerialNumber stays null when the agent reported no BIOS section;
                                // only the hardware hash is required here.
                                var autopilotDevice = new AutopilotImportedDevice
                                {
                                    SerialNumber = agentInfo.SystemInfo.Bios?.SerialNumber,
                                    HardwareIdentifier = Convert.FromBase64String(agentInfo.SystemInfo.System.HardwareHash)
                                };

                                var importedDevice = await mos.AddAutopilotImportedDeviceAsync(o365Settings, autopilotDevice);
                                // A null result from the import is neither logged nor treated as a
                                // failure.
                                if (importedDevice != null)
                                {
                                    _taskManager.Write($"SetupTargetTenantDevice: registered device in Autopilot (import ID: {importedDevice.Id})");
                                }
                            }
                            catch (Exception ex)
                            {
                                _taskManager.WriteWarning($"SetupTargetTenantDevice: Autopilot registration failed: {ex.Message}");
                            }
                        }
                        else
                        {
                            // This branch is also reached when Info deserialized to a null object
                            // or carries no system section.
                            _taskManager.WriteWarning("SetupTargetTenantDevice: no HardwareHash available, skipping Autopilot registration");
                        }
                    }
                    else
                    {
                        // The device exists but has no DeviceInfo row, so neither tenant step
                        // runs.
                        _taskManager.WriteWarning($"SetupTargetTenantDevice: no DeviceInfo for device {device.ID}");
                    }
                }
                finally
                {
                    await dbContext.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the inner catches, such as GetDevice, JSON deserialization
                // or the database lookups, ends here and is logged, not rethrown.
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Brings the group's Windows Update for Business ring in line with the profile settings.
        /// Any exception is logged together with the organization and group ids and is not
        /// rethrown.
        /// </summary>
        private async Task SetupWindowsUpdateRingForGroup(WinAgentSettings settings, Organization organization, string groupId,
            MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings)
        {
            try
            {
                // The mode decides between the two paths below: Wufb creates or updates a ring,
                // and any other value only cleans up.
                var modeEnum = settings[WinAgentSettingsKey.CloudUpdateMode].Get<CloudUpdateModeEnum>();
                var desiredRingId = settings[WinAgentSettingsKey.AzureWindowsUpdateRingObjectId].StringValue;

                // Sanity check: the stored UpdateRingObjectId might not belong to this profile;
                // in that case it is not trusted and cleared.
                if (!string.IsNullOrEmpty(desiredRingId) && !IsGraphObjectOwnedByProfile(
                        settings, WinAgentSettingsKey.AzureWindowsUpdateRingObjectId, desiredRingId, "WUfB Update Ring"))
                {
                    // A distrusted id is treated as absent. In Wufb mode the ring is then sent
                    // without an Id, and whatever id comes back is written over the stored setting
                    // below. In any other mode nothing is unassigned.
                    desiredRingId = null;
                }

                // Any other CloudUpdateMode value means a Windows Update Ring is not applicable:
                // if a ring from a previous configuration exists, unassign it.
                if (modeEnum != CloudUpdateModeEnum.Wufb)
                {
                    // Assigning the ring with a null group removes its assignment, while the ring
                    // id itself stays stored in the profile.
                    if (!string.IsNullOrEmpty(desiredRingId))
                    {
                        _taskManager.Write($"CloudUpdateMode is '{modeEnum}' (not Wufb) for group '{groupId}'; unassigning existing WUfB Update Ring '{desiredRingId}'.");
                        await mos.AssignWindowsUpdateRingAsync(o365Settings, desiredRingId, null);
                    }
                    else
                    {
                        _taskManager.Write($"CloudUpdateMode is '{modeEnum}' (not Wufb) for group '{groupId}'; no WUfB Update Ring exists yet, nothing to do.");
                    }
                    // Returning before the permission check means the non-Wufb path never requires
                    // Graph write permissions for WUfB.
                    return;
                }

                // Checked only in Wufb mode, just before the ring is written to Graph.
                EnsureGraphWritePermissionsForWufb(organization.Id);

                // A missing CloudUpdateSettings value falls back to a fresh CloudUpdateSettings
                // object rather than failing.
                var updateRingSettings = settings[WinAgentSettingsKey.CloudUpdateSettings].Get<CloudUpdateSettings>()
                    ?? new CloudUpdateSettings();

                // Active hours are stored as hour numbers and converted to a TimeSpan, so 8
                // becomes 08:00; a null hour is sent as null.
                var ring = new WindowsUpdateRing
                {
                    Id = desiredRingId,
                    Name = GetWindowsUpdateRingName(organization.OrganizationId, settings),
                    QualityUpdatesDeferralPeriodInDays = updateRingSettings.QualityUpdatesDeferralPeriodInDays,
                    FeatureUpdatesDeferralPeriodInDays = updateRingSettings.FeatureUpdatesDeferralPeriodInDays,
                    QualityUpdatesPaused = updateRingSettings.QualityUpdatesPaused,
                    FeatureUpdatesPaused = updateRingSettings.FeatureUpdatesPaused,
                    AutomaticUpdateMode = updateRingSettings.AutomaticUpdateMode,
                    ActiveHoursStart = updateRingSettings.ActiveHoursStart != null ? TimeSpan.FromHours(updateRingSettings.ActiveHoursStart.Value) : null,
                    ActiveHoursEnd = updateRingSettings.ActiveHoursEnd != null ? TimeSpan.FromHours(updateRingSettings.ActiveHoursEnd.Value) : null,
                    DeadlineForFeatureUpdatesInDays = updateRingSettings.DeadlineForFeatureUpdatesInDays,
                    DeadlineForQualityUpdatesInDays = updateRingSettings.DeadlineForQualityUpdatesInDays,
                    DeadlineGracePeriodInDays = updateRingSettings.DeadlineGracePeriodInDays
                };

                _taskManager.Write($"Setting up WUfB Update Ring '{ring.Name}' for group '{groupId}'.");

                // The id returned here is the one stored and assigned from now on, and it may
                // differ from the requested id.
                var assignedRingId = await mos.SetWindowsUpdateRingAsync(o365Settings, ring);

                // Persist the UpdateRingObjectId - keep the
                // WinAgentSettingsKey.AzureWindowsUpdateRingObjectId setting in sync.
                if (!string.Equals(assignedRingId, desiredRingId, StringComparison.Ordinal))
                {
                    // The comparison is ordinal. For example, a desired null and a returned "abc"
                    // store "abc", while equal ids skip the save entirely.
                    settings[WinAgentSettingsKey.AzureWindowsUpdateRingObjectId].StringValue = assignedRingId;
                    SaveProfileObjectIds(settings);
                }

                // The id is saved before the assignment, so it stays stored even if the assignment
                // call throws.
                await mos.AssignWindowsUpdateRingAsync(o365Settings, assignedRingId, groupId);

                _taskManager.Write($"WUfB Update Ring '{ring.Name}' (id: {assignedRingId}) assigned to group '{groupId}'.");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error in SetupWindowsUpdateRingForGroup. Org Id:'{organization.Id}'. GroupId:'{groupId}'.");
            }
        }
    }
}
