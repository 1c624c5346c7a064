/*
 * Exposes Windows agent settings profiles, Azure Log Analytics workspaces, Veeam O365 job lookups,
 * OS servicing catalog edits and device grid queries as HTTP POST actions on
 * esWindowsAgentController. Each action body is a single forwarding call: the IoT twin update goes
 * to _azureIoTController and every other action goes to _windowsAgentController. Results come back
 * unchanged, and with no try/catch here, exceptions propagate unchanged too. Permissions are
 * declared rather than coded, through Access attributes that pair a PeerPerm area with a
 * RoleAccessType, and through parameter attributes such as DeviceId, OrgItemId and DeviceGuid from
 * the peer-roles security namespaces. This part of the class holds no state of its own and needs
 * no call order.
 */
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using DeviceUpdateDiagnosticsResult = TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceUpdateDiagnosticsResult;

namespace TalleRex.EnterpriseServer.Controllers
{
    public partial class esWindowsAgentController : ControllerBase
    {
        /// <summary>
        /// Declares Update on the WindowsAgent area only. The twin property list goes to the IoT
        /// controller as given, so this method does nothing itself about an empty or null list.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.Update)]
        public void UpdateIoTDesiredProperies([DeviceId] int deviceId, List<TwinProperty> desiredProperties)
        {
            _azureIoTController.UpdateDesiredProperies(deviceId, desiredProperties);
        }

        /// <summary>
        /// Declares ReadItem for both the WindowsAgent and Installers areas. AllowZero = true lets
        /// the organization item id be zero, and because the parameter is nullable it may also
        /// arrive as null; both values are forwarded unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.Installers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        public DataTable GetWinAgentSettingsDataSource([OrgItemId(AllowZero = true)] int? itemId)
        {
            return _windowsAgentController.GetWinAgentSettingsDataSource(itemId);
        }

        /// <summary>Returns one settings entity by id.</summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.Installers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public WinAgentSettings GetWinAgentSettings(int id)
        {
            return _windowsAgentController.GetWinAgentSettings(id);
        }

        /// <summary>
        /// Takes no arguments, so no parameter attribute ties this lookup to a device or
        /// organization; only the two ReadItem declarations apply.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.Installers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public WinAgentSettings GetWinAgentSettingsDefault()
        {
            return _windowsAgentController.GetWinAgentSettingsDefault();
        }

        /// <summary>
        /// Create and update share one action. The whole settings object goes to
        /// SaveWinAgentSettings, and the int it returns is passed back as is. Update is declared
        /// for both the WindowsAgent and Installers areas.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.Update)]
        [Access(PeerPerm.Installers, Base.Users.PeerRoles.RoleAccessType.Update)]
        public int CreateOrUpdateWinAgentSettings(WinAgentSettings winAgentSettings)
        {
            return _windowsAgentController.SaveWinAgentSettings(winAgentSettings);
        }

        /// <summary>
        /// Delete is declared for both areas. This body checks nothing itself and only forwards the
        /// id, so any refusal reaches the caller as whatever the delegated call throws.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.Delete)]
        [Access(PeerPerm.Installers, Base.Users.PeerRoles.RoleAccessType.Delete)]
        [AiExposed("Device settings profiles — Deletes a custom device settings profile (id): an organization's own profile, or a shared one (administrator). Refused while a device uses it (or, for a shared profile, while a device uses a profile that inherits from it), and for the built-in Workstation, Server and default profiles.")]
        public void DeleteWinAgentSettings(int id)
        {
            _windowsAgentController.DeleteWinAgentSettings(id);
        }

        /// <summary>
        /// Unlike create and delete, reset declares only the WindowsAgent area. itemId carries
        /// OrgItemId without AllowZero, while settingId has no marker and is passed along as given.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.Update)]
        public void ResetWinAgentSettings([OrgItemId] int itemId, int settingId)
        {
            _windowsAgentController.ResetWinAgentSettings(itemId, settingId);
        }

        /// <summary>
        /// Awaits the delegated task so that completion and any exception reach the caller. The
        /// signature allows a null settingId, which is forwarded as is.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.Update)]
        public async Task SetDeviceWinAgentSettings([DeviceId] int deviceId, int? settingId)
        {
            await _windowsAgentController.SetDeviceWinAgentSettings(deviceId, settingId);
        }

        /// <summary>
        /// The device is addressed by its Guid rather than its numeric id, with the DeviceGuid
        /// marker on that parameter.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public List<AppEntity> GetInstallersByDeviceGuid([DeviceGuid] Guid deviceGuid)
        {
            return _windowsAgentController.GetInstallersByDeviceGuid(deviceGuid);
        }

        /// <summary>
        /// The device type travels alongside the Guid. No filtering or defaulting of it happens
        /// here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public WinAgentSettings GetWinAgentSettingsByDeviceGuidType([DeviceGuid] Guid guid, DeviceType deviceType)
        {
            return _windowsAgentController.GetWinAgentSettingsByDeviceGuidType(guid, deviceType);
        }

        /// <summary>
        /// includePasswords is forwarded untouched. Whether secrets appear in the returned settings
        /// is decided entirely by the delegated call.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public WinAgentSettings GetWinAgentSettingsByDeviceGuid([DeviceGuid] Guid guid, bool includePasswords)
        {
            return _windowsAgentController.GetWinAgentSettingsByDeviceGuid(guid, includePasswords);
        }

        /// <summary>
        /// Obsolete makes the compiler warn at every reference to this method. The lookup key here
        /// is a login string, not a device id or Guid.
        /// </summary>
        [Obsolete]
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin(DeviceType deviceType, string login)
        {
            return _windowsAgentController.GetOrganizationDeviceSettingsByLogin(deviceType, login);
        }

        /// <summary>
        /// orgItemId is optional and defaults to null. When supplied it may be zero, because of
        /// AllowZero.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid([DeviceGuid] Guid deviceGuid, [OrgItemId(AllowZero = true)] int? orgItemId = null)
        {
            return _windowsAgentController.GetOrganizationDeviceSettingsByDeviceGuid(deviceGuid, orgItemId);
        }

        /// <summary>
        /// Here the organization item id is required and non-nullable, while settingId may be null.
        /// All three values are forwarded in order.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId([OrgItemId] int itemId, int? settingId, DeviceType deviceType)
        {
            return _windowsAgentController.GetOrganizationDeviceSettingsBySettingId(itemId, settingId, deviceType);
        }

        /// <summary>
        /// Besides WindowsAgent, ReadItem is also declared for the DeviceSettings area. Elsewhere
        /// in this file that area appears only on this action.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.DeviceSettings, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public List<WinAgentSettingsDataModel> GetWinAgentSettingsDataList([OrgItemId(AllowZero = true)] int? itemId)
        {
            return _windowsAgentController.GetWinAgentSettingsDataList(itemId);
        }

        #region Azure Log Analytics
        /// <summary>
        /// Returns all Azure Log Analytics workspaces owned by the organization.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public AzureLogAnalyticsWorkspace[] GetAzureLogAnalyticsWorkspaces([OrgItemId] int itemId)
        {
            // Returns an array for the organization item. This method adds no ordering or
            // empty-result handling of its own.
            return _windowsAgentController.GetAzureLogAnalyticsWorkspaces(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public AzureLogAnalyticsWorkspace GetAzureLogAnalyticsWorkspace(int id)
        {
            return _windowsAgentController.GetAzureLogAnalyticsWorkspace(id);
        }

        /// <summary>
        /// Creation declares Add, while the update and delete below declare Update and Delete. The
        /// int from the delegated create is returned unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.Add)]
        public int CreateAzureLogAnalyticsWorkspace(AzureLogAnalyticsWorkspace workspace)
        {
            return _windowsAgentController.CreateAzureLogAnalyticsWorkspace(workspace);
        }

        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.Update)]
        public void UpdateAzureLogAnalyticsWorkspace(AzureLogAnalyticsWorkspace workspace)
        {
            _windowsAgentController.UpdateAzureLogAnalyticsWorkspace(workspace);
        }

        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.Delete)]
        public void DeleteAzureLogAnalyticsWorkspace(int id)
        {
            _windowsAgentController.DeleteAzureLogAnalyticsWorkspace(id);
        }

        /// <summary>
        /// UnrestrictedAccess takes the place of any Access attribute, and the method takes no
        /// parameters. It returns only the flag the delegated call reports.
        /// </summary>
        [UnrestrictedAccess("Only enabling check")]
        [HttpPost]
        [AiExposed]
        public bool IsLogAnalyticsPolicyEnabled()
        {
            return _windowsAgentController.IsLogAnalyticsPolicyEnabled();
        }
        #endregion

        /// <summary>
        /// The Veeam O365 session and job lookups take a bare int id with no parameter marker and
        /// declare WindowsAgent ReadItem.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public VeeamO365JobSession GetVeeamO365JobSession(int id)
        {
            return _windowsAgentController.GetVeeamO365JobSession(id);
        }

        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public VeeamO365Job GetVeeamO365Job(int id)
        {
            return _windowsAgentController.GetVeeamO365Job(id);
        }

        /// <summary>
        /// The OS servicing catalog actions declare the Groups area, not WindowsAgent, with
        /// ReadItem, Update and Delete matching read, set and delete.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Groups, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public OsServicingCatalog GetOsServicingCatalog()
        {
            return _windowsAgentController.GetOsServicingCatalog();
        }

        [HttpPost]
        [Access(PeerPerm.Groups, Base.Users.PeerRoles.RoleAccessType.Update)]
        [AiExposed]
        public OsServicingRefreshResult SetOsServicingFamily(OsServicingFamilyUpdate update)
        {
            return _windowsAgentController.SetOsServicingFamily(update);
        }

        /// <summary>
        /// A servicing family is addressed by the pair of an OS name and a major version number.
        /// The refresh result comes from the delegated call.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Groups, Base.Users.PeerRoles.RoleAccessType.Delete)]
        [AiExposed]
        public OsServicingRefreshResult DeleteOsServicingFamily(string osName, int major)
        {
            return _windowsAgentController.DeleteOsServicingFamily(osName, major);
        }

        /// <summary>
        /// Answers yes or no for one device, identified by numeric id with the DeviceId marker.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public bool IsDeviceOperationSystemMeetSla([DeviceId] int deviceId)
        {
            return _windowsAgentController.IsDeviceOperationSystemMeetSla(deviceId);
        }

        /// <summary>
        /// The OrgItemId marker on the filter object names the OrganizationUsers area, which
        /// matches the first Access attribute. The result maps each DeviceFilterStatus to an int
        /// count.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrganizationUsers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        public Dictionary<DeviceFilterStatus, int> GetDeviceGridStatusFilters([OrgItemId(PeerPerm.OrganizationUsers)] DevicesFilter filter)
        {
            return _windowsAgentController.GetDeviceGridStatusFilters(filter);
        }

        /// <summary>
        /// Nested result: the outer key is a DevicePropertyFilter and the inner dictionary maps a
        /// property value string to an int count.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrganizationUsers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        public Dictionary<DevicePropertyFilter, Dictionary<string, int>> GetDeviceGridPropertyFilters([OrgItemId(PeerPerm.OrganizationUsers)] DevicesFilter filter)
        {
            return _windowsAgentController.GetDeviceGridPropertyFilters(filter);
        }
        /// <summary>
        /// The facets array names which facets to compute for the filter. Both values are forwarded
        /// without checks.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrganizationUsers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public DeviceFacets GetDeviceFacets([OrgItemId(PeerPerm.OrganizationUsers)] DevicesFilter filter, string[] facets)
        {
            return _windowsAgentController.GetDeviceFacets(filter, facets);
        }
        /// <summary>
        /// Uses the paged variant of the filter. The same OrganizationUsers-scoped marker and
        /// ReadItem pair apply here as on the grid filter actions above.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrganizationUsers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public DevicesPaged GetDevicesPagedByFilter([OrgItemId(PeerPerm.OrganizationUsers)] DevicesFilterPaged filter)
        {
            return _windowsAgentController.GetDevicesPagedByFilter(filter);
        }

        /// <summary>
        /// Same filter shape as the paged device query, but it returns DeviceSummariesPaged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrganizationUsers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public DeviceSummariesPaged GetDeviceSummariesByFilter([OrgItemId(PeerPerm.OrganizationUsers)] DevicesFilterPaged filter)
        {
            return _windowsAgentController.GetDeviceSummariesByFilter(filter);
        }

        /// <summary>
        /// Per-device summary fetch by an explicit id list (no pagination / sort / total).
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public DeviceSummary[] GetDeviceSummariesByIds(int[] deviceIds)
        {
            // Only the WindowsAgent area is declared, and the id array carries no parameter
            // marker. The array goes to the delegated call as given.
            return _windowsAgentController.GetDeviceSummariesByIds(deviceIds);
        }


        /// <summary>
        /// The fields array names the properties to project for each device in the filtered page.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrganizationUsers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public DeviceProjectionsPaged GetDeviceProjectionsByFilter([OrgItemId(PeerPerm.OrganizationUsers)] DevicesFilterPaged filter, string[] fields)
        {
            return _windowsAgentController.GetDeviceProjectionsByFilter(filter, fields);
        }

        [HttpPost]
        [Access(PeerPerm.OrganizationUsers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public DeviceUpdateDiagnosticsResult GetDeviceUpdateDiagnostics([OrgItemId(PeerPerm.OrganizationUsers)] DevicesFilterPaged filter)
        {
            // The return type resolves through the DeviceUpdateDiagnosticsResult alias declared at
            // the top, which binds that name to the Base.WindowsAgent type.
            return _windowsAgentController.GetDeviceUpdateDiagnostics(filter);
        }

        /// <summary>
        /// The only query here that is awaited. geoLocationApiEnabled is forwarded as passed, so
        /// the caller decides whether the delegated call may use the geolocation path.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OrganizationUsers, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public async Task<DeviceMapInfo[]> GetDevicesOnMapByFilter([OrgItemId(PeerPerm.OrganizationUsers)] DevicesFilterPaged filter, bool geoLocationApiEnabled)
        {
            return await _windowsAgentController.GetDevicesOnMapByFilter(filter, geoLocationApiEnabled);
        }

        /// <summary>
        /// Returns the device count for one organization item. Without AllowZero on the marker,
        /// zero is not opted in as it is for other actions.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.WindowsAgent, Base.Users.PeerRoles.RoleAccessType.ReadItem)]
        [AiExposed]
        public int GetDevicesCountByOrgItemId([OrgItemId] int orgItemId)
        {
            return _windowsAgentController.GetDevicesCountByOrgItemId(orgItemId);
        }
    }
}
