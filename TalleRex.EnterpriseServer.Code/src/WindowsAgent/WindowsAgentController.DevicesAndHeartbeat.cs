using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using Azure.Messaging.EventHubs;
using Microsoft.Azure.Devices.Shared;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{

    #region Devices

    public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoBase
GetDevice(Guid guid, bool withInfo = false, int? orgItemId = null)
    {
        _securityContext.CheckAccess();
        if (orgItemId > 0)
        {
            using var dbContext = _dbContextFactory.Create();
            var device = dbContext.Device.Where(x => x.Guid == guid &&
              x.ItemID == orgItemId && !x.Deleted).OrderByDescending(x =>
              x.LastHeartbeat).AsNoTracking().Select(MapDeviceInfoLite()).FirstOrDefault();
            if (device == null)
                return null;
            _securityContext.CheckDeviceOrganizationAccess(device.ItemId);
            return _windowsAgentDataProvider.GetDevice(device.Id, withInfo).FillObjectFromDataReader
                <TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoBase> ();
        }
        else
        {
            var device = _windowsAgentDataProvider.GetDeviceByGuid(guid, withInfo).FillObjectFromDataReader 
                <TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoBase> ();
            if (device!= null)
                _securityContext.CheckAccess(device.ItemID);
            return device;
        }

    }

    public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo GetDevice(int id, bool withInfo = false, bool clearPasswords = false)
    {
        _securityContext.CheckAccess();
        var reader = _windowsAgentDataProvider.GetDevice(id, withInfo);
        var result = reader.FillObjectFromDataReader 
            <TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo>();
        if (result == null)
            return null;
        _securityContext.CheckAccess(result.ItemID);
        if (withInfo)
        {
            using var dbContext = _dbContextFactory.Create();
            var applicationEntity = dbContext.Device
                .Include(d => d.NotificationGroup)
                .Include(d => d.DeviceLocalUser)
                .Include(d => d.Application)
                .ThenInclude(a => a.WinAgentSettingsKey)
                .Where(d => d.ID == result.ID).FirstOrDefault();
            if (applicationEntity != null)
            {
#if WA_OTHER_GENERATION
                var intuneApps = dbContext.IntuneApps.AsNoTracking()
                    .Where(ia => !ia.IsDeleted &&
                        (ia.OrgItemId == null || ia.OrgItemId == result.ItemID))
                    .ToList();
                result.Applications = applicationEntity.Application.Select(application => new TalleRex.EnterpriseServer.Base.WindowsAgent.ApplicationInfo
                {
                    Id = application.ID,
                    FriendlyName = application.FriendlyName,
                    KeysCount = application.WinAgentSettingsKey.Count,
                    ApplicationVersion = application.ApplicationVersion,
                    For64Bit = application.For64Bit,
                    Publisher = application.Publisher,
                    DisplayIcon = application.DisplayIcon,
                    InstallDate = application.InstallDate,
                    RegistryPath = application.RegistryPath,
                    ManagingResult = application.ManagingResult,
                    ManagementLastRun = application.ManagementLastRun == DateTime.MinValue
                        ? null
                        : application.ManagementLastRun,
                    ManagementStatus = application.ManagementEnabled
                        ? application.ManagementApplied ? (application.ManagementMethod == ApplicationManagementMethod.InstallAction &&
                            application.LatestVersion.HasValue &&
                            application.LatestVersion.Value != Guid.Empty &&
                            application.InstalledVersion != application.LatestVersion
                                ? (int)ApplicationStatus.NeedsUpdate
                                : (int)ApplicationStatus.Installed)
                            : application.ManagementResult?.StartsWith("Not able") == true ? (int)ApplicationStatus.Unsupported :
                            (int)ApplicationStatus.NotInstalled
                        : (int)ApplicationStatus.NotManaged,
                    InstalledVersion = application.InstalledVersion,
                    IntuneStatus = GetIntuneAssignmentStatus(application, intuneApps),
                    WinGetStatus = GetWinGetAssignmentStatus(application),
                    BlockedByWingetType = application.BlockedByWingetType,
                    FileActions = application.ApplicationFileAction.Select(s => new TalleRex.EnterpriseServer.Base.WindowsAgent.ApplicationFileAction
                    {
                        Id = s.Id,
                        IsAppliedInstall = s.IsAppliedInstall,
                        IsAppliedUninstall = s.IsAppliedUninstall,
                        InstallResult = s.InstallResult,
                        UninstallResult = s.UninstallResult
                    }).ToList()
                }).ToArray();
#else
                // The managed-application columns this block reads (friendly name, management state, versions, file
                // actions) are of another generation: the Applications table holds name, version and vendor only.
                result.Applications = applicationEntity.Application.Select(application => new TalleRex.EnterpriseServer.Base.WindowsAgent.ApplicationInfo
                {
                    Id = application.Id,
                    Name = application.Name,
                    Version = application.Version,
                    Vendor = application.Vendor,
                }).ToArray();
#endif
                var deviceUserEntities =  applicationEntity.DeviceLocalUser.Where(u => !String.IsNullOrEmpty(u.Name) && !u.Name.Trim().Equals(@"\"))
                    .ToArray();
                // Wrapped defensively so an error here can never break the device detail endpoint.
                Dictionary<string, int> orgAccountLookup = null;
                try
                {
                    var orgAccounts = dbContext.OpenCryptoKey(() =>
                        dbContext.GetOrganizationAccounts(result.ItemID)
                            .Select(a => new { a.AccountName, a.UserPrincipalName, a.AccountID })
                            .ToArray());
                    if (orgAccounts.Length > 0)
                    {
                        // Comparer tolerates casing differences between account names.
                        orgAccountLookup = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                        foreach (var a in orgAccounts)
                        {
                            if (!string.IsNullOrEmpty(a.AccountName) && !orgAccountLookup.ContainsKey(a.AccountName))
                                orgAccountLookup[a.AccountName] = a.AccountID;
                            if (!string.IsNullOrEmpty(a.UserPrincipalName) && !orgAccountLookup.ContainsKey(a.UserPrincipalName))
                                orgAccountLookup[a.UserPrincipalName] = a.AccountID;
                        }
                    }
                }
                catch
                {
                }
                result.LoadedUsers = deviceUserEntities
                    .Where(u => u.Loaded)
                    .Select(ToLoadedUserInfo)
                    .ToArray();
                result.FormerUsers = deviceUserEntities
                    .Where(u => !u.Loaded)
                    .OrderByDescending(u => u.LastLogin)
                    .Take(10)
                    .Select(ToLoadedUserInfo)
                    .ToArray();
                result.NotificationGroupsIds = applicationEntity.NotificationGroup.Select(n => n.Id).ToArray();
            }
        }
        if (clearPasswords && result.DeviceSettings != null)
        {
            result.DeviceSettings.AdPass = "";
            result.Settings = "";
        }

        return result;
    }

    /// <summary>
    /// Internal use only for service calls. No security checks.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo GetDeviceWithoutCheckAccessAndNoInfo
        (int id)
    {
        var reader = _windowsAgentDataProvider.GetDevice(id, false);
        var result = reader.FillObjectFromDataReader 
            <TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo>();
        return result;
    }

    public TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesPaged GetDevicesPaged(int itemId, string filterColumns,
        string filterValue, string sortColumn, int startRow, int maximumRows, bool? deleted,
        int organizationLocationId = -1, int? settingId = null, bool withInfo = true)
    {
        _securityContext.CheckAccess(itemId);
        var result = new TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesPaged();
        int attempt = 1;
        TalleRex.Base.Common.Utils.RepeatingRunAttempts(5, MaxAiDevicePageSize,
            new string[] { "NOLOCK", "timeout", "timed out" }, () =>
        {
            _taskManager.Write($"GetDevicesGridPaged: attempt {attempt}");
            attempt++;
            var reader = _windowsAgentDataProvider.GetDevicesGridPaged(_securityContext.User.UserId,
                itemId, filterColumns, filterValue, sortColumn, startRow, maximumRows, deleted,
                withInfo, organizationLocationId, settingId);
            reader.Read();
            result.Count = (int)reader[0];
            reader.NextResult();
            result.Items = reader.CreateListFromDataReader<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo>().ToArray();
        });
        return result;
    }

    public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesPaged> GetDevicesPagedWithRealTimeInfo(
        int itemId, string filterColumns, string filterValue, string sortColumn, int startRow,
        int maximumRows, bool? deleted, int organizationLocationId = -1, int? settingId = null, bool withInfo = true)
    {
        var result = GetDevicesPaged(itemId, filterColumns, filterValue, sortColumn, startRow,
            maximumRows, deleted, organizationLocationId, settingId, withInfo);

        // Fetch real-time info from IoT
        await Parallel.ForEachAsync(result.Items, async (info, _) =>
        {
            info.UpTime = await _azureIoTController.Value.GetUpTime(info.ID);
        });

        return result;
    }

    #endregion

    #region DeviceUsers

    public DeviceUserInfo GetDeviceUser(Guid deviceUserGuid)
    {
        var result = _windowsAgentDataProvider.GetDeviceUser(deviceUserGuid);
        if (result == null)
            return null;
        _securityContext.CheckAccess(result.ItemID);
        return result;
    }

    public List<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId)
    {
        return _windowsAgentService.Value.GetDeviceUsers(deviceId, itemId).ToList();
    }

    #endregion DeviceUsers

    #region Win Agent V2

    public int RegisterDevice(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName, int itemId,
        int accountId, bool needAzureIoT, bool firstHeartbeat, int? settingId)
    {
        _securityContext.CheckAccess(itemId);
        // Creates a new device for itemId. accountId optionally links to an existing user
        // account that must itself belong to itemId. Administrators stay exempt from that check.
        RequireOrganizationItem(itemId, nameof(RegisterDevice), deviceGuid);
        try
        {
            CheckSettingsBelongToOrganization(settingId, itemId);
            if (accountId > 0 && !_securityContext.IsAdministrator)
                _securityContext.CheckAccountBelongsToOrganization(accountId, itemId);
            if (!CheckDeviceQuota(itemId, deviceGuid, userGuid))
                return -3700;
            var result = _windowsAgentDataProvider.SetDevice(userGuid, deviceGuid, deviceType, userName, deviceName, accountId, itemId, firstHeartbeat, settingId);
            if (result >= 0 && (needAzureIoT || string.IsNullOrEmpty(GetDeviceLiteForOrg(deviceGuid, itemId)?.IoTName)))
                return _azureIoTController.Value.ProvisioningIoT(deviceGuid, itemId);
            return result;
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "REGISTER_DEVICE", itemId))
            {
                new { userGuid, deviceGuid, userName, deviceName, itemId, accountId }.WriteVariables(_taskManager);
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    public int UpdateLastHeartbeat(Guid deviceGuid)
    {
        try
        {
            _securityContext.CheckDeviceAccessAllOrganizations(deviceGuid);
            _windowsAgentDataProvider.UpdateLastHeartbeat(deviceGuid, null);
            return 0;
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "Update_Last_Heartbeat"))
            {
                new { deviceGuid }.WriteVariables(_taskManager);
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    public int LightHeartbeat(Guid deviceGuid, Guid? userGuid, int? orgItemId = null)
    {
        var step = 0;
        try
        {
            _securityContext.CheckDeviceMutationAccess(deviceGuid, orgItemId);
            if (userGuid.HasValue)
                CheckDeviceUserBelongsToAccessibleDevice(userGuid.Value, orgItemId);
            _windowsAgentDataProvider.LightHeartbeat(deviceGuid, orgItemId);
            step++;
            if (userGuid.HasValue)
                _windowsAgentDataProvider.UserLightHeartbeat(userGuid.Value, orgItemId);
            step++;
            _windowsAgentDataProvider.UpdateDeviceActiveUser(deviceGuid, userGuid, orgItemId);
            return 0;
        }
        catch (Exception ex)
        {
            using var _ = _taskManager.StartTask("WINDOWS_AGENT", "LightHeartbeat");
            new { deviceGuid }.WriteVariables(_taskManager);
            _taskManager.WriteError(ex, $"{(step == 0 ? "LightHeartbeat" : step == 1 ? "UserLightHeartbeat" : "UpdateDeviceActiveUser")} (step {step})");
            throw;
        }
    }

    private void CheckDeviceUserBelongsToAccessibleDevice(Guid userGuid, int? orgItemId)
    {
        if (_securityContext.IsAdministrator)
            return;
        using var da = _dbContextFactory.Create();
        foreach (var deviceOrgItemId in da.DeviceUsers
            .Where(u => u.Guid == userGuid && (orgItemId == null || u.Device.ItemID == orgItemId))
            .Select(u => u.Device.ItemID ?? 0)
            .Distinct()
            .ToList())
            _securityContext.CheckDeviceOrganizationAccess(deviceOrgItemId);
    }

    public void UpdateDeviceDisableIpBasedLocation(int deviceId, bool disableIpBasedLocation)
    {
        using var _ = _taskManager.StartTask("WINDOWS_AGENT",
            "UpdateDeviceDisableIpBasedLocation", $"Device: {deviceId}");
        new { deviceId, disableIpBasedLocation }.WriteVariables(_taskManager);
        try
        {
            using var da = _dbContextFactory.Create();
            var dataRow = da.Device.First(x => x.ID == deviceId);
            _securityContext.CheckDeviceOrganizationAccess(dataRow.ItemID ?? 0);
            dataRow.DisableIpBasedLocation = disableIpBasedLocation;
            da.SaveChanges();
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }

    public void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId, bool setLocationByUser)
    {
        var byWho = setLocationByUser ? "User" : "System";

        using var _ = _taskManager.StartTask("WINDOWS_AGENT",
            "UpdateDeviceOrgLocationById", $"Device: {deviceId}");
        new { deviceId, organizationLocationId, byWho }.WriteVariables(_taskManager);
        try
        {
            // GetDeviceLite checks access to the device's organization.
            var deviceInfo = GetDeviceLite(deviceId);
            if (organizationLocationId > 0)
            {
                var location = _organizationController.Value.GetOrganizationLocationFast(organizationLocationId.Value);

                if (deviceInfo.ItemId != location.ItemId)
                {
                    _taskManager.Write($"Location {location.LocationName} has Organization " +
                        $"{location.ItemId} that is different to Device Organization {deviceInfo.ItemId}.");
                    return;
                }
            }

            _windowsAgentDataProvider.UpdateDeviceOrgLocationById(deviceId, organizationLocationId);

        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }


    #endregion

    #region CheckAccess
    public bool CheckLoginGuidApiKeyAccess(string login, Guid deviceGuid, string apiKey)
    {
        try
        {
            _securityContext.CheckAccess();
            var device = FindDeviceLiteWithApiKey(deviceGuid, false);
            if (device == null)
                return false;
            // A device key cannot be used to look up users in another organization.
            if (!CanAccessOrg(device.ItemId))
                return false;
            var valid = ConstantTime.AreEqual(device.ApiKey, apiKey);
            if (!valid)
                return false;
            var users = GetDeviceUsers(device.Id, 0);
            if (!users.Any(du =>
               du.UserPrincipalName?.Equals(login, StringComparison.InvariantCultureIgnoreCase) == true))
                return false;
            return true;
        }
        catch (Exception ex)
        {
            using var _ = _taskManager.StartTask("WINDOWS_AGENT",
               "Check_Login_Guid_Access");
            new { login, deviceGuid, apiKeyLength = apiKey?.Length ?? 0 }.WriteVariables(_taskManager);
            _taskManager.WriteError(ex);
            throw;
        }
    }

    #endregion


}
