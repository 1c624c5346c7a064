  /*
   * Exposes Intune, device and tenant-migration operations as HTTP POST endpoints on a partial
   * controller. Every action checks its Access attributes, passes its arguments unchanged to the
   * shared _windowsAgentController field and returns whatever that call yields, so no logic or
   * state lives here. The actions cover Intune catalog settings and shared device templates,
   * organization deploy settings, agentless device profiles, device and asset lookups, the Azure
   * AD migration steps keyed by device GUID, and Autopilot templates. Nothing here enforces an
   * order between the migration steps; any sequencing is left to the callee.
   */
  using TalleRex.Base.MvcWebApi.Attributes;
  using TalleRex.EnterpriseServer.Base.Common;
  using TalleRex.EnterpriseServer.Base.WindowsAgent;
  using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
  using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
  using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
  using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
  using TalleRex.EnterpriseServer.Code.WindowsAgent;
  using Microsoft.AspNetCore.Mvc;
  using System;
  using System.Collections.Generic;
  using System.Threading.Tasks;
  using static TalleRex.Base.Access.PeerPerm;
  using static TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType;
  using WindowsAutopilotTemplate = TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate;

  namespace TalleRex.EnterpriseServer.Controllers
  {
    public partial class esWindowsAgentController : ControllerBase
    {
      /// <summary>
      /// Stacks three Access attributes, each naming a different role area at Write level. The
      /// attribute code decides how they combine.
      /// </summary>
      [AiExposed]
      [HttpPost]
      [Access(Intune, Write)]
      [Access(WindowsTrafficAlert, Write)]
      [Access(IntuneAgentless, Write)]
      public async Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromBaselineTemplates(IntuneSettingsPlatformType platform)
      {
        // Awaits the callee so the imported settings come back as this action's own result; the
        // platform enum is not checked here.
        return await _windowsAgentController.LoadIntuneCatalogSettingsFromBaselineTemplates(platform);
      }

      [HttpPost]
      [Access(Intune, Write)]
      [Access(WindowsTrafficAlert, Write)]
      [Access(IntuneDesiredConfiguration, Write)]
      [AiExposed]
      public async Task<PagedData<IntuneDeviceTemplate>> GetIntuneDeviceTemplates(string filterValue, string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType[] platforms)
      {
        // Paging and sorting values are passed through untouched, so pageSize, pageIndex and the
        // platforms filter keep whatever meaning the callee gives them, including an empty or null
        // platforms array.
        return await _windowsAgentController.GetIntuneDeviceTemplates(filterValue, orderBy, pageSize, pageIndex, platforms);
      }

      [HttpPost]
      [Access(Intune, Write)]
      [Access(WindowsTrafficAlert, Write)]
      [Access(IntuneDesiredConfiguration, Write)]
      [AiExposed]
      public async Task<string[]> GetIntuneSettingsCategories()
      {
        // Returns the category names as a plain string array, with no paging.
        return await _windowsAgentController.GetIntuneSettingsCategories();
      }

      [HttpPost]
      [Access(Intune, Write)]
      [Access(WindowsTrafficAlert, Write)]
      [Access(IntuneDesiredConfiguration, Write)]
      [AiExposed]
      public async Task<IntuneDeviceTemplate> GetIntuneDeviceTemplate(int templateId)
      {
        // An unknown templateId is not screened here, so what comes back for it depends on the
        // callee.
        return await _windowsAgentController.GetIntuneDeviceTemplate(templateId);
      }

      /// <summary>
      /// Deleting requires Full level, unlike the Write level the template read actions above ask
      /// for.
      /// </summary>
      [HttpPost]
      [Access(WindowsTrafficAlert, Full)]
      [Access(IntuneDesiredConfiguration, Full)]
      [AiExposed("Intune device templates — Deletes a shared Intune device template (templateId), baseline or not. Device settings profiles that imported it keep their own copy of its settings.")]
      public async Task DeleteIntuneDeviceTemplate(int templateId)
      {
        await _windowsAgentController.DeleteIntuneDeviceTemplate(templateId);
      }

      [HttpPost]
      [Access(Intune, Write)]
      [Access(EndUserComputingTrafficAlert, Read)]
      [AiExposed]
      public WindowsAgentIntuneDeploySettingsView GetWindowsAgentIntuneDeploySettings([OrgItemId]int orgItemId)
      {
        // A synchronous action, so the request thread waits for the callee to finish. The
        // OrgItemId marker ties the id to the caller's organization checks.
        return _windowsAgentController.GetWindowsAgentIntuneDeploySettings(orgItemId);
      }

      [HttpPost]
      [Access(Intune, Write)]
      [Access(EndUserComputingTrafficAlert, Write)]
      public void SetWindowsAgentIntuneDeploySettings([OrgItemId]int orgItemId, WindowsAgentIntuneDeploySettingsView settings)
      {
        // Stores the submitted view for the organization and returns nothing, so success shows
        // only as the absence of an error.
        _windowsAgentController.SetWindowsAgentIntuneDeploySettings(orgItemId, settings);
      }

      [HttpPost]
      [Access(IntuneAgentless, Read)]
      [AiExposed]
      public async Task<PagedData<IntuneAgentlessDeviceProfile>> GetIntuneDeviceAgentlessProfiles(string filterValue, string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType[] platforms, [OrgItemId] int orgItemId)
      {
        // Unlike the shared template list, this listing is scoped by orgItemId as well as by
        // filter, order, page and platforms.
        return await _windowsAgentController.GetIntuneDeviceAgentlessProfiles(filterValue, orderBy, pageSize, pageIndex, platforms, orgItemId);
      }

      [HttpPost]
      [Access(IntuneAgentless, Write)]
      [AiExposed]
      public async Task<IntuneAgentlessDeviceProfile> GetIntuneAgentlessDeviceProfile(int profileId)
      {
        // Loading a single profile asks for Write level, not the Read level used by the listing
        // above.
        return await _windowsAgentController.GetIntuneAgentlessDeviceProfile(profileId);
      }

      [HttpPost]
      [Access(IntuneAgentless, Create)]
      public async Task<int> CreateIntuneAgentlessDeviceProfile(IntuneAgentlessDeviceProfile profile)
      {
        // Returns the int the callee produces for the new profile.
        return await _windowsAgentController.CreateIntuneAgentlessDeviceProfile(profile);
      }

      [HttpPost]
      [Access(IntuneAgentless, Write)]
      public async Task UpdateIntuneAgentlessDeviceProfile(IntuneAgentlessDeviceProfile profile)
      {
        // The profile object carries its own identity, so no separate id parameter is taken.
        await _windowsAgentController.UpdateIntuneAgentlessDeviceProfile(profile);
      }

      [HttpPost]
      [Access(IntuneAgentless, Full)]
      [AiExposed("Intune agentless device profiles — Deletes an agentless device profile (profileId) and its Intune profile in the organization's tenant.")]
      public async Task DeleteIntuneAgentlessDeviceProfile(int profileId)
      {
        // Needs Full level, the highest requirement among the agentless profile actions.
        await _windowsAgentController.DeleteIntuneAgentlessDeviceProfile(profileId);
      }

      /// <summary>
      /// The four Access attributes mix Write and Read levels across different role areas.
      /// </summary>
      [HttpPost]
      [Access(SettingsAgentProfile, Write)]
      [Access(DesktopSharing, Write)]
      [Access(DesktopSessionAlertsProfile, Read)]
      [Access(WindowsUpdateProfile, Read)]
      public Task UpdateDeviceAssetId([DeviceId] int deviceId, int? assetId)
      {
        // Returns the callee's Task directly instead of awaiting it, so this method adds no async
        // state machine. A null assetId is forwarded as null.
        return _windowsAgentController.UpdateDeviceAssetId(deviceId, assetId);
      }

      /// <summary>
      /// Each Read requirement carries the CheckAccessToAssetByUser type as an extra argument. The
      /// assetId parameter carries the DocIdHelper marker, not an OrgItemId or DeviceId marker.
      /// </summary>
      [HttpPost]
      [Access(SettingsAgentProfile, Read, typeof(CheckAccessToAssetByUser))]
      [Access(DesktopSharing, Read, typeof(CheckAccessToAssetByUser))]
      [AiExposed]
      public Task<int?> GetDeviceIdByAssetId([DocIdHelper] int assetId)
      {
        // The result is nullable, so the callee can answer with null, and that null reaches the
        // client as is.
        return _windowsAgentController.GetDeviceIdByAssetId(assetId);
      }

      [HttpPost]
      [Access(SettingsAgentProfile, Read)]
      [Access(DesktopSharing, Read)]
      [AiExposed]
      public Task<DeviceInfo[]> GetDevicesByUserId([UserId] int userId, DeviceType? deviceType)
      {
        // deviceType is nullable, and a null value is forwarded unchanged.
        return _windowsAgentController.GetDevicesByUserId(userId, deviceType);
      }

      [AiExposed]
      [HttpPost]
      [Access(SettingsAgentProfile, Read)]
      public async Task<string> ExportHardwareHash([OrgItemId] int orgItemId)
      {
        // Returns the exported hash as a string scoped by orgItemId.
        return await _windowsAgentController.ExportHardwareHash(orgItemId);
      }

      [HttpPost]
      [Access(WindowsAutoPilotEntraOnlyDeploymentProfile, Read)]
      public Task<bool> EnableAzureAdMigration([DeviceId] int deviceId)
      {
        // Enabling and disabling migration take the numeric deviceId, while the later migration
        // steps take the device GUID.
        return _windowsAgentController.EnableAzureAdMigration(deviceId);
      }

      [HttpPost]
      [Access(WindowsAutoPilotEntraOnlyDeploymentProfile, Read)]
      public Task<bool> DisableAzureAdMigration([DeviceId] int deviceId)
      {
        // Mirrors EnableAzureAdMigration with the same access rule and a bool result from the
        // callee.
        return _windowsAgentController.DisableAzureAdMigration(deviceId);
      }

      [HttpPost]
      [Access(SettingsAgentProfile, Read)]
      [AiExposed]
      public Task<bool> IsOrgAzureAdMigrationEnabled([OrgItemId] int orgItemId)
      {
        // Answers per organization, not per device.
        return _windowsAgentController.IsOrgAzureAdMigrationEnabled(orgItemId);
      }

      /// <summary>
      /// From here on, every action takes a DeviceGuid plus an optional orgItemId. It defaults to
      /// null when omitted, and AllowZero lets a zero value pass the OrgItemId check.
      /// </summary>
      [HttpPost]
      [Access(MigrationOperation, Read)]
      public Task<byte[]> GenerateJoinAadPackage([DeviceGuid] Guid deviceGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
      {
        // Returns the generated package as raw bytes for the given device.
        return _windowsAgentController.GenerateJoinAadPackage(deviceGuid, orgItemId);
      }

      [HttpPost]
      [Access(MigrationOperation, Read)]
      public Task CleanupSourceTenantDevice([DeviceGuid] Guid deviceGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
      {
        // Acts on the source tenant's record of the device identified by deviceGuid.
        return _windowsAgentController.CleanupSourceTenantDevice(deviceGuid, orgItemId);
      }

      [HttpPost]
      [Access(MigrationOperation, Read)]
      public Task OffboardMdeDevice([DeviceGuid] Guid deviceGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
      {
        // Returns only a Task, so a failure surfaces only as an exception or a faulted task.
        return _windowsAgentController.OffboardMdeDevice(deviceGuid, orgItemId);
      }

      [HttpPost]
      [Access(MigrationOperation, Read)]
      [AiExposed]
      public Task<bool> IsSourceTenantDeviceDeleted([DeviceGuid] Guid deviceGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
      {
        // Returns the callee's bool, so a caller can poll it after CleanupSourceTenantDevice.
        return _windowsAgentController.IsSourceTenantDeviceDeleted(deviceGuid, orgItemId);
      }

      [HttpPost]
      [Access(MigrationOperation, Read)]
      [AiExposed]
      public Task<bool> IsDeviceAutopilotRegistered([DeviceGuid] Guid deviceGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
      {
        // A status probe with the same signature shape as IsSourceTenantDeviceDeleted.
        return _windowsAgentController.IsDeviceAutopilotRegistered(deviceGuid, orgItemId);
      }

      [HttpPost]
      [Access(MigrationOperation, Read)]
      public Task<CloudUpdateRingConfirmation> ConfirmCloudUpdateRing([DeviceGuid] Guid deviceGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
      {
        // Returns a CloudUpdateRingConfirmation object rather than a bool, so the caller gets
        // whatever detail the callee fills in.
        return _windowsAgentController.ConfirmCloudUpdateRing(deviceGuid, orgItemId);
      }

      [HttpPost]
      [Access(MigrationOperation, Read)]
      public Task SetupTargetTenantDevice([DeviceGuid] Guid deviceGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
      {
        // Counterpart of CleanupSourceTenantDevice, acting on the target tenant for the same
        // device GUID.
        return _windowsAgentController.SetupTargetTenantDevice(deviceGuid, orgItemId);
      }

      [HttpPost]
      [Access(MigrationOperation, Read)]
      public Task SetAzureAdMigrationStatus([DeviceGuid] Guid deviceGuid, AzureAdMigrationStatus status, string description, [OrgItemId(AllowZero = true)] int? orgItemId = null)
      {
        // The status enum and the free-text description are stored by the callee as given. Neither
        // is validated here.
        return _windowsAgentController.SetAzureAdMigrationStatus(deviceGuid, status, description, orgItemId);
      }

      [HttpPost]
      [Access(Intune, Read)]
      [Access(WindowsTrafficAlert, Read)]
      public async Task<byte[]> GetDevicesTemplateReportData(int templateId, [OrgItemId] int orgItemId)
      {
        // Returns the report as a byte array for the template within the organization.
        return await _windowsAgentController.GetDevicesTemplateReportData(templateId, orgItemId);
      }

      [HttpPost]
      [Access(Intune, Read)]
      [Access(WindowsTrafficAlert, Read)]
      [Access(WindowsAutoPilotProfilesDistributing,Read)]
      [AiExposed]
      public async Task<IEnumerable<WindowsAutopilotTemplate.WindowsAutopilotTemplate>> GetWindowsAutopilotTemplates([OrgItemId(AllowZero = true)] int? orgItemId)
      {
        // The return type is written as WindowsAutopilotTemplate.WindowsAutopilotTemplate through
        // the alias declared among the usings. A null orgItemId is forwarded as null.
        return await _windowsAgentController.GetWindowsAutopilotTemplates(orgItemId);
      }

      [HttpPost]
      [Access(WindowsAutoPilotProfilesDistributing, Read)]
      [AiExposed]
      public async Task<WindowsAutopilotTemplate.WindowsAutopilotTemplate> GetWindowsAutopilotTemplate([OrgItemId(AllowZero = true)] int? orgItemId, int id)
      {
        // The order is orgItemId then id, the reverse of most actions here, so a positional client
        // call must match it.
        return await _windowsAgentController.GetWindowsAutopilotTemplate(orgItemId, id);
      }

      [HttpPost]
      [Access(Intune, Read)]
      [Access(WindowsTrafficAlert, Read)]
      [Access(WindowsAutoPilotProfilesDistributing,Read)]
      [AiExposed]
      public async Task<WindowsAutopilotTemplate.WindowsAutopilotTemplate> GetWindowsAutopilotTemplateDefault([OrgItemId(AllowZero = true)] int? orgItemId)
      {
        // Uses the same three Access attributes as GetWindowsAutopilotTemplates, while
        // GetWindowsAutopilotTemplate by id needs only the distributing area.
        return await _windowsAgentController.GetWindowsAutopilotTemplateDefault(orgItemId);
      }

    }

  }
