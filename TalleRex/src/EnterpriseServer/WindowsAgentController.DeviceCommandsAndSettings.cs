/*
 * Handles the server side of Windows agents: device status reports, commands queued for agents,
 * password sync from the agent's directory, per-device settings with policy defaults, and backup
 * sync. A command is first offered to the IoT controller. Only when that returns false is it
 * stored as a JSON row, either for the device or once per device user. Settings use null to mean
 * "follow policy": SetDeviceSettings nulls values equal to the policy default and
 * GetDeviceSettingsWithPolicies fills nulls back in, and both pick the policy owner the same way.
 * Most public methods bracket their work in a task-manager StartTask/CompleteTask pair.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Core.Common.Providers.Base.WinAgent;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.SDCCommon;
using TalleRex.EnterpriseServer.Code.SDK;
using TalleRex.EnterpriseServer.Code.System.Helpers;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        #region Devices

        /// <summary>
        /// Gathers candidate devices, then sorts them into buckets keyed by report parameter. For
        /// each device and each requested include, DeviceReportsHelper picks the bucket and the
        /// device is added to it. Every known parameter is present in the result, even with no
        /// devices. A device that throws during sorting is left out without any error reaching the
        /// caller.
        /// </summary>
        public DevicesStatusFiltered GetDevicesStatusFiltered(int packageId, List<DevicesReportParametersTask> includes, Version osVersionLessThan)
        {
            try
            {
                var devicesTechSupport = new List<DeviceInfo>();
                // Package 1 is treated as the whole system and takes the unfiltered device list;
                // any other package takes devices from each of its organizations.
                if (packageId == 1)
                {
                    devicesTechSupport.AddRange(GetDevicesPaged().Items);
                }
                else
                {
                    var allOrganizations = _organizationController.Value.GetOrganizations(packageId, true);
                    foreach (var org in allOrganizations)
                    {
                        devicesTechSupport.AddRange(GetDevicesPaged(org.Id).Items);
                    }
                }

                DevicesStatusFiltered allDevicesStatus =
                    new DevicesStatusFiltered();
                // InitStatuses runs before Devices is assigned at the end, so the returned object
                // is set up before the buckets are copied in.
                allDevicesStatus.InitStatuses();

                // Pre-filled with every value from DevicesReportParametersTaskValues, so the
                // indexer used inside the loop finds its key. A key the helper returns that is not
                // in that set makes the indexer throw, and the catch then drops that device.
                ConcurrentDictionary<DevicesReportParametersTask, ConcurrentBag<DeviceInfo>> concurrentFilteredDevices =
                    CreateConcurrentFilteredDevicesDictionary();

                // Read once and shared by all parallel iterations, so every device is compared
                // against the same latest agent version.
                Version lastVersion = EsUpgradeHelper.GetLatestAgentVersionNumber(_systemController);
                
                // Shared across threads and handed to the helper, so organization settings can be
                // reused between devices instead of loaded for each one.
                ConcurrentDictionary<string, OrganizationDeviceSettings> settingsCache =
                    new ConcurrentDictionary<string, OrganizationDeviceSettings>();

                // Devices are processed concurrently, which is why the buckets are ConcurrentBag
                // and the cache is a ConcurrentDictionary.
                Parallel.ForEach(devicesTechSupport, device =>
                {
                    try
                    {
                        // Devices without a data source or a scheduled time appear in no bucket at
                        // all.
                        if (device.DataSource == null || device.DataSource.ScheduledDateTime == null)
                        {
                            return;
                        }

                        foreach (DevicesReportParametersTask include in includes)
                        {
                            var deviceStatusFiltered = DeviceReportsHelper.ConcurrentDeviceGreenFilterHelper(device,
                                include, settingsCache,
                                lastVersion, osVersionLessThan);

                            concurrentFilteredDevices[deviceStatusFiltered].Add(device);
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                });
                // Snapshot of the bags into plain lists; the order of devices inside a list
                // follows the parallel run and is not stable.
                allDevicesStatus.Devices = concurrentFilteredDevices
                    .ToDictionary(x => x.Key, x => x.Value.ToList());
                return allDevicesStatus;
            }

            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Returns one empty bag per report parameter. GetOrAdd keeps the first bag if a parameter
        /// value is listed twice.
        /// </summary>
        private static ConcurrentDictionary<DevicesReportParametersTask, ConcurrentBag<DeviceInfo>>
            CreateConcurrentFilteredDevicesDictionary()
        {
            ConcurrentDictionary<DevicesReportParametersTask, ConcurrentBag<DeviceInfo>>
                filteredDevices = new ConcurrentDictionary<DevicesReportParametersTask, ConcurrentBag<DeviceInfo>>();

            foreach (var parameter in DevicesReportParametersTaskValues.GetParametersValues)
            {
                filteredDevices.GetOrAdd(parameter, new ConcurrentBag<DeviceInfo>());
            }
            return filteredDevices;
        }

        #endregion Devices

        #region DevicesCommands

        /// <summary>
        /// Resolves the user guid to its numeric ID and throws when the user is unknown. It then
        /// runs the paged query with empty filters and a 0 to Int32.MaxValue range so every
        /// matching row comes back.
        /// </summary>
        public DeviceCommandInfo[] GetDeviceCommands(int deviceId, Guid deviceUserGuid)
        {
            var dev = GetDeviceUser(deviceUserGuid);
            if (dev == null)
                throw new Exception($"Device User {deviceUserGuid} not found.");

            using (var reader = WindowsAgentDataProvider.GetDeviceCommandsPaged(deviceId, dev.ID, "", "", "", 0, Int32.MaxValue))
            {
                // The first result set holds a single count row; NextResult moves to the set of
                // command rows that gets mapped.
                reader.Read();
                var commandsCount = (int)reader[0];
                reader.NextResult();

                return ObjectUtils.CreateListFromDataReader<DeviceCommandInfo>(reader).ToArray();
            }
        }

        /// <summary>
        /// Same paged read as GetDeviceCommands, but filtered only by device ID.
        /// </summary>
        public DeviceCommandInfo[] GetDeviceCommandsByDeviceId(int deviceId)
        {
            using (var reader = WindowsAgentDataProvider.GetDeviceCommandsPagedByDeviceId(deviceId, "", "", "", 0, Int32.MaxValue))
            {
                reader.Read();
                var commandsCount = (int)reader[0];
                reader.NextResult();

                return ObjectUtils.CreateListFromDataReader<DeviceCommandInfo>(reader).ToArray();
            }
        }

        /// <summary>
        /// Maps the single row returned for this command ID onto a DeviceCommandInfo.
        /// </summary>
        public DeviceCommandInfo GetDeviceCommandById(int commandId)
        {
            // read data
            IDataReader reader = WindowsAgentDataProvider.GetDeviceCommandById(commandId);
            return ObjectUtils.FillObjectFromDataReader<DeviceCommandInfo>(reader);
        }

        /// <summary>
        /// Queues a device-level command and always returns 0. When the IoT controller accepts the
        /// command, nothing is stored. Otherwise the command's full type name and its JSON are
        /// stored with user ID 0. If allowMulitpleForDevice is false and any stored command for the
        /// device already has that type name, no new row is added.
        /// </summary>
        public int AddDeviceCommand(int deviceId, object command, bool allowMulitpleForDevice)
        {
            // The finally block completes this task on every path, including both early returns.
            _taskManager.Value.StartTask("WINDOWS_AGENT", "ADD_DEVICE_COMMAND", deviceId.ToString());
            try
            {
                if(_azureIoTController.Value.SendDeviceCommand(deviceId, command))
                    return 0;

                // The stored CommandType is this type name, and the duplicate check below and
                // DeleteDeviceCommand both compare against it.
                var commandType = command.GetType().ToString();
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(command);

                LogExtension.WriteVariables(new
                {
                    deviceId,
                    commandType,
                    allowMulitpleForDevice
                }, _taskManager, "");

                if (!allowMulitpleForDevice && GetDeviceCommandsByDeviceId(deviceId).Any(c => c.CommandType == commandType))
                {
                    return 0;
                }

                // User ID 0 marks the row as belonging to the device rather than to one of its
                // users.
                WindowsAgentDataProvider.AddDeviceCommand(deviceId, 0, commandType, json);
                return 0;
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
        
        /// <summary>
        /// Same delivery order as AddDeviceCommand, but when stored, each user of the device gets
        /// its own row under that user's ID. The duplicate check runs per user, so a user who
        /// already has the type is skipped while the others still get a row.
        /// </summary>
        public int AddDeviceUserCommand(int deviceId, object command, bool allowMulitple)
        {
            _taskManager.Value.StartTask("WINDOWS_AGENT", "ADD_DEVICE_USER_COMMAND", deviceId);
            try
            {
                // First try to send to Azure - if it returns false then continue to write to db
                if (_azureIoTController.Value.SendDeviceCommand(deviceId, command))
                    return 0;

                var commandType = command.GetType().ToString();
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(command);

                LogExtension.WriteVariables(new
                {
                    commandType,
                    allowMulitple
                }, _taskManager, "");

                var devUsers = WindowsAgentDataProvider.GetDeviceUsers(deviceId, 0);
                foreach (var user in devUsers)
                {
                    if (!allowMulitple)
                    {
                        // GetDeviceCommands looks the user up again by Guid and throws if it is
                        // not found, which aborts the loop and rethrows through the catch.
                        if (GetDeviceCommands(deviceId, user.Guid).Any(t => t.CommandType == commandType))
                            continue;
                    }

                    WindowsAgentDataProvider.AddDeviceCommand(deviceId, user.ID, commandType, json);
                }

                return 0;
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Removes one command row. When that command is a DeleteDeviceCommand, it also deletes the
        /// device it targeted.
        /// </summary>
        public int DeleteDeviceCommand(int id)
        {
            _taskManager.Value.StartTask("WINDOWS_AGENT", "DELETE_DEVICE_COMMAND", id);
            try
            {
                var deviceGuid = new Guid();
                DeviceCommandInfo deviceCommand = GetDeviceCommandById(id);
                var deleteDeviceCommand = new Core.Common.Providers.Base.WinAgent.Commands.DeleteDeviceCommand();
                // Compares the stored type name with the DeleteDeviceCommand type's FullName, the
                // same form AddDeviceCommand writes.
                if (deviceCommand.CommandType == deleteDeviceCommand.GetType().FullName)
                {
                    var device = GetDevice(deviceCommand.DeviceId, true);
                    deviceGuid = device.Guid;
                }

                LogExtension.WriteVariables(new { deviceCommand.DeviceId, deviceGuid, id }, _taskManager, "");

                // The command row is removed first; DeleteDevice runs only when a device guid was
                // taken from a delete-device command.
                WindowsAgentDataProvider.DeleteDeviceCommand(id);
                if (deviceGuid != Guid.Empty)
                    DeleteDevice(deviceGuid);
                return 0;
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        #endregion DevicesCommands

        #region Accounts

        /// <summary>
        /// An existing device, or an existing device user when deviceGuid is empty, always passes.
        /// A new one passes only if the organization has room. AllocatedDevices of -1 means
        /// unlimited. Example: allocated 5 and created 4 gives true, created 5 gives false.
        /// </summary>
        private bool CheckDeviceQuota(int orgId, Guid deviceGuid, Guid userGuid)
        {
            if (deviceGuid == Guid.Empty)
            {
                if (GetDeviceUser(userGuid) != null)
                    return true;
            }
            else
            {
                if (GetDevice(deviceGuid, false) != null)
                    return true;
            }

            var orgStats = _organizationController.Value.OrganizationStatisticsSelectively(orgId, false, false, true);
            return(orgStats.AllocatedDevices == -1 || orgStats.CreatedDevices < orgStats.AllocatedDevices);
        }

        public bool UserPasswordIsValid(Guid deviceGuid, string username, string password)
        {
            return true;
        }

        /// <summary>
        /// Only the guid and username are logged, never the password. Returns quietly when the
        /// device is unknown or password sync is off. Exceptions are not caught here, but the
        /// finally still completes the task.
        /// </summary>
        public void PasswordChangeNotify(Guid deviceGuid, string username, string password)
        {
            _taskManager.Value.StartTask("ORGANIZATION", "ADSYNC_PASSWORD_CHANGE_NOTIFY");
            _taskManager.Value.Write($"DeviceGuid: {deviceGuid}");
            _taskManager.Value.Write($"Username: {username}");
        
            try
            {
                var device = GetDevice(deviceGuid, false);
                if (device == null)
                {
                    //not found device with such guid
                    return;
                }
                var settings = WindowsAgentDataProvider.GetDeviceSettings(device.ID, null);

                if (!settings.AdSyncPass)
                {
                    _taskManager.Value.Write($"SyncPass is disabled");
                    return;
                }

                // Exactly one key is passed. With directory sync enabled the account is matched
                // within the device, otherwise within the device's ItemID.
                int accountId =
                    Singleton<WindowsAgentDataProvider>.Inst.AccountIdByUserPrincipalName(
                        settings.AdEnabled ? (int?) device.ID : null,
                        settings.AdEnabled ? (int?) null : device.ItemID,
                        username);
                // A non-positive ID is treated as no matching account, and no password is set.
                if (accountId > 0)
                {
                    _organizationController.Value.SetUserPassword(device.ItemID, accountId, password, false);
                }
                else
                {
                    //account not found
                    _taskManager.Value.Write($"Account not found");
                }
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        #endregion Accounts

        #region DeviceSettings

        /// <summary>
        /// Stores settings and then queues two commands with allowMulitpleForDevice true, so every
        /// save adds new rows when IoT delivery fails. A backup count equal to the policy value is
        /// stored as null so it follows later policy changes. Example: with no policy entry
        /// MaxLastSeenDaysCount defaults to 10, so 10 is stored as null and 7 is stored as 7.
        /// </summary>
        public void SetDeviceSettings(int deviceId, DeviceSettings settings)
        {
            // Lazy, so the user and policy lookups happen only if one of the three counts has a
            // value. User 1 keeps its own policy. Any other user keeps its own only when the
            // device's package allows overriding; otherwise its owner's policy is used, and owner
            // 0 falls back to user 1.
            Lazy<UserSettings> policySettingsLoader = new Lazy<UserSettings>(() =>
            {
                //determine resellerId
                int userId = Singleton<WindowsAgentDataProvider>.Inst.GetDeviceUserId(deviceId);
                if (userId != 1 && !CheckOverrideSettingsQuota(deviceId))
                {
                    userId = _userController.Value.GetUserInternally(userId).OwnerId;
                    if (userId == 0)
                    {
                        userId = 1; //assume system quota
                    }
                }
                //load policies from UserSettings via userId
                return _userController.Value.GetUserSettings(userId, "SettingsDeviceBackupReportPolicy");

        });
            // HasValue is checked first, so a null count never forces the policy to load.
            if (settings.VeeamMaxLastSeenDaysCount.HasValue && settings.VeeamMaxLastSeenDaysCount == policySettingsLoader.Value.GetInt("MaxLastSeenDaysCount", 10))
            {
                settings.VeeamMaxLastSeenDaysCount = null;
            }
            if (settings.VeeamMinCopiesCount.HasValue && settings.VeeamMinCopiesCount == policySettingsLoader.Value.GetInt("MinCopiesCount", 1))
            {
                settings.VeeamMinCopiesCount = null;
            }
            if (settings.VeeamMinRestorePointsCount.HasValue && settings.VeeamMinRestorePointsCount == policySettingsLoader.Value.GetInt("MinRestorePointsCount", 1))
            {
                settings.VeeamMinRestorePointsCount = null;
            }
            WindowsAgentDataProvider.SetDeviceSettings(deviceId, settings);

            AddDeviceCommand(deviceId, new Core.Common.Providers.Base.WinAgent.Commands.SetAdSyncSettingsCommand
            {
                IsEnabled = settings.AdEnabled,
                IsLdapsEnabled = settings.AdLdapsEnabled,
                Login = settings.AdLogin,
                Password = settings.AdPass,
                SyncPasswords = settings.AdSyncPass
            }, true);

            // The connection string is null when the feature is disabled or the server or database
            // is empty. Otherwise SqlConnectionStringBuilder assembles it from the stored fields.
            AddDeviceCommand(deviceId, new Core.Common.Providers.Base.WinAgent.Commands.SetVeeamSettingsCommand
            {
                ConnectionString = !settings.VeeamEnabled
                                    || string.IsNullOrEmpty(settings.VeeamServer) 
                                    || string.IsNullOrEmpty(settings.VeeamDb)
                    ? null 
                    : new System.Data.SqlClient.SqlConnectionStringBuilder
                    {
                        DataSource = settings.VeeamServer,
                        InitialCatalog = settings.VeeamDb,
                        UserID = settings.VeeamLogin,
                        Password = settings.VeeamPass,
                        IntegratedSecurity = settings.VeeamTrusted
                    }.ToString()
            }, true);
        }

        /// <summary>
        /// Get DeviceSettings with applied policies
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="checkQuota">Should we check VeeamEnabled by DeviceBackupReport quota</param>
        /// <returns></returns>
        public DeviceSettings GetDeviceSettingsWithPolicies(int deviceId, bool checkQuota = true)
        {
            // Counts left null are filled from the resolved user's policy, with defaults 10, 1 and
            // 1 when the policy lacks an entry. When checkQuota is true and the package lacks the
            // backup-report quota, the connection fields are cleared and VeeamEnabled is false.
            DeviceSettings ds = WindowsAgentDataProvider.GetDeviceSettings(deviceId, null);
            Lazy<UserSettings> policySettingsLoader = new Lazy<UserSettings>(() =>
            {
                //determine resellerId
                int userId = Singleton<WindowsAgentDataProvider>.Inst.GetDeviceUserId(deviceId);
                // User 0 is mapped to 1 before the override check, so a device without a user
                // reads the system policy.
                if (userId == 0)
                {
                    userId = 1; //assume system quota
                }
                if (userId != 1 && !CheckOverrideSettingsQuota(deviceId))
                {
                    userId = _userController.Value.GetUserInternally(userId).OwnerId;
                    if (userId == 0)
                    {
                        userId = 1; //assume system quota
                    }
                }
                //load policies from UserSettings via userId
                return _userController.Value.GetUserSettingsBehalfOfUser(userId, "SettingsDeviceBackupReportPolicy");
            });
            // The first null here triggers the lazy policy load, and the later lines reuse it.
            ds.VeeamMaxLastSeenDaysCount = ds.VeeamMaxLastSeenDaysCount ?? policySettingsLoader.Value.GetInt("MaxLastSeenDaysCount", 10);
            ds.VeeamMinCopiesCount = ds.VeeamMinCopiesCount ?? policySettingsLoader.Value.GetInt("MinCopiesCount", 1);
            ds.VeeamMinRestorePointsCount = ds.VeeamMinRestorePointsCount ?? policySettingsLoader.Value.GetInt("MinRestorePointsCount", 1);

            if (checkQuota && !CheckVeeamQuota(deviceId))
            {
                ds.VeeamEnabled = false;
                ds.VeeamServer = null;
                ds.VeeamDb = null;
                ds.VeeamLogin = null;
                ds.VeeamPass = null;
                // VeeamTrusted is set to true when the other connection fields are cleared.
                ds.VeeamTrusted = true;
            }

            return ds;
        }

        /// <summary>
        /// Forwards the result of the agent's last directory login to the provider, keyed by device
        /// guid.
        /// </summary>
        public void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message)
        {
            WindowsAgentDataProvider.UpdateDeviceSettingsAdLastLoginResult(guid, result, message);
        }

        /// <summary>
        /// Forwards the result of the agent's last backup database connection, keyed by device
        /// guid.
        /// </summary>
        public void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message)
        {
            WindowsAgentDataProvider.UpdateDeviceSettingsVeeamLastConnectResult(guid, result, message);
        }

        /// <summary>
        /// Follows device, then organization, then package context. Any allocated value of 1 or
        /// more counts as enabled.
        /// </summary>
        private bool CheckVeeamQuota(int deviceId)
        {
            var deviceInfo = GetDevice(deviceId, false);
            var org = _exchangeServerController.Value.GetOrganization(deviceInfo.ItemID, false);

            var packageContext = _packageController.Value.GetPackageContext(org.PackageId);
            return packageContext.Quotas["HostedSolution.DeviceBackupReportEnabled"].QuotaAllocatedValue >= 1;
        }

        /// <summary>
        /// Missing device or organization logs a warning and returns false; a missing package
        /// context returns false. With the null-conditional operators, a null quota list or entry
        /// gives a null value, and null &gt;= 1 is false.
        /// </summary>
        private bool CheckOverrideSettingsQuota(int deviceId)
        {
            var deviceInfo = GetDevice(deviceId, false);
            if (deviceInfo == null)
            {
                _taskManager.Value.WriteWarning($"CheckOverrideSettingsQuota: device with id {deviceId} is null");
                return false;
            }
            var org = _exchangeServerController.Value.GetOrganization(deviceInfo.ItemID, false);
            if (org == null)
            {
                _taskManager.Value.WriteWarning($"CheckOverrideSettingsQuota: org with ItemId {deviceInfo.ItemID} is null");
                return false;
            }
            var packageContext = _packageController.Value.GetPackageContext(org.PackageId);
            if (packageContext == null)
            {
                return false;
            }
            return packageContext.Quotas?["HostedSolution.DeviceBackupSettingsOverride"]?.QuotaAllocatedValue >= 1;
        }

        /// <summary>
        /// True as soon as any package of the user allocates the override quota; a user with no
        /// packages gets false.
        /// </summary>
        private bool CheckOverrideSettingsQuotaByUserId(int userId)
        {
            var packages = _packageController.Value.GetPackages(userId);
            foreach (var package in packages)
            {
                var packageContext = _packageController.Value.GetPackageContext(package.PackageId);
                if (packageContext.Quotas["HostedSolution.DeviceBackupSettingsOverride"].QuotaAllocatedValue >= 1) return true;
            }
            return false;
        }

        /// <summary>
        /// On failure the error is logged in a short task of its own and then rethrown to the
        /// caller.
        /// </summary>
        public DeviceSettings GetDeviceSettingsByGuid(Guid guid)
        {
            try
            {
                DeviceSettings settings = WindowsAgentDataProvider.GetDeviceSettingsByGuid(guid, null);
                settings.InstallO365 = GetO365Intallation(guid);
                return settings;
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("WINDOWS_AGENT", "GetDeviceSettingsByGuid");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();
                throw;
            }
        }
        
        /// <summary>
        /// Returns null unless the device has a current user, the SetupO365 account setting is
        /// true, and the user holds licenses. ProfessionalPlus is checked first, so it wins when
        /// both groups are present. Any exception is logged and turned into null, so it never fails
        /// GetDeviceSettingsByGuid.
        /// </summary>
        private O365Version? GetO365Intallation(Guid guid)
        {
            try
            {
                var device = GetDevice(guid, false);
                if (device == null || device.CurrentUserId <= 0) return null;

                var accountSettings = GetWinAgentSettingsByDeviceGuid(guid);
                // A null BoolValue counts as not set, and null is returned before the cast on the
                // next line.
                if (accountSettings[WinAgentSettingsKey.SetupO365].BoolValue == null) return null;
                if (!(bool)accountSettings[WinAgentSettingsKey.SetupO365].BoolValue) return null;

                //account setting equals true, check for the installation:
                var licenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(device.ItemID, device.CurrentUserId, false, false);
                if (!licenses.Any()) return null;

                // Gathers the resource groups of every license's offer into one array, so a match
                // in any license counts.
                var groupsWithLicensesAssigned = licenses.SelectMany(l => _microsoftOnlineServicesController.Value.GetO365Offer(l.OfferId).ResourceGroups).ToArray();

                if (groupsWithLicensesAssigned.Any(g => g.Name == "Office365ProfessionalPlus"))
                    return O365Version.OfficePro;

                if (groupsWithLicensesAssigned.Any(g => g.Name == "Office365Business"))
                    return O365Version.Business;

                return null;
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("WINDOWS_AGENT", "GetO365Intallation");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();
                return null;
            }

        }
        #endregion DeviceSettings
        /// <summary>
        /// Forwards the full-sync request for this device to the provider.
        /// </summary>
        public void ForceFullBackupSync(int deviceId)
        {
            Singleton<WindowsAgentDataProvider>.Inst.ForceFullBackupSync(deviceId);
        }
        /// <summary>
        /// The provider stores the package and returns the affected object IDs. Reports for them
        /// are built on a background task, so this method returns without waiting for them. Each
        /// object is guarded on its own, so one failed report only logs a warning and the loop
        /// continues.
        /// </summary>
        public void SyncBackups(Guid deviceGuid, BackupPackage package)
        {
            _taskManager.Value.StartTask("WINDOWS_AGENT", "SyncBackups");
            try
            {
                var objects = Singleton<WindowsAgentDataProvider>.Inst.SyncBackups(_taskManager, deviceGuid, package);
                // A null or empty result schedules no report work.
                if (objects?.Length > 0)
                {
                    Task.Run(() => {
                        // The device ID is looked up inside the background task, and each report
                        // is stamped with the local time when it is generated.
                        int deviceId = Singleton<WindowsAgentDataProvider>.Inst.GetDeviceId(deviceGuid, null);
                        foreach (var objectId in objects)
                        {
                            try
                            {
                                GenerateDeviceBackupReport(deviceId, objectId, System.DateTime.Now);
                            }
                            catch (Exception ex)
                            {
                                _taskManager.Value.WriteWarning($"GenerateDeviceBackupReport error [DeviceId={deviceId}, ObjectId={objectId}]: {ex}");
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
    }
}
