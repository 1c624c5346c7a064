/*
 * Exposes HTTP POST actions for Windows Autopilot templates, Intune compliance profiles
 * (device-based and agentless), the Windows Update and DEX dashboards, customer-portal device
 * lists and problem reports, and device settings profile edits. Each action declares its
 * permissions through Access attributes and marks scoped parameters with attributes such as
 * OrgItemId, UserId, DeviceId and DeviceGuid. It then hands its arguments on to the shared
 * _windowsAgentController field. Two actions do otherwise: ReportDeviceProblem goes to
 * _deviceProblemReports, and CopyDeviceSettingsProfile first turns a non-positive organization id
 * into null. The class keeps no state of its own beyond those two fields, so actions have no
 * required call order.
 */
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Controllers;

// ReSharper disable once CheckNamespace
public partial class esWindowsAgentController : ControllerBase
{
    /// <summary>
    /// Adding a template needs Write on the Autopilot profile permission, updating and resetting
    /// need Edit, and removal needs Delete. The template object itself carries the OrgItemId
    /// attribute instead of a separate id parameter.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaAutopilotProfile, RoleAccessType.Write)]
    public async Task AddWindowsAutopilotTemplate(
        [OrgItemId] WindowsAutopilotTemplate windowsAutopilotTemplate)
    {
        // Awaits the shared controller, so any exception from the add reaches the caller; the
        // client gets no return value.
        await _windowsAgentController.AddWindowsAutopilotTemplate(windowsAutopilotTemplate);
    }

    [HttpPost]
    [Access(PeerPerm.WaAutopilotProfile, RoleAccessType.Edit)]
    public async Task UpdateWindowsAutopilotTemplate(
        [OrgItemId] WindowsAutopilotTemplate windowsAutopilotTemplate)
    {
        // Passes the whole template object on unchanged; this action adds no checks of its own.
        await _windowsAgentController.UpdateWindowsAutopilotTemplate(windowsAutopilotTemplate);
    }

    /// <summary>
    /// Unlike add and update, remove, copy and reset take the organization id and the template id
    /// as separate parameters. The organization id is nullable, and its OrgItemId attribute sets
    /// AllowZero.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaAutopilotProfile, RoleAccessType.Delete)]
    public async Task<bool> RemoveWindowsAutopilotTemplate(
        [OrgItemId(AllowZero = true)] int? orgItemId, int id)
    {
        // The bool comes straight from the shared controller and goes back to the client as is.
        return await _windowsAgentController.RemoveWindowsAutopilotTemplate(orgItemId, id);
    }

    [HttpPost]
    [Access(PeerPerm.WaAutopilotProfile, RoleAccessType.Write)]
    public async Task<WindowsAutopilotTemplate> CopyWindowsAutopilotTemplate(
        [OrgItemId(AllowZero = true)] int? orgItemId, int id)
    {
        // Returns the template object the shared controller produces for the copy. Copying needs
        // Write, the same level as adding.
        return await _windowsAgentController.CopyWindowsAutopilotTemplate(orgItemId, id);
    }

    [HttpPost]
    [Access(PeerPerm.WaAutopilotProfile, RoleAccessType.Edit)]
    public async Task ResetWindowsAutopilotTemplateToDefault(
        [OrgItemId(AllowZero = true)] int? orgItemId, int id)
    {
        // Reset needs Edit rather than Write, the same as update, because it changes an existing
        // template.
        await _windowsAgentController.ResetWindowsAutopilotTemplateToDefault(orgItemId, id);
    }

    /// <summary>
    /// Needs only the Autopilot profile permission, with no access type given, and takes no
    /// parameters.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaAutopilotProfile)]
    [AiExposed]
    public async Task<IEnumerable<WindowsAutopilotTemplateLocaleListItem>> GetWindowsAutopilotTemplateLocaleList()
    {
        return await _windowsAgentController.GetWindowsAutopilotTemplateLocaleList();
    }

    /// <summary>
    /// Carries two Access attributes, one for Intune compliance actions and one for device settings
    /// profiles; how several attributes combine is decided where the attributes are evaluated.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaActionIntuneCompliance)]
    [Access(PeerPerm.WaDeviceSettingsProfile)]
    [AiExposed]
    public async Task<PagedData<IntuneComplianceDevicesProfile>> GetIntuneComplianceProfiles(
        string? filterValue, string? orderBy, int pageSize, int pageIndex, IntuneCompliancePlatformType[] platforms)
    {
        // Filter, ordering, paging and platform selection are all passed through; this action does
        // not check pageSize or pageIndex.
        return await _windowsAgentController.GetIntuneComplianceProfiles(filterValue, orderBy, pageSize, pageIndex, platforms);
    }

    /// <summary>
    /// Unlike the device profile list above, the agentless list is scoped by an organization id
    /// marked OrgItemId and carries only the agentless compliance permission.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaActionAgentlessCompliance)]
    [AiExposed]
    public async Task<PagedData<IntuneComplianceAgentlessProfile>> GetIntuneComplianceAgentlessProfiles(
        string? filterValue, string? orderBy, int pageSize, int pageIndex, IntuneCompliancePlatformType[] platforms,
        [OrgItemId] int orgItemId)
    {
        return await _windowsAgentController.GetIntuneComplianceAgentlessProfiles(filterValue, orderBy, pageSize, pageIndex, platforms, orgItemId);
    }

    /// <summary>
    /// Deletes by templateId alone, with no organization parameter, and needs Delete on Intune
    /// compliance actions.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaActionIntuneCompliance, RoleAccessType.Delete)]
    [AiExposed("Intune compliance templates — Deletes a shared compliance template (templateId). Device settings profiles that used it keep their own copy of its settings.")]
    public async Task DeleteIntuneComplianceTemplate(int templateId)
    {
        await _windowsAgentController.DeleteIntuneComplianceTemplate(templateId);
    }

    /// <summary>
    /// Returns the settings catalog with no parameters. Three compliance-related Access attributes
    /// are attached.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaActionIntuneCompliance)]
    [Access(PeerPerm.WaDeviceSettingsProfile)]
    [Access(PeerPerm.WaActionAgentlessCompliance)]
    [AiExposed]
    public async Task<IntuneComplianceSetting[]> GetIntuneComplianceSettings()
    {
        return await _windowsAgentController.GetIntuneComplianceSettings();
    }

    /// <summary>
    /// Although it only reads a profile, all three of its Access attributes name the Edit access
    /// type.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaActionIntuneCompliance, RoleAccessType.Edit)]
    [Access(PeerPerm.WaActionAgentlessCompliance, RoleAccessType.Edit)]
    [Access(PeerPerm.WaDeviceSettingsProfile, RoleAccessType.Edit)]
    [AiExposed]
    public async Task<IntuneComplianceDevicesProfile> GetIntuneComplianceProfile(int templateId)
    {
        return await _windowsAgentController.GetIntuneComplianceProfile(templateId);
    }

    /// <summary>
    /// Returns the int from the shared controller unchanged. It carries the same Edit attributes as
    /// GetIntuneComplianceProfile except the agentless one.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaActionIntuneCompliance, RoleAccessType.Edit)]
    [Access(PeerPerm.WaDeviceSettingsProfile, RoleAccessType.Edit)]
    public async Task<int> SetIntuneComplianceProfile(IntuneComplianceDevicesProfile profile)
    {
        return await _windowsAgentController.SetIntuneComplianceProfile(profile);
    }

    /// <summary>
    /// Deletes an agentless profile by profileId alone and needs Delete on agentless compliance.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaActionAgentlessCompliance, RoleAccessType.Delete)]
    [AiExposed("Intune agentless compliance profiles — Deletes an agentless compliance profile (profileId) and its compliance policy in the organization's tenant.")]
    public async Task DeleteIntuneComplianceAgentlessProfile(int profileId)
    {
        await _windowsAgentController.DeleteIntuneComplianceAgentlessProfile(profileId);
    }

    /// <summary>
    /// Only the agentless compliance permission at Edit level is listed here; the returned int is
    /// passed back unchanged.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaActionAgentlessCompliance, RoleAccessType.Edit)]
    public async Task<int> SetIntuneComplianceAgentlessProfile(IntuneComplianceAgentlessProfile profile)
    {
        return await _windowsAgentController.SetIntuneComplianceAgentlessProfile(profile);
    }

    /// <summary>
    /// Reads one agentless profile using the agentless permission with no access type given, unlike
    /// GetIntuneComplianceProfile, which lists Edit.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaActionAgentlessCompliance)]
    [AiExposed]
    public async Task<IntuneComplianceAgentlessProfile> GetIntuneComplianceAgentlessProfile(int profileId)
    {
        return await _windowsAgentController.GetIntuneComplianceAgentlessProfile(profileId);
    }

    /// <summary>
    /// Four Read-level Access attributes are attached, covering both the update area and the DEX
    /// area.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaUpdateDevices, RoleAccessType.Read)]
    [Access(PeerPerm.WaUpdateDevicesSettings, RoleAccessType.Read)]
    [Access(PeerPerm.WaDex, RoleAccessType.Read)]
    [Access(PeerPerm.WaDexSettings, RoleAccessType.Read)]
    [AiExposed(
        "Lists organizations that have Windows Agent devices within the owner subtree of the account (userId; 0 = the caller). " +
        "Use this to populate the org picker for the Windows Update Dashboard and the DEX Dashboard.")]
    public OrgItemInfo[] GetOrgsWithAgentDevices([UserId(AllowZero = true)] int userId)
    {
        // Synchronous: the array from the shared controller is returned directly, with no await.
        return _windowsAgentController.GetOrgsWithAgentDevices(userId);
    }

    /// <summary>
    /// The filter object itself carries the UserId attribute, so the user scope travels inside the
    /// filter instead of as a separate argument. This action and the paged devices action below
    /// take the same filter type.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaUpdateDevices, RoleAccessType.Read)]
    [Access(PeerPerm.WaUpdateDevicesSettings, RoleAccessType.Read)]
    public UpdateDashboardAggregates GetUpdateDashboardAggregates([UserId] UpdateDashboardFilter filter)
        => _windowsAgentController.GetUpdateDashboardAggregates(filter);

    /// <summary>
    /// Uses the same filter type and the same Read permissions as the aggregates action, so the
    /// totals and the device page can be built from one filter.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaUpdateDevices, RoleAccessType.Read)]
    [Access(PeerPerm.WaUpdateDevicesSettings, RoleAccessType.Read)]
    public DeviceUpdateDiagnosticsResult GetDashboardDevicesPaged([UserId] UpdateDashboardFilter filter)
        => _windowsAgentController.GetDashboardDevicesPaged(filter);

    /// <summary>
    /// Reads the thresholds under the dashboard's Read permissions and takes no filter.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaUpdateDevices, RoleAccessType.Read)]
    [Access(PeerPerm.WaUpdateDevicesSettings, RoleAccessType.Read)]
    public UpdateDashboardQualityThresholds GetUpdateDashboardQualityThresholds()
        => _windowsAgentController.GetUpdateDashboardQualityThresholds();

    /// <summary>
    /// Saving thresholds needs Edit on update devices, and AccountTypes limits it to the partner
    /// context. Reading them has no such limit.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaUpdateDevices, RoleAccessType.Edit, AccountTypes = PeerPermContext.Partner)]
    public int SaveUpdateDashboardQualityThresholds(UpdateDashboardQualityThresholds thresholds)
        => _windowsAgentController.SaveUpdateDashboardQualityThresholds(thresholds);

    /// <summary>
    /// The DEX aggregates action and the DEX paged devices action mirror the update dashboard pair.
    /// Their own filter type also carries UserId.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaDex, RoleAccessType.Read)]
    [Access(PeerPerm.WaDexSettings, RoleAccessType.Read)]
    [AiExposed]
    public DexDashboardAggregates GetDexDashboardAggregates([UserId] DexDashboardFilter filter)
        => _windowsAgentController.GetDexDashboardAggregates(filter);

    /// <summary>
    /// Takes the same DexDashboardFilter as the aggregates action and returns a paged device
    /// result; this action does no paging of its own.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaDex, RoleAccessType.Read)]
    [Access(PeerPerm.WaDexSettings, RoleAccessType.Read)]
    [AiExposed]
    public DeviceDexDiagnosticsResult GetDexDashboardDevicesPaged([UserId] DexDashboardFilter filter)
        => _windowsAgentController.GetDexDashboardDevicesPaged(filter);

    /// <summary>
    /// The action name differs from the controller method it calls, GetMyDevices. Here accountId is
    /// a plain int with no UserId attribute.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.CpDevice, RoleAccessType.Read)]
    [AiExposed("Customer portal — Returns the devices (workstations and servers) that the given account (accountId) has logged in to or has remote access to, limited to devices in organizations the caller can access. Use this to list a user's own devices; for the organization's mobile/managed devices use GetMyMobileDevices.")]
    public DeviceInfo[] GetMyManagedDevices(int accountId)
        => _windowsAgentController.GetMyDevices(accountId);

    /// <summary>
    /// Passes the organization id, marked OrgItemId, to GetManagedDevicesByOrg; no account id is
    /// involved.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.CpDevice, RoleAccessType.Read)]
    [AiExposed]
    public async Task<ManagedDeviceInfo[]> GetMyMobileDevices([OrgItemId] int orgItemId)
        => await _windowsAgentController.GetManagedDevicesByOrg(orgItemId);

    /// <summary>
    /// The only action served by _deviceProblemReports rather than the shared Windows Agent
    /// controller. The device Guid and organization id are marked DeviceGuid and OrgItemId; this
    /// action does not check the email or the description.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.CpDevice, RoleAccessType.Read)]
    public async Task<DeviceProblemReportResult> ReportDeviceProblem(
        [DeviceGuid] Guid guid,
        [OrgItemId] int orgItemId,
        string reporterEmail,
        string description)
        => await _deviceProblemReports.ReportAsync(guid, orgItemId, reporterEmail, description);

    /// <summary>
    /// Returns the key catalog with no parameters and needs Read on device settings and on device
    /// settings profiles.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaDeviceSettings, RoleAccessType.Read)]
    [Access(PeerPerm.WaDeviceSettingsProfile, RoleAccessType.Read)]
    [AiExposed("Device settings profiles — Lists every key a device settings profile (GetWinAgentSettings) can hold: its type (Bool, Security, Other, Application, Intune), whether an organization's profile may override it, its default, and whether the AI may change it (EditableByAi, with NotEditableReason: secrets, the addresses devices download from or report to, and settings whose change makes the portal create or delete Entra objects stay portal-only). Use this before UpdateDeviceSettingsProfileValues.")]
    public WinAgentSettingsKeyInfo[] GetDeviceSettingsProfileKeys()
        => _windowsAgentController.GetDeviceSettingsProfileKeys();

    /// <summary>
    /// name defaults to null, so a call that leaves it out sends null to the controller; the
    /// changes array is passed on as received.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaDeviceSettings, RoleAccessType.Edit)]
    [Access(PeerPerm.WaDeviceSettingsProfile, RoleAccessType.Edit)]
    [AiExposed("Device settings profiles — Changes named keys of one device settings profile (settingsId, from GetWinAgentSettingsDataSource / GetWinAgentSettings) and optionally renames a custom profile. Each change is {Key, Value, Inherit, AllowUserControl}: Value as the profile stores it (True/False for a switch, digits for a number, JSON for a structured setting such as WindowsUpdateSettings or FirewallSettings, in the shape GetWinAgentSettings returns); Inherit=true drops the profile's own value; AllowUserControl applies to a shared profile only. Keys not named are untouched, and stored secrets are never read or changed. Returns what changed (read back after the save), what did not and why (key not editable by the AI, organization profiles cannot override it, the parent profile locks it, invalid value), and notes: devices are sent the new settings, and a change to the Intune or compliance section of an organization's profile is pushed to its tenant.")]
    public async Task<ProfileSettingsEditResult> UpdateDeviceSettingsProfileValues(
        int settingsId, WinAgentSettingsValueChange[] changes, string? name = null)
        => await _windowsAgentController.UpdateDeviceSettingsProfileValues(settingsId, changes, name);

    /// <summary>
    /// orgItemId defaults to null, and its OrgItemId attribute sets AllowZero. The pattern
    /// orgItemId is &gt; 0 passes only positive ids on: 12 stays 12, while 0, -3 or null all become
    /// null.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaDeviceSettings, RoleAccessType.Edit)]
    [Access(PeerPerm.WaDeviceSettingsProfile, RoleAccessType.Edit)]
    [AiExposed("Device settings profiles — Creates a new custom device settings profile as a copy of an existing one (sourceSettingsId), named name, in the organization orgItemId (omit it to copy within the source's own organization, or to copy a shared profile as a shared one). A copy of a shared profile into an organization inherits from it. Stored secrets are carried over by the server, never through the request. Returns the new profile id; change it afterwards with UpdateDeviceSettingsProfileValues and assign it to devices in the portal.")]
    public int CopyDeviceSettingsProfile(int sourceSettingsId, string name,
        [OrgItemId(AllowZero = true)] int? orgItemId = null)
        => _windowsAgentController.CopyDeviceSettingsProfile(sourceSettingsId, name,
            orgItemId is > 0 ? orgItemId : null);

    /// <summary>
    /// Only WaDeviceSettings at Edit level is listed, not the profile permission. The deviceId
    /// carries DeviceId, the edit object is passed on as received, and the call runs synchronously.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.WaDeviceSettings, RoleAccessType.Edit)]
    [AiExposed("Devices — Changes one device's own settings (deviceId; read them with GetDeviceSettings or, with the organization policy applied, GetDeviceSettingsWithPolicies). Every field of the edit is optional and null leaves it as it is: AD sync (AdEnabled, AdLdapsEnabled, AdSyncPass, AdDomainSuffixForNewUsers), Veeam (VeeamEnabled, VeeamDb, VeeamTrusted, VeeamO365Enabled and the four backup-report thresholds), diagnostics (AutoDeepDiveEnabled, DiagnosticsProcessRing, AutoDiagnosisExcluded with a required AutoDiagnosisExclusionReason), InstallO365, ExcludedLowSpaceDrives (letters such as \"DE\", empty clears), AzureIotDisabled, IntuneDeviceOwnership. Inherit lists fields to set back to the organization policy. Passwords, the logins, servers and API address they are sent to, the connection results and the Entra migration state are not editable here. Returns what changed (read back), what did not and why; the device is sent its new settings.")]
    public ProfileSettingsEditResult UpdateDeviceSettingValues(
        [DeviceId] int deviceId, DeviceSettingsEdit edit)
        => _windowsAgentController.UpdateDeviceSettingValues(deviceId, edit);
}
