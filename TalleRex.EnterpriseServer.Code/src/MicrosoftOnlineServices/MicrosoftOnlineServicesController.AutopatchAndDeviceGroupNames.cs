/*
 * Keeps Azure AD device groups tied to Windows agent templates in step with an organization's
 * devices, and reports each outcome through the task manager. The enable and disable entry points
 * both go through SyncTemplateUpdateModeGroups. That method loads the template, checks that it
 * belongs to the organization, gets the online-services proxy and its settings, builds the group
 * name from the organization id and the template name, resolves the group, collects the template's
 * devices and passes everything to SyncUpdateModeGroups. SetGroupDevicesLoggedAsync pushes a
 * membership list and logs what was added, removed or failed, using a database lookup to turn
 * failed device ids into names.
 */
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Maps Azure AD device ids to their CloudUpdateReadiness values for a
        /// given organization. Devices are restricted to the organization;
        /// entries whose AzureAdId is null are skipped. On the (unlikely) event of duplicate AzureAdId
        /// values inside the organization, the CloudUpdateReadiness on the device with the highest
        /// database Id (i.e. the most recently registered) wins.
        /// </summary>
        /// <param name="orgItemId">Organization's service provider item id.</param>
        /// <returns>Map of lowercased Azure AD device id -> CloudUpdateReadiness value.</returns>
        private Dictionary<string, CloudUpdateReadiness> GetCloudUpdateReadinessByAzureAdId(int orgItemId)
        {
            // The context lives only for this method, so the query must be fully run into the
            // dictionary before the using block ends.
            using (EnterpriseServerContext context = _dbContextFactory.Create())
            {
                // Filtering and the join run in the database. AsEnumerable moves grouping to
                // memory so the key can be built with ToString. For example, if devices with IDs 5
                // and 9 share one AzureAdId, the readiness of device 9 is kept. Lookups on the
                // result ignore case.
                return context.Device
                    .Where(d => d.ItemID.HasValue && d.ItemID.Value == orgItemId && !d.Deleted)
                    .Join(
                        context.DeviceInfo,
                        d => d.ID,
                        info => info.Id,
                        (d, info) => new { d, info })
                    .Where(x => x.info.AzureAdId.HasValue)
                    .Select(x => new
                    {
                        AzureAdId = x.info.AzureAdId,
                        ID = x.d.ID,
                        CloudUpdateReadiness = x.d.CloudUpdateReadiness
                    })
                    .AsEnumerable()
                    .GroupBy(d => d.AzureAdId.Value.ToString())
                    .ToDictionary(
                        g => g.Key,
                        g => (CloudUpdateReadiness)g.OrderByDescending(d => d.ID).First().CloudUpdateReadiness,
                        StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Sends the device ids to the proxy as the group's membership and retries through
        /// RetryReadAsync. Per-device failures in the result are written to the log, not thrown.
        /// </summary>
        private async Task SetGroupDevicesLoggedAsync(
            Organization organization,
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings o365Settings,
            string groupId,
            string groupName,
            string[] devices)
        {
            // Log the intended membership before the call so it's explicit what's being attempted,
            // even if the API considers the call a no-op or fails for some devices.
            _taskManager.Write($"SetGroupDevices: group='{groupName}', deviceCount={devices.Length}, devices=[{string.Join(", ", devices)}]");

            // The label string only names the operation in retry log output. The lambda is
            // re-invoked on each attempt.
            DeviceGroupOperationResult syncResult = await IntuneGroupMembershipOps.RetryReadAsync<DeviceGroupOperationResult>(
                () => mos.SetGroupDevicesAsync(o365Settings, groupId, devices),
                _taskManager,
                "SetGroupDevices for group '" + groupName + "'");

            // Uses the group name and id reported back in the result, not the groupName argument,
            // so the logs show what the service actually touched.
            string groupIdentity = $"'{syncResult.GroupName}' (id: {syncResult.GroupId})";
            if (syncResult.SucceededDeviceIds.Length > 0)
            {
                _taskManager.Write(
                    $"SetGroupDevices: added {syncResult.SucceededDeviceIds.Length} device(s) to group {groupIdentity}: [{string.Join(", ", syncResult.SucceededDeviceIds)}]");
            }

            if (syncResult.RemovedDeviceIds.Length > 0)
            {
                _taskManager.Write(
                    $"SetGroupDevices: removed {syncResult.RemovedDeviceIds.Length} device(s) from group {groupIdentity}: [{string.Join(", ", syncResult.RemovedDeviceIds)}]");
            }

            // Returning here skips the database name lookup below whenever there are no errors.
            if (!syncResult.HasErrors)
            {
                _taskManager.Write("SetGroupDevices completed for group " + groupIdentity);
                return;
            }

            // Resolve server-side names for the failed Azure AD device ids so the warning/error
            // messages are human-readable.
            Dictionary<string, string> deviceNamesById = GetOrganizationDeviceNamesByAzureAdId(organization.Id);
            // Trims and lowercases the id before the lookup, so " ABC " is looked up as "abc". Ids
            // that match no name are shown raw, as they came from the service.
            string FormatFailedDevice(string deviceId)
            {
                string normalized = (deviceId ?? string.Empty).Trim().ToLowerInvariant();
                return deviceNamesById.TryGetValue(normalized, out string name)
                    ? $"'{name}'"
                    : $"[deviceId: {deviceId}]";
            }

            // Errors holds add failures keyed by device id, with the service's message as the
            // value. Only the exact not-found message is downgraded to a warning.
            foreach (var addFailure in syncResult.Errors)
            {
                string message = string.Format(
                    "SetGroupDevices: failed to add device {0} to group {1}: {2}",
                    FormatFailedDevice(addFailure.Key),
                    groupIdentity,
                    addFailure.Value);
                // A device not found in Azure AD is reported as a warning, not an error.
                if (addFailure.Value == "Device not found in Azure AD devices.")
                {
                    _taskManager.WriteWarning(message);
                }
                else
                {
                    _taskManager.WriteError(message);
                }
            }

            // Every remove failure is logged as an error, with no warning case.
            foreach (var removeFailure in syncResult.RemoveErrors)
            {
                _taskManager.WriteError(
                    $"SetGroupDevices: failed to remove device {FormatFailedDevice(removeFailure.Key)} from group {groupIdentity}: {removeFailure.Value}");
            }
        }

        /// <summary>
        /// Enable and disable differ here only in the operation label passed on, which appears in
        /// the log lines.
        /// </summary>
        public Task EnableAutopatchDevicesGroup(int orgItemId, int templateId)
        {
            return SyncTemplateUpdateModeGroups(orgItemId, templateId, "EnableAutopatchDevicesGroup");
        }

        public Task DisableAutopatchDevicesGroup(int orgItemId, int templateId)
        {
            return SyncTemplateUpdateModeGroups(orgItemId, templateId, "DisableAutopatchDevicesGroup");
        }

        /// <summary>
        /// Any exception is caught and logged, so the returned task completes without faulting. A
        /// missing template logs an error and stops before any remote call.
        /// </summary>
        private async Task SyncTemplateUpdateModeGroups(int orgItemId, int templateId, string operation)
        {
            try
            {
                _taskManager.Write("Start " + operation);

                WinAgentSettings template = _windowsAgentController.Value.GetWinAgentSettings(templateId);
                if ((object)template == null)
                {
                    _taskManager.WriteError($"Template with ID {templateId} not found.");
                    return;
                }

                // Runs before any organization data is read or any remote service is called.
                _securityContext.CheckTemplateBelongsToOrganization(template.ItemId, orgItemId);

                Organization organization = _organizationController.Value.GetOrganization(orgItemId);
                // The out parameter o365Settings is filled by this call and must be passed to
                // every later proxy call.
                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, orgItemId);
                string groupName = GetDeviceGroupName(organization.OrganizationId, template);
                // The resolved group may be null. The null-conditional below then passes a null
                // group id on to the sync.
                Microsoft365Group group = await ResolveDevicesGroupAsync(mos, o365Settings, template, groupName);

                // A template that has no devices yields an empty array, so the sync still runs
                // with an empty device list.
                string[] devices = GetOrganizationDevicesGroupedByTemplates(orgItemId).TryGetValue(templateId, out List<string> list)
                    ? list.ToArray()
                    : Array.Empty<string>();

                await SyncUpdateModeGroups(organization, template, group?.ObjectId, devices, mos, o365Settings);

                _taskManager.Write(operation + " completed");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error in " + operation);
            }
        }

        /// <summary>
        /// Reads the group's membership back to confirm the move. A null result counts as an empty
        /// group, ids are compared ignoring case, and read failures become warnings instead of
        /// errors.
        /// </summary>
        private async Task LogDevicesGroupMembershipAsync(
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings o365Settings,
            string groupName,
            string groupId,
            string deviceId)
        {
            try
            {
                // The device count logged below is the full size of the group, not just this
                // device.
                string[] groupDevices = await mos.GetGroupDevicesIdsAsync(o365Settings, groupId) ?? Array.Empty<string>();
                if (groupDevices.Any(x => string.Equals(x, deviceId, StringComparison.OrdinalIgnoreCase)))
                {
                    _taskManager.Write($"Device {deviceId} is a member of devices group '{groupName}' (id: {groupId}); the group now has {groupDevices.Length} device(s)");
                    return;
                }

                _taskManager.WriteWarning($"Device {deviceId} is NOT a member of devices group '{groupName}' (id: {groupId}) after the move; the group has {groupDevices.Length} device(s)");
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, $"Could not read back the membership of devices group '{groupName}' (id: {groupId})");
            }
        }

        /// <summary>
        /// Both names go through the fallback overload. With an empty oldGroupName, organization
        /// "ORG1" and template "Main", the old name becomes "ORG1-Main". Exceptions are logged, not
        /// rethrown.
        /// </summary>
        public async Task RenameDevicesGroup(int orgItemId, string oldGroupName, string newGroupName, string templateName)
        {
            try
            {
                _taskManager.Write("Start ChangeDevicesGroupName");

                Organization org = _organizationController.Value.GetOrganization(orgItemId);
                // The proxy call fills o365Settings through its out parameter before
                // RenameDevicesGroupAsync is invoked, so the settings are ready when passed.
                await _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, orgItemId)
                    .RenameDevicesGroupAsync(o365Settings, GetDeviceGroupName(org.OrganizationId, oldGroupName, templateName), GetDeviceGroupName(org.OrganizationId, newGroupName, templateName));

                _taskManager.Write("ChangeDevicesGroupName Completed");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error in ChangeDevicesGroupName");
            }
        }

        /// <summary>
        /// An explicit group name wins. Only a null or empty name falls back to
        /// "&lt;organizationId&gt;-&lt;templateName&gt;".
        /// </summary>
        private static string GetDeviceGroupName(string organizationId, string groupName, string templateName)
        {
            if (!string.IsNullOrEmpty(groupName))
            {
                return groupName;
            }

            return organizationId + "-" + templateName;
        }

        /// <summary>
        /// Has no override. The name is always the organization id joined to the template name, so
        /// renaming a template changes the group it resolves to.
        /// </summary>
        private static string GetDeviceGroupName(string organizationId, WinAgentSettings settings)
            => organizationId + "-" + settings.Name;

        /// <summary>
        /// For organization "ORG1" and template "Main" this gives "ORG1-Main-Profile".
        /// </summary>
        private static string GetProfileName(string organizationId, WinAgentSettings settings)
            => organizationId + "-" + settings.Name + "-Profile";

        /// <summary>
        /// Same lookup as in SyncTemplateUpdateModeGroups, but keyed by the data model's Id. An
        /// unknown template yields an empty array.
        /// </summary>
        private string[] GetTemplateDevices(int orgItemId, WinAgentSettingsDataModel template)
        {
            if (!GetOrganizationDevicesGroupedByTemplates(orgItemId).TryGetValue(template.Id, out List<string> devices))
            {
                return Array.Empty<string>();
            }

            return devices.ToArray();
        }

        /// <summary>
        /// Maps Azure AD device ids to the corresponding device names
        /// for a given organization. Devices are restricted to
        /// the organization; entries whose AzureAdId is null are skipped.
        /// </summary>
        /// <param name="orgItemId">Organization's service provider item id.</param>
        /// <returns>
        /// Map of lowercased Azure AD device id -> device name. On the (unlikely) event of duplicate
        /// AzureAdId values inside the organization, the name of the device with the highest database
        /// Id (i.e. the most recently registered) wins.
        /// </returns>
        private Dictionary<string, string> GetOrganizationDeviceNamesByAzureAdId(int orgItemId)
        {
            // The query is enumerated by the foreach inside this using block, while the context is
            // still open.
            using (EnterpriseServerContext context = _dbContextFactory.Create())
            {
                // Sorting by ID in descending order happens in the database. The loop below relies
                // on it by keeping only the first name seen for each key.
                var devices = context.Device
                    .Where(d => d.ItemID.HasValue && d.ItemID.Value == orgItemId && !d.Deleted)
                    .Join(
                        context.DeviceInfo,
                        d => d.ID,
                        info => info.Id,
                        (d, info) => new { d, info })
                    .Where(x => x.info.AzureAdId.HasValue)
                    .OrderByDescending(x => x.d.ID)
                    .Select(x => new { AzureAdId = x.info.AzureAdId, x.d.Name });

                // Created with the default comparer, so unlike the readiness map, keys must match
                // the ToString output exactly.
                var result = new Dictionary<string, string>();
                foreach (var d in devices)
                {
                    string key = d.AzureAdId.Value.ToString();
                    // Skipping keys that are already present keeps the highest-ID device's name.
                    // Without the ordering above, the winner would depend on the database's row
                    // order.
                    if (!result.ContainsKey(key))
                    {
                        result[key] = d.Name;
                    }
                }
                return result;
            }
        }
    }
}
