using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Base.MvcWebApi.Attributes;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Controller that provides windows agent-related operations
    /// </summary>
    public partial class esWindowsAgentController : ControllerBase
    {
        #region INTUNE DEVICE TEMPLATES AND AGENTLESS DEVICE PROFILES

        /// <summary>
        /// Changes named settings of one Intune device template (shared by all organizations). Each change is {SettingId = settings-catalog id, Value as GetIntuneDeviceTemplate shows it, Remove}. Optionally renames the template (name) or sets whether it is a baseline policy (baselinePolicy). Settings not named are kept. Returns what changed (read back), what did not and why.
        /// </summary>
        /// <param name="templateId">Id of the Intune device template (get the list with GetIntuneDeviceTemplates)</param>
        /// <param name="changes">The setting changes to apply</param>
        /// <param name="name">Optional new name for the template</param>
        /// <param name="baselinePolicy">Optional value of the template's 'is a baseline policy' flag</param>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Intune device templates (shared by all organizations; the baseline policies are the ones with BaselinePolicy=true) — Changes named settings of one template (templateId, from GetIntuneDeviceTemplates). Each change is {SettingId = the settings-catalog id (SettingCatalogId in GetIntuneDeviceTemplate, Id in GetIntuneSettings), Value as GetIntuneDeviceTemplate shows it, Remove}. Optionally renames it (name) or sets whether it is a baseline policy (baselinePolicy). Settings not named are kept. A setting must exist in the catalog, not be removed by Microsoft, and be for the template's platform. Returns what changed (read back), what did not and why. Device settings profiles that already imported the template keep their own copy.")]
        [HttpPost]
        [Access(PeerPerm.IntuneTemplates, RoleAccessType.Modify)]
        [Access(PeerPerm.WindowsDeviceSettings, RoleAccessType.Modify)]
        public async Task<ProfileSettingsEditResult> UpdateIntuneDeviceTemplateSettingValues(int templateId, IntuneSettingValueChange[] changes, string? name = null, bool? baselinePolicy = null)
        {
            // Thin wrapper: the two Access attributes above require Modify rights on both
            // IntuneTemplates and WindowsDeviceSettings before this runs. Validation, the
            // read-back of changed values and the per-setting reasons all come from the inner
            // controller, so this method must not filter or reshape the result. Null name and null
            // baselinePolicy are passed through unchanged, meaning "leave as is".
            return await _windowsAgentController.UpdateIntuneDeviceTemplateSettingValues(templateId, changes, name, baselinePolicy);
        }

        /// <summary>
        /// Creates a shared Intune device template (shared by all organizations) with the given settings. All or nothing: when any setting is invalid nothing is created and the reasons are returned as the error. Returns the new template id.
        /// </summary>
        /// <param name="name">Template name</param>
        /// <param name="platform">Target platform</param>
        /// <param name="baselinePolicy">Value of the new template's 'is a baseline policy' flag</param>
        /// <param name="settings">Settings-catalog ids plus Values (e.g. [{"SettingId": "settings-catalog id", "Value": "false"}])</param>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Intune device templates — Creates a shared Intune device template (name, platform, baselinePolicy) with the given settings ({SettingId = settings-catalog id, Value}). All or nothing: when any setting is invalid nothing is created and the reasons are returned as the error. Returns the new template id.")]
        [HttpPost]
        [Access(PeerPerm.IntuneTemplates, RoleAccessType.Add)]
        [Access(PeerPerm.WindowsDeviceSettings, RoleAccessType.Add)]
        public async Task<int> CreateIntuneDeviceTemplateWithSettings(string name, IntuneSettingsPlatformType platform, bool baselinePolicy, IntuneSettingValueChange[] settings)
        {
            // Needs Add rights on both IntuneTemplates and WindowsDeviceSettings. The
            // all-or-nothing rule stated above belongs to the inner controller: an invalid setting
            // ends the call with an error instead of a partial template, so callers get an id only
            // on full success.
            return await _windowsAgentController.CreateIntuneDeviceTemplateWithSettings(name, platform, baselinePolicy, settings);
        }

        /// <summary>
        /// Changes named settings of one Intune agentless device profile (an agentless device profile of an organization) and pushes the profile to the organization's tenant. Each change is {SettingId = settings-catalog id, Value, Remove}. Settings not named are kept. Returns what changed (read back), what did not and why.
        /// </summary>
        /// <param name="profileId">Id of the agentless device profile (get the list with GetIntuneDeviceAgentlessProfiles)</param>
        /// <param name="changes">The setting changes to apply</param>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Intune agentless device profiles (per organization) — Changes named settings of one agentless device profile (profileId, from GetIntuneDeviceAgentlessProfiles) and pushes the profile to the organization's Microsoft 365 tenant. Each change is {SettingId = settings-catalog id, Value, Remove}; settings not named are kept. Returns what changed (read back), what did not and why.")]
        [HttpPost]
        [Access(PeerPerm.IntuneAgentlessDeviceProfiles, RoleAccessType.Modify)]
        public async Task<ProfileSettingsEditResult> UpdateIntuneAgentlessDeviceProfileSettingValues(int profileId, IntuneSettingValueChange[] changes)
        {
            // Only IntuneAgentlessDeviceProfiles Modify is checked here, with no template
            // permission, because the profile belongs to one organization rather than being
            // shared. The push to the tenant happens inside the inner call, so a failed push
            // surfaces through the same result or exception.
            return await _windowsAgentController.UpdateIntuneAgentlessDeviceProfileSettingValues(profileId, changes);
        }

        /// <summary>
        /// Creates an Intune agentless device profile for an organization with the given platform, the device ownership it targets and the given settings and pushes it to the organization's tenant with its device group. All or nothing on invalid settings. Returns the new profile id.
        /// </summary>
        /// <param name="orgItemId">Organization id (company organization)</param>
        /// <param name="platform">Target platform</param>
        /// <param name="ownership">Device ownership the profile targets</param>
        /// <param name="settings">Settings-catalog ids plus Values (e.g. [{"SettingId": "settings-catalog id", "Value": "false"}])</param>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Intune agentless device profiles — Creates an agentless device profile for the organization (orgItemId) with the platform, the device ownership it targets and the given settings ({SettingId = settings-catalog id, Value}), and pushes it to the organization's tenant with its device group. All or nothing on invalid settings. Returns the new profile id.")]
        [HttpPost]
        [Access(PeerPerm.IntuneAgentlessDeviceProfiles, RoleAccessType.Add)]
        public async Task<int> CreateIntuneAgentlessDeviceProfileWithSettings([OrgItemId] int orgItemId, IntuneSettingsPlatformType platform, IntuneDeviceOwnershipType ownership, IntuneSettingValueChange[] settings)
        {
            // The OrgItemId marker on orgItemId lets the peer-role security tie the caller's
            // rights to that organization. Keep it if the parameter is renamed or reordered. The
            // method then needs IntuneAgentlessDeviceProfiles Add.
            return await _windowsAgentController.CreateIntuneAgentlessDeviceProfileWithSettings(orgItemId, platform, ownership, settings);
        }

        #endregion

        #region INTUNE COMPLIANCE TEMPLATES AND AGENTLESS COMPLIANCE PROFILES

        /// <summary>
        /// Changes named settings of one Intune compliance template (shared by all organizations). Each change is {SettingId = compliance setting id, Value as GetIntuneComplianceProfile shows it, Remove}; optionally renames it (name). Settings not named are kept; a setting must be for the template's platform. Returns what changed (read back), what did not and why. Device settings profiles that use the template keep their own copy until edited and synced.
        /// </summary>
        /// <param name="templateId">Id of the Intune compliance template (get the list with GetIntuneComplianceProfiles)</param>
        /// <param name="changes">The setting changes to apply</param>
        /// <param name="name">Optional new name for the template</param>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Intune compliance templates (shared by all organizations) — Changes named settings of one compliance template (templateId, from GetIntuneComplianceProfiles). Each change is {SettingId = compliance setting id (GetIntuneComplianceSettings), Value as GetIntuneComplianceProfile shows it, Remove}; optionally renames it (name). Settings not named are kept; a setting must be for the template's platform. Returns what changed (read back), what did not and why. Device settings profiles that use the template keep their own copy until edited and synced.")]
        [HttpPost]
        [Access(PeerPerm.WindowsCompliance, RoleAccessType.Modify)]
        [Access(PeerPerm.IntuneTemplates, RoleAccessType.Modify)]
        public async Task<ProfileSettingsEditResult> UpdateIntuneComplianceProfileSettingValues(int templateId, IntuneSettingValueChange[] changes, string? name = null)
        {
            // Unlike the device-template update, this one has no baselinePolicy argument; only the
            // name is optional, and null keeps it. It requires Modify on both WindowsCompliance
            // and IntuneTemplates.
            return await _windowsAgentController.UpdateIntuneComplianceProfileSettingValues(templateId, changes, name);
        }

        /// <summary>
        /// Creates a shared Intune compliance template (the templates are shared by all organizations) with the given settings. All or nothing on invalid settings. Returns the new template id.
        /// </summary>
        /// <param name="name">Template name</param>
        /// <param name="platform">Target platform</param>
        /// <param name="settings">Compliance setting ids plus Values (e.g. [{"SettingId": "compliance setting id", "Value": "true"}])</param>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Intune compliance templates — Creates a shared compliance template (name, platform) with the given settings ({SettingId = compliance setting id, Value}). All or nothing on invalid settings. Returns the new template id.")]
        [HttpPost]
        [Access(PeerPerm.WindowsCompliance, RoleAccessType.Modify)]
        [Access(PeerPerm.IntuneTemplates, RoleAccessType.Modify)]
        public async Task<int> CreateIntuneComplianceProfileWithSettings(string name, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneComplianceProfilePlatform platform, IntuneSettingValueChange[] settings)
        {
            // Creation here is guarded by Modify rights, not Add, on WindowsCompliance and
            // IntuneTemplates. Changing the attributes changes who may create compliance
            // templates.
            return await _windowsAgentController.CreateIntuneComplianceProfileWithSettings(name, platform, settings);
        }

        /// <summary>
        /// Changes named settings of one Intune agentless compliance profile (an agentless compliance profile of an organization) and pushes the policy to the organization's tenant. Each change is {SettingId = compliance setting id, Value, Remove}. Settings not named are kept. Returns what changed (read back), what did not and why.
        /// </summary>
        /// <param name="profileId">Id of the agentless compliance profile (get the list with GetIntuneComplianceAgentlessProfiles)</param>
        /// <param name="changes">The setting changes to apply</param>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Intune agentless compliance profiles (per organization) — Changes named settings of one agentless compliance profile (profileId, from GetIntuneComplianceAgentlessProfiles) and pushes the policy to the organization's tenant. Each change is {SettingId = compliance setting id, Value, Remove}; settings not named are kept. Returns what changed (read back), what did not and why.")]
        [HttpPost]
        [Access(PeerPerm.IntuneAgentlessComplianceProfiles, RoleAccessType.Modify)]
        public async Task<ProfileSettingsEditResult> UpdateIntuneComplianceAgentlessProfileSettingValues(int profileId, IntuneSettingValueChange[] changes)
        {
            // The per-organization compliance profile is checked only against
            // IntuneAgentlessComplianceProfiles Modify. The tenant push happens inside the inner
            // call.
            return await _windowsAgentController.UpdateIntuneComplianceAgentlessProfileSettingValues(profileId, changes);
        }

        /// <summary>
        /// Creates an Intune compliance agentless profile for an organization with the given platform, the device ownership it targets and the given settings and pushes it to the organization's tenant with its device group. All or nothing on invalid settings. Returns the new profile id.
        /// </summary>
        /// <param name="orgItemId">Organization id (company organization)</param>
        /// <param name="platform">Target platform</param>
        /// <param name="ownership">Device ownership the profile targets</param>
        /// <param name="settings">Compliance setting ids plus Values (e.g. [{"SettingId": "compliance setting id", "Value": "true"}])</param>
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Intune agentless compliance profiles — Creates an agentless compliance profile for the organization (orgItemId) with the platform, the device ownership it targets and the given settings ({SettingId = compliance setting id, Value}), and pushes it to the organization's tenant with its device group. All or nothing on invalid settings. Returns the new profile id.")]
        [HttpPost]
        [Access(PeerPerm.IntuneAgentlessComplianceProfiles, RoleAccessType.Modify)]
        public async Task<int> CreateIntuneComplianceAgentlessProfileWithSettings([OrgItemId] int orgItemId, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneComplianceProfilePlatform platform, IntuneDeviceOwnershipType ownership, IntuneSettingValueChange[] settings)
        {
            // Guarded by Modify, not Add, on IntuneAgentlessComplianceProfiles. The OrgItemId
            // marker ties the check to the given organization. The platform type is the provider's
            // compliance platform enum, not the settings platform enum used for device profiles.
            return await _windowsAgentController.CreateIntuneComplianceAgentlessProfileWithSettings(orgItemId, platform, ownership, settings);
        }

        #endregion
    }
}
