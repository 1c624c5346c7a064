/*
 * Runs organization-level device operations through a Microsoft Online Services proxy and settings
 * resolved per organization item, and supports the devices-group sync for Windows agent device
 * profiles. Most public methods call GetMicrosoftOnlineService and hand the call to the proxy;
 * several wrap it in a task scope that logs and rethrows failures. LinkTalleRexDevices matches
 * Defender machines to local device rows by Entra device id. The devices-group helpers record a
 * new group id on a profile and compare the stored value before and after the write. They also
 * wait for Graph to make a new group readable and report other groups holding the same display
 * name.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Virtualization;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Templates;
using OpenAI.Chat;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Azure.Devices;
using Microsoft.Graph.Models;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        // Links Microsoft Defender devices to TalleRex devices using the Entra device id.
        private void LinkTalleRexDevices(int itemId, List<DefenderMachine> machines)
        {
            // Keeps only ids that parse as a non-empty Guid, once each. For example, two machines
            // with the same id and one with "x" yield a one-element list.
            var ids = machines
                .Select(m => Guid.TryParse(m.AadDeviceId, out var parse) && parse != Guid.Empty ? (Guid?)parse : null)
                .Where(id => id.HasValue)
                .Select(id => id.Value)
                .Distinct()
                .ToList();

            // Returns before opening a database context when nothing can match, leaving every
            // machine unchanged.
            if (ids.Count == 0)
                return;

            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    // Joins Device to DeviceInfo on id, limited to this item's non-deleted rows
                    // whose AzureAdId is in the list. ToList runs the query before GroupBy, so
                    // grouping happens in memory. When several live devices share one Entra id,
                    // the highest Device ID wins: rows 12 and 40 with the same AzureAdId map that
                    // id to 40.
                    var linked = db.Device
                        .Join(db.DeviceInfo, d => d.ID, info => info.Id,
                            (d, info) => new { d, info })
                        .Where(h => h.d.ItemID == itemId
                            && !h.d.Deleted
                            && h.info.AzureAdId != null
                            && ids.Contains(h.info.AzureAdId.Value))
                        .Select(h => new { h.d.ID, AzureAdId = h.info.AzureAdId.Value })
                        .ToList()
                        .GroupBy(x => x.AzureAdId)
                        .ToDictionary(g => g.Key, g => g.Max(x => x.ID));

                    // Matching uses the parsed Guid, so formatting or casing differences in
                    // AadDeviceId still find the dictionary entry. Empty-Guid ids parse but were
                    // never queried, so they find nothing.
                    foreach (var machine in machines)
                    {
                        // Machines whose id does not parse, or has no live device, are left
                        // untouched and keep whatever TalleRexDeviceId they already carried.
                        if (Guid.TryParse(machine.AadDeviceId, out var aadId) &&
                            linked.TryGetValue(aadId, out var talleRexDeviceId))
                            machine.TalleRexDeviceId = talleRexDeviceId;
                    }
                }
            }
            catch (Exception ex)
            {
                // A lookup failure must not break the device listing.
                _taskManager.WriteWarning($"Could not link Defender devices to TalleRex devices for organization {itemId}: {ex.Message}");
            }
        }

        /// <summary>
        /// Shared wrapper for Defender reads. It opens a task scope named by action, resolves the
        /// proxy and settings, and calls read only when a proxy and a tenant id exist. The NoTenant
        /// exception is thrown inside the try, so it is logged by one of the catch blocks before
        /// leaving. Every failure is rethrown with its original stack.
        /// </summary>
        private T RunDefenderRead<T>(int itemId, string action, string what,
            Func<MicrosoftOnlineServicesProxy, OrganizationO365Settings, T> read)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, action, itemId))
            {
                try
                {
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
                    // The null-conditional also covers null settings, which takes the same
                    // NoTenant path as a missing tenant id.
                    if (mos == null || o365Settings?.TenantId == null)
                        throw DefenderTriageErrors.NoTenant(what, itemId);
                    return read(mos, o365Settings);
                }
                catch (KeyNotFoundException ex)
                {
                    // KeyNotFoundException is written as a plain task message without the
                    // exception details, unlike the error entry below.
                    _taskManager.Write(ex.Message);
                    throw;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"{what} could not be read for organization {itemId}.");
                    throw;
                }
            }
        }


        /// <summary>
        /// Returns an empty array when no proxy is resolved for the organization. Any exception is
        /// written to the task log and rethrown.
        /// </summary>
        public ManagedDeviceInfo[] GetManagedDevices(int orgItemId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_MANAGED_DEVICES", orgItemId))
            {
                try
                {
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
                    return mos != null ? mos.GetManagedDevices(o365Settings) : [];
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Passes both the device id and the object id to the proxy's delete call under the
        /// DELETE_MANAGED_DEVICE task. Failures are logged and rethrown.
        /// </summary>
        public async Task DeleteUnmanagedDevice(int orgItemId, string deviceId, string objectId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "DELETE_MANAGED_DEVICE", orgItemId))
            {
                try
                {
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
                    await mos.DeleteManagedDeviceAsync(o365Settings, deviceId, objectId);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes by Entra device id through the proxy's Intune delete call, with the same
        /// log-and-rethrow handling.
        /// </summary>
        public async Task DeleteIntuneManagedDevice(int orgItemId, string azureAdDeviceId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "DELETE_INTUNE_MANAGED_DEVICE", orgItemId))
            {
                try
                {
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
                    await mos.DeleteIntuneManagedDeviceAsync(o365Settings, azureAdDeviceId);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// This method and the four after it run without a task scope, so any failure reaches the
        /// caller without a task log entry.
        /// </summary>
        public async Task<bool> OffboardMdeDevice(int orgItemId, string aadDeviceId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
            return await mos.OffboardMdeDeviceAsync(o365Settings, aadDeviceId);
        }

        public async Task<bool> IsAzureAdDeviceExists(int orgItemId, string azureAdDeviceId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
            return await mos.IsAzureAdDeviceExistsAsync(o365Settings, azureAdDeviceId);
        }

        public async Task<string> FindManagedDeviceIdByAzureAdDeviceId(int orgItemId, string azureAdDeviceId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
            return await mos.FindManagedDeviceIdByAzureAdDeviceIdAsync(o365Settings, azureAdDeviceId);
        }

        public async Task<ManagedDevicePrimaryUser> GetManagedDevicePrimaryUser(int orgItemId, string managedDeviceId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
            return await mos.GetManagedDevicePrimaryUserAsync(o365Settings, managedDeviceId);
        }

        public async Task<DeviceUpdateRingState[]> GetDeviceUpdateRingStates(int orgItemId, string azureAdDeviceId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
            return await mos.GetDeviceUpdateRingStatesAsync(o365Settings, azureAdDeviceId);
        }

        /// <summary>
        /// The await sits inside the using block, so the task scope stays open until the
        /// definitions arrive or the call fails.
        /// </summary>
        public async Task<IntuneConfigurationSettingDefinition[]> GetDeviceConfigurationSettingsDefinitions(int orgItemId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_DEVICE_CONFIGURATION_SETTING_DEFINITION", orgItemId))
            {
                try
                {
                    var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
                    return await proxy.GetDeviceConfigurationSettingsDefinitionsAsync(o365Settings);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Created on first access and kept in _devicesGroupLock, so later accesses reuse the same
        /// instance.
        /// </summary>
        private DevicesGroupLock DevicesGroupLockService =>
            _devicesGroupLock ?? (_devicesGroupLock = new DevicesGroupLock(_dbContextFactory, _taskManager));

        private void SaveProfileObjectIds(WinAgentSettings settings)
        {
            // Stores the profile through the Windows agent controller with a clone and
            // sendCommand: false. PersistDevicesGroupId relies on this save before it reads the
            // stored value back.
            _windowsAgentController.Value.CreateOrUpdateWinAgentSettings(settings.Clone(), sendCommand: false);
        }

        // Reads the value stored on the profile row before and after the write rather
        // than the cached WinAgentSettings the sync is working from, so each comparison
        // is made against what is actually recorded.
        private void PersistDevicesGroupId(WinAgentSettings settings, string groupId, string groupName, string createdBy)
        {
            // Read before the in-memory settings are changed, so previous reflects what was
            // recorded, not the value assigned next.
            var previous = TryReadStoredDevicesGroupId(settings);

            // Updates the in-memory settings as well, so the rest of the sync works from the new
            // id.
            settings[WinAgentSettingsKey.AzureDevicesGroupId].StringValue = groupId;
            SaveProfileObjectIds(settings);

            _taskManager.Write($"Devices group '{groupName}' (id: {groupId}) created by {createdBy} for device profile '{settings.Name}' (id: {settings.Id})");

            // Example: stored "A", new "B" reports A as orphaned. An empty stored value, or one
            // equal to groupId apart from case, reports nothing.
            if (!string.IsNullOrEmpty(previous) && !string.Equals(previous, groupId, StringComparison.OrdinalIgnoreCase))
                _taskManager.WriteError($"Device profile '{settings.Name}' (id: {settings.Id}) recorded devices group id {previous} before {createdBy} created {groupId}, and that record has now been replaced. Group {previous} is left in Entra with no device profile pointing at it and should be deleted there - check its name, membership and any Intune assignments pointing at it first. Either it was deleted out of band and its id was never cleared, or a second devices group creator ran at the same time.");

            // A second read confirms the save took effect. If the read fails it returns null and
            // the check is skipped.
            var afterWrite = TryReadStoredDevicesGroupId(settings);
            if (!string.IsNullOrEmpty(afterWrite) && !string.Equals(afterWrite, groupId, StringComparison.OrdinalIgnoreCase))
                _taskManager.WriteError($"Device profile '{settings.Name}' (id: {settings.Id}) still records devices group id {afterWrite} after {createdBy} created {groupId} and wrote that id to the profile, so the write did not take effect. Group {groupId} is left in Entra with no device profile pointing at it and should be deleted there, and the profile still points at {afterWrite} - check both in Entra before removing anything.");
        }

        /// <summary>
        /// Any read failure is logged as a warning and returns null. Null, like a missing profile,
        /// makes both comparisons in PersistDevicesGroupId treat the id as unrecorded.
        /// </summary>
        private string TryReadStoredDevicesGroupId(WinAgentSettings settings)
        {
            try
            {
                var stored = _windowsAgentController.Value.GetWinAgentSettings(settings.Id);
                return stored?[WinAgentSettingsKey.AzureDevicesGroupId].StringValue;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, $"Could not read the devices group id recorded for device profile '{settings.Name}' (id: {settings.Id}).");
                return null;
            }
        }

        // The create operations return the group id before Graph has made the new
        // group readable by that same id, and every step after them starts by fetching
        // the group by id. Waiting here - rather than adding another retry inside each
        // step - removes the stale-read failure from the path that creates a group.
        private async Task WaitForDevicesGroupReadableAsync(MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings o365Settings, string groupId, WinAgentSettings settings)
        {
            // With no id there is nothing to wait for, so the dependent steps run at once.
            if (string.IsNullOrEmpty(groupId))
                return;

            // Allows up to 8 reads with 1-second pauses between them, about 7 seconds of waiting
            // at most.
            const int maxAttempts = 8;
            const int delayMs = 1000;

            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    var group = await mos.GetMicrosoft365GroupAsync(o365Settings, groupId);
                    // A group returned with an empty ObjectId counts as not yet readable and the
                    // loop continues.
                    if (group != null && !string.IsNullOrEmpty(group.ObjectId))
                    {
                        // Logs only when retries were needed; a first-try success stays silent.
                        if (attempt > 1)
                            _taskManager.Write($"Devices group {groupId} became readable in Entra after {attempt} attempt(s).");
                        return;
                    }
                }
                catch (BusinessErrorException ex) when (ex.Errors != null &&
                    ex.Errors.Any(e => string.Equals(e?.Code, GraphResourceNotFoundCode, StringComparison.OrdinalIgnoreCase)))
                {
                    // Not visible yet on the backend the read landed on - keep waiting.
                }
                catch (Exception ex)
                {
                    // Any other failure is not about replication lag, so waiting longer
                    // cannot fix it. Fall through and let the dependent step surface it.
                    _taskManager.WriteWarning(ex,
                        $"Error while waiting for devices group {groupId} of device profile '{settings.Name}' (id: {settings.Id}) to become readable in Entra. Continuing.");
                    return;
                }

                // Skips the pause after the last attempt and goes straight to the warning below.
                if (attempt < maxAttempts)
                    await Task.Delay(delayMs);
            }

            // Reached only when every attempt saw no readable group or a not-found error. The
            // method never throws, so the sync continues either way.
            _taskManager.WriteWarning($"Devices group {groupId} of device profile '{settings.Name}' (id: {settings.Id}) was created but is still not readable by object id in Entra after {maxAttempts} attempt(s). The steps that address it by id may fail on this pass and will be retried on the next one.");
        }

        /// <summary>
        /// Looks up every group carrying the expected display name, excluding the resolved group.
        /// Each remaining id is reported as an info message if another profile records it, or as a
        /// warning if none does.
        /// </summary>
        private async Task WarnIfAnotherGroupHoldsExpectedNameAsync(MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings o365Settings, WinAgentSettings settings, string expectedGroupName, string resolvedGroupId)
        {
            try
            {
                // Without a resolved group there is nothing to compare the name holders against.
                if (string.IsNullOrEmpty(resolvedGroupId))
                    return;

                // A null result counts as empty. Ids are compared case-insensitively, so with
                // resolved "R" a result of G1, g1 and R leaves one match, G1.
                var matches = ((await mos.GetMicrosoft365GroupsByDisplayNameAsync(o365Settings, expectedGroupName)) ?? [])
                    .Where(g => g != null && !string.IsNullOrEmpty(g.ObjectId))
                    .Select(g => g.ObjectId)
                    .Where(objectId => !string.Equals(objectId, resolvedGroupId, StringComparison.OrdinalIgnoreCase))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToArray();

                if (matches.Length == 0)
                    return;

                foreach (var objectId in matches)
                {
                    // Looks for profiles other than this one that record objectId as their devices
                    // group id. A non-empty result marks that group as owned by another profile.
                    var owners = GetOtherProfilesSharingObjectId(settings, WinAgentSettingsKey.AzureDevicesGroupId, objectId);

                    if (owners.Length > 0)
                        _taskManager.Write($"The name '{expectedGroupName}' expected by device profile '{settings.Name}' (id: {settings.Id}) is also carried by group {objectId}, which belongs to device profile(s) {string.Join(", ", owners)}. That profile renames it back on its own pass; this profile keeps using its own group {resolvedGroupId}.");
                    else
                        _taskManager.WriteWarning($"Two Entra groups carry the name '{expectedGroupName}': {resolvedGroupId}, used by device profile '{settings.Name}' (id: {settings.Id}), and {objectId}, which no device profile records. The untracked one is a leftover duplicate - resolving this profile's group by name could adopt it instead of the real one, so it should be deleted in Entra. Check its membership and any Intune assignments pointing at it first.");
                }
            }
            catch (BusinessErrorException ex) when (ex.Errors != null &&
                ex.Errors.Any(e => string.Equals(e?.Code, GraphResourceNotFoundCode, StringComparison.OrdinalIgnoreCase)))
            {
                // The group the name just resolved to is not readable yet, so the
                // candidate list cannot be checked reliably. It will be seen next pass.
                _taskManager.Write($"Skipped the duplicate-name check for '{expectedGroupName}': the group the name resolved to is not readable in Entra right now.");
            }
            catch (Exception ex)
            {
                // This check only reports duplicates; it must never block the sync itself.
                _taskManager.WriteWarning(ex,
                    $"Could not check whether another Entra group holds the name '{expectedGroupName}' for device profile '{settings.Name}' (id: {settings.Id}).");
            }
        }
    }
}
