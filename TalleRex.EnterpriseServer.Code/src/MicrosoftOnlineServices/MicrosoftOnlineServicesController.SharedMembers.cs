using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    // Members several parts share.
    public partial class MicrosoftOnlineServicesController
    {
        // The account types whose Exchange Online service plans EnableExchangeOnlineServicePlans turns back on
        // (the older layer's EnableExchangeOnlineServicePlans read user and room mailbox accounts).
        private static readonly ExchangeAccountType[] ExchangeOnlineServicePlanAccountTypes =
            { ExchangeAccountType.User, ExchangeAccountType.RoomMailbox };

        private List<ExchangeAccount> GetExchangeAccountsByTypes(int itemId, ExchangeAccountType accountType) =>
            _exchangeServerController.Value.GetAccounts(itemId, accountType) ?? new List<ExchangeAccount>();

        // Graph application roles the tenant application needs for the mailbox export (Graph's mailbox
        // import/export API and the folder list it walks), the WUfB update rings, and the devices groups.
        private static readonly string[] MailboxArchiveExportGraphRoles = { "MailboxItem.ImportExport.All", "MailboxFolder.Read.All" };
        private static readonly string[] WufbProvisioningGraphRoles = { "DeviceManagementConfiguration.ReadWrite.All" };
        private static readonly string[] DevicesGroupGraphRoles = { "Group.ReadWrite.All", "GroupMember.ReadWrite.All" };

        // Where the server agent's error text leaves the message and turns into diagnostics: a stack
        // trace ("   at ...", "--- End of"), an inner exception ("--->"), and a line naming an exception type.
        private static readonly string[] ProxyErrorSectionMarkers = { "Stack trace:", "StackTrace:", "--->", "\n   at ", "--- End of" };
        private static readonly Regex ProxyErrorTypeLine =
            new Regex(@"(?m)^\s*(?:[A-Za-z_][A-Za-z0-9_]*\.)+[A-Za-z_][A-Za-z0-9_]*Exception\b", RegexOptions.Compiled);

        /// <summary>
        /// The devices group of a device profile, as CreateDevicesGroup resolves it: the existing group
        /// (by its stored id or name), else a new group whose id is stored on the profile. Call under
        /// DevicesGroupLockService, as the other devices group callers do.
        /// </summary>
        private async Task<DevicesGroupEnsureResult> EnsureDevicesGroupAsync(MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings o365Settings, WinAgentSettings settings, string groupName)
        {
            var existingGroup = await ResolveDevicesGroupAsync(mos, o365Settings, settings, groupName);
            if (existingGroup != null)
            {
                return new DevicesGroupEnsureResult(existingGroup, null);
            }

            var createdGroupId = await CreateDeviceGroupAsync(groupName, mos, o365Settings);
            PersistDevicesGroupId(settings, createdGroupId, groupName, "the device profile change");
            return new DevicesGroupEnsureResult(null, createdGroupId);
        }

        // Group: the group found; RenamedOldName: the id of a group just created (ChangeDeviceGroup waits
        // for it to become readable), null when an existing group was found.
        private sealed record DevicesGroupEnsureResult(Microsoft365Group Group, string RenamedOldName);

        // The O365 resource groups (TalleRex.EnterpriseServer.DataBase Migration3348) whose licences include Microsoft Defender for Endpoint, the
        // machine data SyncAzureDefenderInternal reads.
        private static readonly string[] DefenderResourceGroups =
            { "DefenderForEndpointPlan1", "DefenderForEndpointPlan2", "DefenderForEndpointBusiness" };

        /// <summary>
        /// Saves one Defender machine with its vulnerabilities and recommendations in one SaveChanges, as the Defender
        /// sync does per device (the catalog's shared rows are saved by the caller first); a null context means one of its own.
        /// </summary>
        private void SaveDefenderMachine(int orgItemId, DefenderDevicePackage item, EnterpriseServerContext context,
            List<(int, Guid?, string[])> devicesDic, AzureDefenderCatalog catalog)
        {
            using var ownContext = context == null ? _dbContextFactory.Create() : null;
            var dbContext = context ?? ownContext;
            var machine = SyncAzureDefenderMachine(orgItemId, dbContext, devicesDic, item);
            SyncAzyreDefenderVulnerabilities(dbContext, machine, item);
            SyncAzureDefenderRecommendations(dbContext, machine, item);
            dbContext.SaveChanges();
        }

        private bool IsOperatingSystemSupported(string operatingSystemCaption) =>
            !string.IsNullOrEmpty(operatingSystemCaption)
            && _supportedOperatingSystems.Any(s => operatingSystemCaption.Contains(s, StringComparison.InvariantCultureIgnoreCase));

        // An organization in Azure AD migration mode takes its devices out of Windows Autopilot instead of enrolling them.
        private bool IsOrgMigrationModeEnabled(int orgItemId) =>
            _windowsAgentController.Value.IsOrgAzureAdMigrationEnabled(orgItemId).GetAwaiter().GetResult();

        private async Task<AutopilotImportedDevice[]> GetAutopilotDevices(int orgItemId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);
            if (mos == null || settings?.TenantId == null)
            {
                return Array.Empty<AutopilotImportedDevice>();
            }

            return await Task.Run(() => mos.GetAutopilotImportedDevices(settings));
        }

        // The Windows Autopilot state stored on the device (DeviceInfo.WindowsAutopilotState): a completed import
        // is "Enrolled" (SyncDeviceWindowsAutopilot skips such devices), any other import state its name.
        private static string GetDeviceImportStatus(AutopilotDeviceImportStatus status) =>
            status == AutopilotDeviceImportStatus.Complete ? "Enrolled" : status.ToString();

        private static async Task UpdateDevice(int deviceId, string windowsAutopilotId, string windowsAutopilotState, EnterpriseServerContext context)
        {
            var deviceInfo = await context.DeviceInfo.FindAsync(deviceId);
            if (deviceInfo == null)
            {
                return;
            }

            deviceInfo.WindowsAutopilotId = Guid.TryParse(windowsAutopilotId, out var autopilotId) ? autopilotId : null;
            deviceInfo.WindowsAutopilotState = windowsAutopilotState;
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Imports the device (serial number and hardware hash) into the tenant's Windows Autopilot devices and stores the
        /// import's id and state on the device; returns that state, or the failure's message.
        /// </summary>
        private async Task<string> EnrollDeviceInWindowsAutopilot(string serialNumber, string hardwareHash, int deviceId,
            OrganizationO365Settings settings, MicrosoftOnlineServicesProxy mos, EnterpriseServerContext context)
        {
            try
            {
                var imported = await mos.AddAutopilotImportedDeviceAsync(settings, new AutopilotImportedDevice
                {
                    SerialNumber = serialNumber,
                    HardwareIdentifier = Convert.FromBase64String(hardwareHash)
                });
                var state = GetDeviceImportStatus(imported.DeviceImportStatus);
                await UpdateDevice(deviceId, imported.Id, state, context);
                _taskManager.Write($"Device with ID {deviceId} imported into Windows Autopilot ({state}).");
                return state;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Device with ID {deviceId} could not be imported into Windows Autopilot.");
                return ex.Message;
            }
        }

        // GetUsersRisksAsync runs its proxy calls off the request thread; the caller's context flows with it.
        private static class ExecutionContext
        {
            public static Task RunAs(Action action) => Task.Run(action);
        }
    }
}
