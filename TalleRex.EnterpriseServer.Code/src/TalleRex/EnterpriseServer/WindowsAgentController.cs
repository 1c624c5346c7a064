/*
 * Static controller between callers and the Windows agent data layer: it registers devices and
 * tracks heartbeats, queues commands for devices, stores device and agent settings, and builds
 * backup, device, missing-updates and software reports. Commands go through AddDeviceCommand or
 * AddDeviceUserCommand. Both first try delivery through AzureIoTController and fall back to stored
 * database rows, which are deduplicated by CLR type name unless multiples are allowed. Most write
 * methods wrap their work in TaskManager.StartTask and CompleteTask, while many read-style methods
 * open a task only inside their catch block, to log a failure before rethrowing it. Report methods
 * load every device through GetDevicesPaged with int.MaxValue rows, parse each device's stored
 * JSON Info, and render ExcelReportGenerator workbooks or mail attachments. Settings equal to a
 * policy value are stored as null so the policy keeps governing them, and readers fill those nulls
 * back from the policy.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Xml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.System.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.WinAgent;
using TalleRex.Providers.WinAgent.Commands;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.EnterpriseServer
{
    public static class WindowsAgentController
    {
        public const bool LIGHT_CHECK_ACCESS = true;
        /// <summary>
        /// One service instance shared by every caller, including the parallel loop in
        /// GetDevicesStatusFiltered through GetOrganizationDeviceSettingsBySettingId; it supplies
        /// device users, device report rows and effective agent settings.
        /// </summary>
        private static readonly IWindowsAgentService _windowsAgentService = new WindowsAgentService();
        /// <summary>
        /// Lifetime of a userless key in hours: RenewUserlessKey adds it with AddHours, and
        /// GetUserlessKey passes it to GenerateNewKey when it issues a new key.
        /// </summary>
        private const int UserlessKeyLifetime = 48;
        
        /// <summary>
        /// Returns a fixed installer location built into the code; no settings or database lookup
        /// is involved.
        /// </summary>
        public static string GetDownloadAgentUrl()
        {
            var result = "https://downloads.example/files/1.0/TalleRex-Autopilot-1.5.0.msi";
            return result;
        }

        /// <summary>
        /// Looks the device up by its GUID after the global access check, which runs without an
        /// item id. Callers such as DeleteDevice, CheckGuidApiKeyAccess and CheckDeviceQuota treat
        /// a null result as "no such device".
        /// </summary>
        public static DeviceInfo GetDevice(Guid guid, bool withInfo)
        {
            SecurityContext.CheckAccess();
            DeviceInfo result = ObjectUtils.FillObjectFromDataReader<DeviceInfo>(WindowsAgentDataProvider.GetDeviceByGuid(guid, withInfo));
            return result;
        }

        /// <summary>
        /// Same lookup keyed by the numeric device ID; withInfo is passed straight to the provider.
        /// </summary>
        public static DeviceInfo GetDevice(int id, bool withInfo)
        {
            SecurityContext.CheckAccess();
            DeviceInfo result = ObjectUtils.FillObjectFromDataReader<DeviceInfo>(WindowsAgentDataProvider.GetDevice(id, withInfo));
            return result;
        }

        /// <summary>
        /// Skips SecurityContext.CheckAccess and never asks for the extra info, so it needs no
        /// caller access context.
        /// </summary>
        public static DeviceInfo GetDeviceWithoutCheckAccessAndNoInfo(int id)
        {
            DeviceInfo result = ObjectUtils.FillObjectFromDataReader<DeviceInfo>(WindowsAgentDataProvider.GetDevice(id, false));
            return result;
        }

        /// <summary>
        /// Returns one page of devices for an item plus the total count. The provider's reader
        /// carries two result sets: the first holds one row whose first column is the total, and
        /// the second holds the device rows mapped to DeviceInfo. Report code passes startRow 0 and
        /// maximumRows int.MaxValue to fetch everything. GetDevicesStatusFiltered and
        /// GetDevicesWithOrg pass itemId 0 when no single organization is chosen.
        /// </summary>
        public static DevicesPaged GetDevicesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool? deleted, int organizationLocationId = -1, int? settingId = null)
        {
            SecurityContext.CheckAccess(itemId);
            var res = new DevicesPaged();
            IDataReader reader;
            try
            {
                // If the first query throws, the catch issues the identical query once more; a
                // second exception goes to the caller.
                reader = WindowsAgentDataProvider.GetDevicesGridPaged(
                    itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, deleted, true, organizationLocationId, settingId);
            }
            catch (Exception _)
            {
                reader = WindowsAgentDataProvider.GetDevicesGridPaged(
                    itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows, deleted, true, organizationLocationId, settingId);
            }
            // The count row has to be read before NextResult moves to the device rows; the cast
            // assumes the first column is an int.
            reader.Read();
            res.Count = (int)reader[0];
            reader.NextResult();
            res.Items = ObjectUtils.CreateListFromDataReader<DeviceInfo>(reader).ToArray();
            return res;
        }

        /// <summary>
        /// The user is loaded before the access check because the item to check comes from the user
        /// record; an unknown GUID returns null without any access check.
        /// </summary>
        public static DeviceUserInfo GetDeviceUser(Guid deviceUserGuid)
        {
            var result = WindowsAgentDataProvider.GetDeviceUser(deviceUserGuid);
            if (result == null)
            {
                return null;
            }
                
            SecurityContext.CheckAccess(result.ItemID);
            return result;
        }
        
        public static List<DeviceUserInfo> GetDeviceUsers(int deviceId, int itemId)
        {
            return _windowsAgentService.GetDeviceUsers(deviceId, itemId).ToList();
        }

        /// <summary>
        /// Creates or updates the device row for an agent registration and returns the provider's
        /// result, or -3700 when the organization's device quota is used up. The quota check lets
        /// devices or users that already exist through, so re-registering never fails on quota.
        /// When needAzureIoT is set, the device is provisioned in Azure IoT after its row is
        /// written. Any exception, including one from the access check, opens a REGISTER_DEVICE
        /// task only to log the inputs and the error, then is rethrown.
        /// </summary>
        public static int RegisterDevice(Guid userGuid, Guid deviceGuid, DeviceType deviceType, string userName, string deviceName, int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, int? settingId)
        {
            try
            {
                SecurityContext.CheckAccess(itemId);

                if (!CheckDeviceQuota(itemId, deviceGuid, userGuid))
                {
                    // Error code returned to the caller for an exceeded device quota; no row is
                    // written.
                    return -3700;
                }

                var res = WindowsAgentDataProvider.SetDevice(userGuid, deviceGuid, deviceType, userName, deviceName, accountId, itemId, null, firstHeartbeat, settingId);
                if (needAzureIoT)
                {
                    AzureIoTController.ProvisioningIoT(deviceGuid);
                }

                return res;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "REGISTER_DEVICE", itemId);
                LogExtension.WriteVariables(new { userGuid, deviceGuid, userName, deviceName, itemId, accountId }, "");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Records a full heartbeat and returns 0. The task is opened only on failure, so
        /// successful heartbeats leave no task log.
        /// </summary>
        public static int UpdateLastHeartbeat(Guid deviceGuid)
        {
            try
            {
                WindowsAgentDataProvider.UpdateLastHeartbeat(deviceGuid);
                return 0;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "Update_Last_Heartbeat");
                LogExtension.WriteVariables(new { deviceGuid }, "");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Lighter heartbeat that also passes the optional user GUID to the provider; failure
        /// logging matches UpdateLastHeartbeat and records only the device GUID.
        /// </summary>
        public static int LightHeartbeat(Guid deviceGuid, Guid? userGuid)
        {
            try
            {
                WindowsAgentDataProvider.LightHeartbeat(deviceGuid, userGuid);
                return 0;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "LightHeartbeat");
                LogExtension.WriteVariables(new { deviceGuid }, "");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// setLocationByUser only picks the label written to the task log, "User" or "System"; the
        /// provider call is the same either way, and a null organizationLocationId is passed
        /// through unchanged.
        /// </summary>
        public static void UpdateDeviceOrgLocationById(int deviceId, int? organizationLocationId, bool setLocationByUser)
        {
            var updatedBy = setLocationByUser ? "User" : "System";

            // The task starts before the try, so the variables are logged even when the update
            // fails, and finally always completes it.
            TaskManager.StartTask("WINDOWS_AGENT", "UpdateDeviceOrgLocationById");
            LogExtension.WriteVariables(new { deviceId, organizationLocationId, updatedBy }, "");
            try
            {
                WindowsAgentDataProvider.UpdateDeviceOrgLocationById(deviceId, organizationLocationId);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Grants access only when the device exists, its stored API key equals apiKey exactly
        /// (ordinal, case-sensitive), and one of its device users has a UserPrincipalName equal to
        /// login. Any failed condition returns false; only exceptions are logged and rethrown.
        /// </summary>
        public static bool CheckLoginGuidApiKeyAccess(
            string login, Guid deviceGuid, string apiKey)
        {
            try
            {
                SecurityContext.CheckAccess();
                var device = GetDevice(deviceGuid, false);
                if (device == null)
                {
                    return false;
                }
                if (device.ApiKey != apiKey)
                {
                    return false;
                }
                // Device users are loaded with itemId 0, and the login comparison uses
                // InvariantCultureIgnoreCase, so "User@X" matches "user@x".
                if (!GetDeviceUsers(device.ID, 0).Any(du => du.UserPrincipalName.Equals(login, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "Check_Login_Guid_Access");
                LogExtension.WriteVariables(new { login, deviceGuid }, "");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Same device and API key checks as CheckLoginGuidApiKeyAccess without the user check; a
        /// failure is logged under the same task name as that method.
        /// </summary>
        public static bool CheckGuidApiKeyAccess(
            Guid deviceGuid, string apiKey)
        {
            try
            {
                SecurityContext.CheckAccess();
                var device = GetDevice(deviceGuid, false);
                if (device == null)
                {
                    return false;
                }
                if (device.ApiKey != apiKey)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "Check_Login_Guid_Access");
                LogExtension.WriteVariables(new { deviceGuid }, "");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Checks userless agent credentials. The login is resolved to an organization domain, and
        /// the password must equal that organization's current userless key. The result is false
        /// when no domain matches, when no key is stored, or when the key has expired. There is no
        /// exception handling, so lookup errors reach the caller.
        /// </summary>
        public static bool CheckUserlessCredentials(string login, string password)
        {
            var domain = OrganizationController.GetOrganizationDomainByDomain(login);
            if (domain == null)
            {
                return false;
            }

            var itemSetting = OrganizationController.GetWindowsAgentUserlessKey(domain.ItemId);
            if (string.IsNullOrEmpty(itemSetting?.UserlessKey) || itemSetting.IsUserlessExpired)
            {
                return false;
            }

            return itemSetting.UserlessKey == password;
        }
        
        /// <summary>
        /// Returns the organization's default domain and userless key, and issues a new key when
        /// none exists or the stored one has expired. Returns null when the organization has no
        /// default domain; sub-domains are included in the search. A new key lives
        /// UserlessKeyLifetime hours and is saved before returning, so later calls reuse it until
        /// it expires.
        /// </summary>
        public static DeviceUserlessCredentials GetUserlessKey(int itemId)
        {
            var defaultDomain = OrganizationController.GetOrganizationDomains(itemId, includeSubDomains: true).FirstOrDefault(d => d.IsDefault);
            if (defaultDomain == null)
            {
                return null;
            }

            var result = new DeviceUserlessCredentials
            {
                DomainName = defaultDomain.DomainName
            };

            // A missing setting is replaced by an empty one, so the generate branch below runs and
            // creates it.
            var itemSetting = OrganizationController.GetWindowsAgentUserlessKey(defaultDomain.ItemId) ??
                              new UserlessKeySetting();
            if (string.IsNullOrEmpty(itemSetting.UserlessKey) || itemSetting.IsUserlessExpired)
            {
                result.GenerateNewKey(UserlessKeyLifetime);
                itemSetting.UserlessKey = result.Key;
                itemSetting.UserlessExpiration = result.ExpirationUtcTime;
                OrganizationController.SetWindowsAgentUserlessKey(itemId, itemSetting);
            }
            else
            {
                result.Key = itemSetting.UserlessKey;
                // UserlessExpiration.Value assumes that a stored, unexpired key always has an
                // expiration.
                result.ExpirationUtcTime = itemSetting.UserlessExpiration.Value;
            }

            return result;
        }

        /// <summary>
        /// Moves the expiry of the existing key to UtcNow plus UserlessKeyLifetime hours and leaves
        /// the key itself unchanged. Example: renewing at 10:00 UTC sets expiry to 10:00 UTC two
        /// days later. It needs both a default domain and an existing key setting; without them the
        /// dereference throws, and the error is written and rethrown.
        /// </summary>
        public static void RenewUserlessKey(int itemId)
        {
            try
            {
                var defaultDomain = OrganizationController.GetOrganizationDomains(itemId, includeSubDomains: true).FirstOrDefault(d => d.IsDefault);
                var itemSetting = OrganizationController.GetWindowsAgentUserlessKey(defaultDomain.ItemId);
                itemSetting.UserlessExpiration = DateTime.UtcNow.AddHours(UserlessKeyLifetime);
                OrganizationController.SetWindowsAgentUserlessKey(itemId, itemSetting);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Confirms that a queued command belongs to the device with this GUID by comparing the
        /// command's DeviceId with the device's numeric ID; a missing command or device gives
        /// false.
        /// </summary>
        public static bool CheckCommandBelongsDevice(Guid deviceGuid, int commandId)
        {
            try
            {
                SecurityContext.CheckAccess();

                var command = GetDeviceCommandById(commandId);
                if (command == null)
                {
                    return false;
                }

                var device = GetDevice(deviceGuid, false);
                if (device == null)
                {
                    return false;
                }
                if (command.DeviceId != device.ID)
                {
                    return false;
                }                
                return true;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "Check_Command_Belongs_Device");
                LogExtension.WriteVariables(new { deviceGuid, commandId }, "");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Queues a RepairSettingsCommand for each device user (a user-level command) with
        /// duplicates suppressed, so a repeat call while one is still pending adds nothing for that
        /// user. Returns 0 unless an exception is thrown.
        /// </summary>
        public static int RepairSettings(int deviceId)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "REPAIR_SETTINGS", deviceId);

            try
            {
                var deviceInfo = GetDevice(deviceId, false);

                //create command
                var command = new RepairSettingsCommand();
                AddDeviceUserCommand(deviceId, command, false);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }

            return 0;
        }

        /// <summary>
        /// Queues a device-level reboot command. With allowMultiple false, a second reboot request
        /// is dropped while the first one is still stored. Returns 0.
        /// </summary>
        public static int RebootDevice(int deviceId)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "REBOOT_DEVICE", deviceId);

            try
            {
                var command = new RebootDeviceCommand();
                AddDeviceCommand(deviceId, command, false);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }

            return 0;
        }

        /// <summary>
        /// Same pattern as RebootDevice, for the AIP settings reset command.
        /// </summary>
        public static int ResetAipSettings(int deviceId)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "RESET_AIP_SETTINGS", deviceId);

            try
            {
                var command = new ResetAipSettingsCommand();
                AddDeviceCommand(deviceId, command, false);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }

            return 0;
        }

        /// <summary>
        /// Sends a SetMachineNameCommand only when the requested name differs from the stored name.
        /// The stored Name is not changed here; UpdateDeviceName is the method that writes it to
        /// the database.
        /// </summary>
        public static void RenameDevice(int deviceId, string name)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "RENAME_DEVICE", deviceId);

            try
            {
                // GetDevice applies the global access check; if the device is missing, reading
                // device.Name throws, and the error is logged and rethrown.
                var device = GetDevice(deviceId, false);
                if (device.Name != name)
                {
                    var command = new SetMachineNameCommand
                    {
                        Name = name
                    };

                    AddDeviceCommand(deviceId, command, false);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Queues a client reinstall command with the same duplicate suppression as the other
        /// one-shot commands.
        /// </summary>
        public static void ReinstallScreenConnectClient(int deviceId)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "REINSTALL_SCREENCONNECT_CLIENT", deviceId);

            try
            {
                var command = new ReinstallScreenConnectClientCommand();
                AddDeviceCommand(deviceId, command, false);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Queues a ChangeCredentialsCommand on every device linked to the account, encrypting the
        /// password for the agent separately for each command. Duplicates are skipped by type, so a
        /// device that still has an earlier command of this type stored keeps that one and gets
        /// none from this call. Commands delivered through Azure IoT are not subject to that check.
        /// </summary>
        public static void ChangeCredentials(int accountId, string userPrincipalName, string password)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "CHANGE_CREDENTIALS", accountId);

            try
            {
                // An account with no devices gives an empty loop, and nothing is queued.
                var devicesIds = Singleton<WindowsAgentDataProvider>.Inst.GetDevicesByAccountId(accountId);
                foreach (var deviceId in devicesIds)
                {
                    var command = new ChangeCredentialsCommand
                    {
                        UserName = userPrincipalName,
                        Password = CryptoUtils.EncryptForAgent(password)
                    };

                    AddDeviceCommand(deviceId, command, false);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// The command carries the current user's id from SecurityContext, so a user must be set on
        /// the security context when this runs.
        /// </summary>
        public static void SendLogs(int deviceId)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "SEND_LOGS", deviceId);

            try
            {
                var command = new SendLogsCoommand
                {
                    UserId = SecurityContext.User.UserId
                };

                AddDeviceCommand(deviceId, command, false);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }
        
        /// <summary>
        /// Stores a display-only friendly name and sends nothing to the agent. The value is
        /// trimmed, and an empty or blank value becomes null, so "  " clears the name. The provider
        /// is called only when the normalized value differs from the stored one. The task is logged
        /// under the RENAME_DEVICE name.
        /// </summary>
        public static void SetFriendlyName(int deviceId, string friendlyName)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "RENAME_DEVICE", deviceId);

            try
            {
                friendlyName = friendlyName?.Trim();
                if (string.IsNullOrEmpty(friendlyName))
                {
                    friendlyName = null;
                }

                var device = GetDevice(deviceId, false);
                if (device.FriendlyName != friendlyName)
                {
                    Singleton<WindowsAgentDataProvider>.Inst.UpdateDeviceFriendlyName(deviceId, friendlyName);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Writes the stored device name directly without a command to the agent; RenameDevice, by
        /// contrast, only queues the agent command.
        /// </summary>
        public static void UpdateDeviceName(int deviceId, string name)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "UPDATE_DEVICE_NAME", deviceId);

            try
            {
                Singleton<WindowsAgentDataProvider>.Inst.UpdateDeviceName(deviceId, name);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Asks the agent to write an entry to its own log by queuing a WriteLogCommand. Duplicates
        /// are checked by type only, so while one log request is still stored, a second one with
        /// any other content is dropped.
        /// </summary>
        public static int AddDeviceLog(int deviceId, WriteLogCommandLogType logType, string source, string message)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "ADD_DEVICE_LOG", deviceId);

            try
            {
                var command = new WriteLogCommand
                         {
                             Type = logType,
                             Source = source,
                             Message = message
                         };

                AddDeviceCommand(deviceId, command, false);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return 0;
        }

        /// <summary>
        /// Queues an agent self-update command; repeat calls while one is pending queue nothing
        /// new.
        /// </summary>
        public static int UpdateAgent(int deviceId)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "UPDATE_AGENT", deviceId);

            try
            {
                //create command
                var command = new UpdateAgentCommand();

                AddDeviceCommand(deviceId, command, false);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return 0;
        }

        /// <summary>
        /// Queues an install-updates command with the same duplicate suppression.
        /// </summary>
        public static int InstallUpdates(int deviceId)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "INSTALL_UPDATES", deviceId);

            try
            {
                //create command
                var command = new InstallUpdatesCommand();

                AddDeviceCommand(deviceId, command, false);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }

            return 0;
        }

        /// <summary>
        /// Makes a random API key from 64 bytes of a cryptographic random number generator, encoded
        /// as Base64. The 64 bytes always encode to 88 characters: 21 full 3-byte groups give 84
        /// characters, and the last single byte gives 4 more, ending in two '=' padding characters.
        /// </summary>
        public static string GenerateApiKey()
        {
            var key = new byte[64];
            using (var rngCsp = RandomNumberGenerator.Create())
            {
                rngCsp.GetBytes(key);
            }
            var result = Convert.ToBase64String(key);
            return result;
        }

        /// <summary>
        /// Makes sure the device has an API key, generating and storing one only when the stored
        /// key is null or empty, then queues a UserlessRegistredCommand carrying that key. The key
        /// is saved before the command is queued, so the stored value and the one sent match.
        /// </summary>
        public static int SetUserlessRegistred(int deviceId)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "SET_USERLESS_REGISTRED", deviceId);

            try
            {
                var device = GetDevice(deviceId, false);

                if (string.IsNullOrEmpty(device.ApiKey))
                {
                    device.ApiKey = GenerateApiKey();
                    SetDeviceApiKey(device.Guid, device.ApiKey);
                }
                var command = new UserlessRegistredCommand() { ApiKey = device.ApiKey };
                AddDeviceCommand(deviceId, command, false);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return 0;
        }

        /// <summary>
        /// Queues a DeleteDeviceCommand for each device user, then flags the device as deleted. The
        /// row itself stays until DeleteDeviceCommand (the method) removes that command and calls
        /// DeleteDevice. If queuing throws, the device is not marked as deleted.
        /// </summary>
        public static int SendDeleteDeviceCommand(int deviceId)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "SEND_DELETE_DEVICE_COMMAND", deviceId);
            try
            {
                var command = new DeleteDeviceCommand();
                AddDeviceUserCommand(deviceId, command, false);

                //mark device as deleted
                WindowsAgentDataProvider.MarkDeviceAsDeleted(deviceId, true);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return 0;
        }

        /// <summary>
        /// Uses allowMultiple true, so every call queues a new firewall command even if an earlier
        /// one is pending, and successive requests with different commands are not dropped.
        /// </summary>
        public static int SendFirewallCommand(int deviceId, FirewallCommand cmd)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "Set_FIREWALL_STATUS", deviceId);
            try
            {
                var command = new SetFirewallStatusCommand
                    {
                        Command = cmd
                    };

                AddDeviceCommand(deviceId, command, true);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return 0;
        }

        /// <summary>
        /// Stores the agent-supplied info string unchanged; DeviceStatusHelper and the report
        /// builders later parse this Info text. Failures are logged under a task opened in the
        /// catch and rethrown.
        /// </summary>
        public static int SetInfo(int deviceId, string info)
        {
            try
            {
                WindowsAgentDataProvider.SetDeviceInfo(deviceId, info);
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "SET_DEVICE_INFO", deviceId);
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
            return 0;
        }

        /// <summary>
        /// Resolves an IP address to an organization location id; callers treat values greater than
        /// 0 as a match.
        /// </summary>
        public static int GetLocationByIPAddress(string ipAddress)
        {            
            return WindowsAgentDataProvider.GetLocationByIPAddress(ipAddress);
        }

        /// <summary>
        /// Deletes a device by GUID after checking access against the device's own item. An unknown
        /// GUID returns without an error, and the task is still completed in finally.
        /// </summary>
        public static void DeleteDevice(Guid guid)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "DELETE_DEVICE");
            TaskManager.WriteParameter("Guid", guid);

            try
            {
                // GetDevice runs only the global access check; the item-specific check below needs
                // the loaded record.
                var device = GetDevice(guid, false);
                if (device == null)
                {
                    return;
                }

                TaskManager.WriteParameter("ItemID", device.ItemID);
                SecurityContext.CheckAccess(device.ItemID);

                WindowsAgentDataProvider.DeleteDevice(device.ID);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Stores the antivirus status string for the device; a task is opened only to log a
        /// failure.
        /// </summary>
        public static int SetDeviceAntivirusStatus(Guid guid, string status)
        {            
            try
            {
                WindowsAgentDataProvider.SetDeviceAntivirusStatus(guid, status);
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "SET_DEVICE_ANTIVIRUS_STATUS", guid);
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
            return 0;
        }

        /// <summary>
        /// Overwrites the device's stored API key; SetUserlessRegistred calls it after generating a
        /// key.
        /// </summary>
        public static int SetDeviceApiKey(Guid guid, string apiKey)
        {
            try
            {
                WindowsAgentDataProvider.SetDeviceApiKey(guid, apiKey);
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "SET_DEVICE_API_KEY", guid);
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
            return 0;
        }

        /// <summary>
        /// Returns the newest agent version number to administrators. A failed admin check returns
        /// null without opening a task, while lookup errors are logged and rethrown.
        /// </summary>
        public static string GetLatestAgentVersionNumber()
        {
            if (SecurityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
            {
                return null;
            }

            TaskManager.StartTask("WINDOWS_AGENT", "GET_LATEST_VERSION");
            try
            {
                return EsUpgradeHelper.GetLatestAgentVersionNumber();
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static string GetGeoLocationApiKey()
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetGeoLocationApiKey();
        }

        /// <summary>
        /// The catch only rethrows, so exceptions reach the caller unchanged.
        /// </summary>
        public static DeviceOrganizationInfo[] GetDeviceOrganizationInfos()
        {
            try
            {
                return Singleton<WindowsAgentDataProvider>.Inst.GetDeviceOrganizationInfos().ToArray();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sorts devices into report buckets for the requested DevicesReportParametersTask values.
        /// With packageId 1, all devices are loaded through GetDevicesPaged with itemId 0.
        /// Otherwise, the devices of every organization under the package are loaded one
        /// organization at a time. Devices are examined in parallel: DeviceStatusHelper parses each
        /// device's Info JSON, and the device is added to every requested bucket whose test it
        /// passes, so one device can appear in several buckets. The result has a list for every
        /// known task value, empty for values that were not requested or not matched.
        /// </summary>
        public static DevicesStatusFiltered GetDevicesStatusFiltered(int packageId, List<DevicesReportParametersTask> includes, Version osVersionLessThan)
        {
            try
            {
                var devicesOrganizationInfos = new List<DeviceInfo>();
                if (packageId == 1)
                {
                    devicesOrganizationInfos.AddRange(GetDevicesPaged(0, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false).Items);
                }
                else
                {
                    // The organizations returned for the package are walked in turn, and each
                    // one's device page is appended to the combined list.
                    var customerOrganizations = OrganizationController.GetOrganizations(packageId, true);
                    foreach (var customerOrganization in customerOrganizations)
                    {
                        devicesOrganizationInfos.AddRange(GetDevicesPaged(customerOrganization.Id, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, false).Items);
                    }
                }

                var res = new DevicesStatusFiltered();
                res.InitStatuses();
                // Buckets for every task value are created before the parallel loop starts.
                var concurrentFilteredDevices = CreateConcurrentFilteredDevicesDictionary();
                // Fetched once before the loop, so every device is compared with the same latest
                // version.
                var lastVersion = EsUpgradeHelper.GetLatestAgentVersionNumber();

                // Caches organization device settings per item, setting id and device type,
                // because many devices share them and the lookup runs inside the parallel loop.
                // Under contention GetOrAdd may run the factory more than once for the same key,
                // but only one result is kept.
                var settingsCache = new ConcurrentDictionary<string, OrganizationDeviceSettings>();
                Parallel.ForEach(devicesOrganizationInfos, customerDevice =>
                {
                    var deviceStatusHelper = new DeviceStatusHelper();
                    deviceStatusHelper.DeserializeDeviceInfo(customerDevice.Info);

                    if (includes.Contains(DevicesReportParametersTask.Online) ||
                        includes.Contains(DevicesReportParametersTask.Offline) ||
                        includes.Contains(DevicesReportParametersTask.NotRegisteredOnline) ||
                        includes.Contains(DevicesReportParametersTask.LowDiskSpace))
                    {
                        // Key example: ItemID 42 with no SettingId gives "42||" followed by the
                        // device type's enum name. The factory splits on '|', turns the empty
                        // middle part back into a null setting id, and parses the type name back
                        // to DeviceType.
                        var orgDeviceSettings = settingsCache.GetOrAdd($"{customerDevice.ItemID}|{customerDevice.SettingId}|{customerDevice.DeviceType}", key =>
                        {
                            var parts = key.Split('|');
                            var itemId = int.Parse(parts[0]);
                            int? settingId = !string.IsNullOrEmpty(parts[1]) ? int.Parse(parts[1]) : (int?)null;
                            var deviceType = (DeviceType)Enum.Parse(typeof(DeviceType), parts[2]);
                            return GetOrganizationDeviceSettingsBySettingId(itemId, settingId, deviceType);
                        });

                        // OnlineStatus returns a nullable bool: true goes to Online, false to
                        // Offline and null to NotRegisteredOnline; each requested bucket computes
                        // it on its own.
                        if (includes.Contains(DevicesReportParametersTask.Online))
                        {
                            var isOnline = deviceStatusHelper.OnlineStatus(orgDeviceSettings, customerDevice.LastHeartbeat);
                            if (isOnline == true)
                            {
                                concurrentFilteredDevices[DevicesReportParametersTask.Online].Add(customerDevice);
                            }
                        }

                        if (includes.Contains(DevicesReportParametersTask.Offline))
                        {
                            var isOnline = deviceStatusHelper.OnlineStatus(orgDeviceSettings, customerDevice.LastHeartbeat);
                            if (isOnline == false)
                            {
                                concurrentFilteredDevices[DevicesReportParametersTask.Offline].Add(customerDevice);
                            }
                        }

                        if (includes.Contains(DevicesReportParametersTask.NotRegisteredOnline))
                        {
                            var isOnline = deviceStatusHelper.OnlineStatus(orgDeviceSettings, customerDevice.LastHeartbeat);
                            if (isOnline == null)
                            {
                                concurrentFilteredDevices[DevicesReportParametersTask.NotRegisteredOnline].Add(customerDevice);
                            }
                        }

                        // LowDriveSpace compares the device's own DeviceSettings with the
                        // organization's device settings.
                        if (includes.Contains(DevicesReportParametersTask.LowDiskSpace) &&
                            deviceStatusHelper.LowDriveSpace(orgDeviceSettings, customerDevice.DeviceSettings))
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.LowDiskSpace].Add(customerDevice);
                        }

                    }
                    // A device goes into the AllUpToDate bucket when
                    // AgentsNotUpToDateWithLastVersion returns true for the version fetched before
                    // the loop.
                    if (includes.Contains(DevicesReportParametersTask.AllUpToDate) &&
                        deviceStatusHelper.AgentsNotUpToDateWithLastVersion(lastVersion))
                    {
                        concurrentFilteredDevices[DevicesReportParametersTask.AllUpToDate].Add(customerDevice);
                    }

                    if (includes.Contains(DevicesReportParametersTask.FirewallNotOptimal) &&
                        deviceStatusHelper.FirewallNotOptimal())
                    {
                        concurrentFilteredDevices[DevicesReportParametersTask.FirewallNotOptimal].Add(customerDevice);
                    }

                    if (includes.Contains(DevicesReportParametersTask.AntiVirusNotOptimal) &&
                        deviceStatusHelper.AntiVirusNotOptimal())
                    {
                        concurrentFilteredDevices[DevicesReportParametersTask.AntiVirusNotOptimal].Add(customerDevice);
                    }

                    if (includes.Contains(DevicesReportParametersTask.MissingUpdates) &&
                        deviceStatusHelper.MissingUpdates())
                    {
                        concurrentFilteredDevices[DevicesReportParametersTask.MissingUpdates].Add(customerDevice);
                    }

                    if (includes.Contains(DevicesReportParametersTask.UnsignedDrivers) &&
                        deviceStatusHelper.AnyUnsignedDrivers())
                    {
                        concurrentFilteredDevices[DevicesReportParametersTask.UnsignedDrivers].Add(customerDevice);
                    }

                    if (includes.Contains(DevicesReportParametersTask.NotAzureAdJoined) &&
                        !deviceStatusHelper.AzureAdJoined())
                    {
                        concurrentFilteredDevices[DevicesReportParametersTask.NotAzureAdJoined].Add(customerDevice);
                    }

                    // Only Azure AD joined devices are tested for a non-Azure AD user, so a device
                    // that is not joined never lands in UserNotAzureAd.
                    if (includes.Contains(DevicesReportParametersTask.UserNotAzureAd) &&
                        deviceStatusHelper.AzureAdJoined() &&
                        !customerDevice.DeviceUserIsAzureAd)
                    {
                        concurrentFilteredDevices[DevicesReportParametersTask.UserNotAzureAd].Add(customerDevice);
                    }

                    // The CompliantStatus bucket collects devices whose stored Intune status is
                    // NotManaged; NonCompliant devices go to the next bucket.
                    if (includes.Contains(DevicesReportParametersTask.CompliantStatus) &&
                        customerDevice.IntuneCompliantStatus == IntuneCompliantStatus.NotManaged)
                    {
                        concurrentFilteredDevices[DevicesReportParametersTask.CompliantStatus].Add(customerDevice);
                    }

                    if (includes.Contains(DevicesReportParametersTask.NonCompliantStatus) &&
                        customerDevice.IntuneCompliantStatus == IntuneCompliantStatus.NonCompliant)
                    {
                        concurrentFilteredDevices[DevicesReportParametersTask.NonCompliantStatus].Add(customerDevice);
                    }

                    // A device without a parsable OS version is logged as a warning and never
                    // added, and a null osVersionLessThan adds no device. Example: with a limit of
                    // 10.0.19041, a device at 10.0.18363 compares lower and is added.
                    if (includes.Contains(DevicesReportParametersTask.OsVersionLessThan))
                    {
                        var deviceOsVersion = deviceStatusHelper.OsVersion();
                        if (deviceOsVersion == null)
                        {
                            TaskManager.WriteWarning($"OsVersion is null in device {customerDevice.ID}");
                        }

                        if (deviceOsVersion != null && osVersionLessThan != null && deviceOsVersion < osVersionLessThan)
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.OsVersionLessThan].Add(customerDevice);
                        }
                    }

                    // A device counts as being in an unknown location unless its external IP
                    // resolves to a location id above 0 that equals its assigned location.
                    // Example: an IP that resolves to location 5 excludes a device assigned to
                    // location 5. A device in location 7, with no location, with no IP, or with an
                    // IP that resolves to 0 or less is included. The provider is queried once per
                    // device inside the parallel loop.
                    if(includes.Contains(DevicesReportParametersTask.UnknownLocations))
                    {
                        bool addDevice = true;

                        var externalIpAddress = deviceStatusHelper.ExternalIPAddress();
                        if (!String.IsNullOrEmpty(externalIpAddress))
                        {
                            int locationId = WindowsAgentDataProvider.GetLocationByIPAddress(externalIpAddress);

                            if (locationId > 0 && customerDevice.OrganizationLocationId == locationId)
                            {
                                TaskManager.WriteWarning("The External IP address of " + customerDevice.Name + " equals to location External IP address");
                                addDevice = false;
                            }
                        }
                        
                        if (addDevice)
                        {
                            concurrentFilteredDevices[DevicesReportParametersTask.UnknownLocations].Add(customerDevice);
                        }                        
                    }

                    if (includes.Contains(DevicesReportParametersTask.Activation) && deviceStatusHelper.WindowsIsNotActivated())
                    {
                        concurrentFilteredDevices[DevicesReportParametersTask.Activation].Add(customerDevice);
                    }
                });

                // After Parallel.ForEach returns, the bags are copied into plain lists; order
                // within a list follows ConcurrentBag enumeration, not input order.
                res.Devices = concurrentFilteredDevices.ToDictionary(x => x.Key, x => x.Value.ToList());

                return res;
            }
            catch (Exception e)
            {                
                throw e;
            }
        }

        /// <summary>
        /// Creates one empty bag for every value in
        /// DevicesReportParametersTaskValues.GetParametersValues before the parallel loop. This way
        /// every indexer read in the loop finds a bag, since the ConcurrentDictionary indexer
        /// getter throws KeyNotFoundException for a missing key, and no two threads create
        /// competing bags.
        /// </summary>
        private static ConcurrentDictionary<DevicesReportParametersTask, ConcurrentBag<DeviceInfo>> CreateConcurrentFilteredDevicesDictionary()
        {
            var dict = new ConcurrentDictionary<DevicesReportParametersTask, ConcurrentBag<DeviceInfo>>();
            foreach (var value in DevicesReportParametersTaskValues.GetParametersValues)
            {
                dict.GetOrAdd(value, new ConcurrentBag<DeviceInfo>());
            }
            return dict;
        }

        /// <summary>
        /// Returns every command queued for one device user. The user must exist; otherwise a plain
        /// Exception naming the GUID is thrown, and GetDeviceUser checks access against the user's
        /// item. The reader's first result set holds the total count, which is read and not used,
        /// and the second holds the command rows.
        /// </summary>
        public static DeviceCommandInfo[] GetDeviceCommands(int deviceId, Guid deviceUserGuid)
        {
            DeviceUserInfo deviceUser = GetDeviceUser(deviceUserGuid);
            if (deviceUser == null)
            {
                throw new Exception(string.Format("Device User {0} not found.", deviceUserGuid));
            }

            using (var reader = WindowsAgentDataProvider.GetDeviceCommandsPaged(deviceId, deviceUser.ID, "", "", "", 0, Int32.MaxValue))
            {
                reader.Read();
                var res = (int)reader[0];
                reader.NextResult();
                return ObjectUtils.CreateListFromDataReader<DeviceCommandInfo>(reader).ToArray();
            }
        }

        /// <summary>
        /// Reads the same two result sets for all commands of a device, with no user filter and no
        /// access check; AddDeviceCommand uses it to detect duplicates.
        /// </summary>
        public static DeviceCommandInfo[] GetDeviceCommandsByDeviceId(int deviceId)
        {
            using (var reader = WindowsAgentDataProvider.GetDeviceCommandsPagedByDeviceId(deviceId, "", "", "", 0, Int32.MaxValue))
            {
                reader.Read();
                var res = (int)reader[0];
                reader.NextResult();
                return ObjectUtils.CreateListFromDataReader<DeviceCommandInfo>(reader).ToArray();
            }
        }

        /// <summary>
        /// No access check is made here; CheckCommandBelongsDevice and DeleteDeviceCommand rely on
        /// it.
        /// </summary>
        public static DeviceCommandInfo GetDeviceCommandById(int commandId)
        {
            return ObjectUtils.FillObjectFromDataReader<DeviceCommandInfo>(WindowsAgentDataProvider.GetDeviceCommandById(commandId));
        }

        /// <summary>
        /// Queues a device-level command. Azure IoT delivery is tried first, and when it succeeds
        /// nothing is stored and no duplicate check runs. Otherwise the command is stored with
        /// device user id 0, as its CLR type name plus JavaScriptSerializer JSON. With
        /// allowMulitpleForDevice false, any stored command of the same type for the device, queued
        /// for any user, makes the new one be dropped silently. Returns 0; errors are logged and
        /// rethrown.
        /// </summary>
        public static int AddDeviceCommand(int deviceId, object command, bool allowMulitpleForDevice)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "ADD_DEVICE_COMMAND", deviceId.ToString());
            try
            {
                if (AzureIoTController.SendDeviceCommand(deviceId, command))
                {
                    return 0;
                }

                // Type.ToString gives the namespace-qualified name; DeleteDeviceCommand compares
                // the stored value with FullName, which is the same string for these non-generic
                // command classes.
                var commandType = command.GetType().ToString();
                var commandJson = new JavaScriptSerializer().Serialize(command);

                LogExtension.WriteVariables(new { deviceId, commandType, allowMulitpleForDevice }, "");
                if (!allowMulitpleForDevice)
                {
                    //check existing commands for device
                    var existingCommands = GetDeviceCommandsByDeviceId(deviceId);

                    //skip the same command if exists
                    if (existingCommands.Any(c => c.CommandType == commandType))
                    {
                        return 0;
                    }
                }

                //insert command
                WindowsAgentDataProvider.AddDeviceCommand(deviceId, 0, commandType, commandJson);
                return 0;
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Queues one copy of a command for each device user, each tied to that user's id, after
        /// the same Azure IoT attempt as AddDeviceCommand. With allowMulitple false, a user who
        /// already has a command of this type is skipped while the other users still receive it.
        /// Nothing is stored for a device with no users. Returns 0.
        /// </summary>
        public static int AddDeviceUserCommand(int deviceId, object command, bool allowMulitple)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "ADD_DEVICE_USER_COMMAND", deviceId);
            try
            {
                if (AzureIoTController.SendDeviceCommand(deviceId, command))
                {
                    return 0;
                }

                var commandType = command.GetType().ToString();
                var commandJson = new JavaScriptSerializer().Serialize(command);
                LogExtension.WriteVariables(new { commandType, allowMulitple }, "");

                var deviceUsers = WindowsAgentDataProvider.GetDeviceUsers(deviceId, 0);
                foreach (var deviceUser in deviceUsers)
                {
                    if (!allowMulitple)
                    {
                        //check existing commands for device
                        var existingCommands = GetDeviceCommands(deviceId, deviceUser.Guid);

                        //skip the same command if exists
                        if (existingCommands.Any(t => t.CommandType == commandType))
                        {
                            continue;
                        }
                    }

                    //insert command
                    WindowsAgentDataProvider.AddDeviceCommand(deviceId, deviceUser.ID, commandType, commandJson);
                }

                return 0;
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Removes one queued command. If it is a DeleteDeviceCommand, the owning device's GUID is
        /// captured before the row is removed, and the whole device is deleted afterwards; this
        /// completes the removal that SendDeleteDeviceCommand started.
        /// </summary>
        public static int DeleteDeviceCommand(int id)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "DELETE_DEVICE_COMMAND", id);
            try
            {
                // new Guid() equals Guid.Empty and marks "no device to delete", which is checked
                // after the row is gone.
                var deviceDeletingCommandGuid = new Guid();
                var command = GetDeviceCommandById(id);
                if (command.CommandType == new DeleteDeviceCommand().GetType().FullName)
                {
                    // The GUID must be read before the command row is deleted, because afterwards
                    // only the command id is known.
                    deviceDeletingCommandGuid = GetDevice(command.DeviceId, true).Guid;
                }
                LogExtension.WriteVariables(new { command.DeviceId, deviceDeletingCommandGuid, id }, "");
                WindowsAgentDataProvider.DeleteDeviceCommand(id);
                if (deviceDeletingCommandGuid != Guid.Empty)
                {
                    DeleteDevice(deviceDeletingCommandGuid);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            return 0;
        }
        
        /// <summary>
        /// Decides whether a registration may go ahead. A registration whose device GUID, or whose
        /// user GUID when the device GUID is empty, already exists always passes, so known devices
        /// can re-register when the organization is full. New devices pass when AllocatedDevices is
        /// -1 (unlimited) or CreatedDevices is below AllocatedDevices. Example: 10 allocated and 9
        /// created passes; 10 and 10 fails, which RegisterDevice reports as -3700.
        /// </summary>
        private static bool CheckDeviceQuota(int orgId, Guid deviceGuid, Guid userGuid)
        {
            // With an empty device GUID only the user GUID is looked up; a user not found falls
            // through to the quota test.
            if (deviceGuid == Guid.Empty)
            {
                var du = GetDeviceUser(userGuid);
                if (du != null)
                {
                    return true;
                }
            }
            else if (GetDevice(deviceGuid, false) != null)
            {
                return true;
            }
            
            var org = OrganizationController.OrganizationStatisticsSelectively(orgId, false, false, true);
            var result = org.AllocatedDevices == -1 || (org.CreatedDevices < org.AllocatedDevices);

            return result;
        }

        public static bool UserPasswordIsValid(Guid deviceGuid, string username, string password)
        {
            return true;
        }

        /// <summary>
        /// Applies a password change reported for a device to the matching account, but only when
        /// AdSyncPass is set in that device's settings. An unknown device or disabled sync returns
        /// after logging. With AdEnabled the account is searched by device id, otherwise by the
        /// device's organization item, and only a positive id leads to SetUserPassword. Only the
        /// device GUID and username are logged, not the password. There is no catch, so exceptions
        /// propagate after finally completes the task.
        /// </summary>
        public static void PasswordChangeNotify(Guid deviceGuid, string username, string password)
        {
            TaskManager.StartTask("ORGANIZATION", "ADSYNC_PASSWORD_CHANGE_NOTIFY");
            TaskManager.Write("DeviceGuid: {0}", deviceGuid.ToString());
            TaskManager.Write("Username: {0}", username);
            try
            {
                var device = GetDevice(deviceGuid, false);
                if (device == null)
                {
                    return;
                }
                var deviceSettings = WindowsAgentDataProvider.GetDeviceSettings(device.ID);
                if (!deviceSettings.AdSyncPass)
                {
                    TaskManager.Write("SyncPass is disabled");
                    return;
                }
                var userId = Singleton<WindowsAgentDataProvider>.Inst.AccountIdByUserPrincipalName(
                    deviceSettings.AdEnabled ? device.ID : (int?)null,
                    deviceSettings.AdEnabled ? (int?)null : device.ItemID,
                    username);
                if (userId > 0)
                {
                    OrganizationController.SetUserPassword(device.ItemID, userId, password, false);
                }
                else
                {
                    TaskManager.Write("Account not found");
                }
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Saves device settings and pushes them to the agent. Backup report thresholds equal to
        /// the applicable policy value are stored as null, so the device keeps following the policy
        /// if it changes later. Example: with policy MaxLastSeenDaysCount 10 and device value 10,
        /// null is stored, and a later policy value of 7 is what GetDeviceSettingsWithPolicies then
        /// returns. The policy is loaded lazily, only when a threshold has a value. After saving,
        /// the AD sync and backup database commands are queued with allowMultiple true so each save
        /// reaches the agent.
        /// </summary>
        public static void SetDeviceSettings(int deviceId, DeviceSettings settings)
        {
            // Policy owner: the device user's own id when it is 1 or when the device's package
            // allows overriding settings; otherwise that user's OwnerId, with 0 turned into 1.
            var getDeviceUserVeeamReportPolicy = new Lazy<UserSettings>(() =>
            {
                var userId = Singleton<WindowsAgentDataProvider>.Inst.GetDeviceUserId(deviceId);
                if (userId != 1 && !CheckOverrideSettingsQuota(deviceId))
                {
                    userId = ((UserInfo)UserController.GetUserInternally(userId)).OwnerId;
                    if (userId == 0)
                    {
                        userId = 1;
                    }
                }
                return UserController.GetUserSettings(userId, "SettingsDeviceBackupReportPolicy");
            });

            // GetInt falls back to 10 days here and to 1 for the two counts below when the policy
            // does not define a value.
            if (settings.VeeamMaxLastSeenDaysCount.HasValue && settings.VeeamMaxLastSeenDaysCount == getDeviceUserVeeamReportPolicy.Value.GetInt(nameof(BackupReportPolicy.MaxLastSeenDaysCount), 10))
            {
                settings.VeeamMaxLastSeenDaysCount = null;
            }

            if (settings.VeeamMinCopiesCount.HasValue && settings.VeeamMinCopiesCount == getDeviceUserVeeamReportPolicy.Value.GetInt("MinCopiesCount", 1))
            {
                settings.VeeamMinCopiesCount = null;
            }

            if (settings.VeeamMinRestorePointsCount.HasValue && settings.VeeamMinRestorePointsCount == getDeviceUserVeeamReportPolicy.Value.GetInt(nameof(BackupReportPolicy.MinRestorePointsCount), 1))
            {
                settings.VeeamMinRestorePointsCount = null;
            }

            WindowsAgentDataProvider.SetDeviceSettings(deviceId, settings);
            AddDeviceCommand(deviceId, new SetAdSyncSettingsCommand
            {
                IsEnabled = settings.AdEnabled,
                IsLdapsEnabled = settings.AdLdapsEnabled,
                Login = settings.AdLogin,
                Password = settings.AdPass,
                SyncPasswords = settings.AdSyncPass
            }, true);
            // The connection string is sent as null when the feature is off or the server or
            // database name is missing; otherwise SqlConnectionStringBuilder assembles it from the
            // server, database, login, password and trusted flag.
            AddDeviceCommand(deviceId, new SetVeeamSettingsCommand
            {
                ConnectionString = !settings.VeeamEnabled || string.IsNullOrEmpty(settings.VeeamServer) || string.IsNullOrEmpty(settings.VeeamDb) ? null : new SqlConnectionStringBuilder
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
        /// Loads device settings and fills each null backup threshold from the resolved user's
        /// policy, using 10, 1 and 1 when the policy has no value either. With checkQuota true and
        /// no DeviceBackupReportEnabled quota on the device's package, all backup connection fields
        /// are cleared and trusted connection is set, so callers do not see connection details the
        /// package does not allow. The backup report code passes false to get thresholds regardless
        /// of quota.
        /// </summary>
        public static DeviceSettings GetDeviceSettingsWithPolicies(int deviceId, bool checkQuota = true)
        {
            var result = WindowsAgentDataProvider.GetDeviceSettings(deviceId);
            var getDeviceUserVeeamReportPolicy = new Lazy<UserSettings>(() =>
            {
                // A user id of 0 is mapped to 1 before the override check, so a device without a
                // user reads the policy of user 1.
                var userId = Singleton<WindowsAgentDataProvider>.Inst.GetDeviceUserId(deviceId);
                if (userId == 0)
                {
                    userId = 1;
                }

                if (userId != 1 && !CheckOverrideSettingsQuota(deviceId))
                {
                    userId = ((UserInfo)UserController.GetUserInternally(userId)).OwnerId;
                    if (userId == 0)
                    {
                        userId = 1;
                    }
                }
                return UserController.GetUserSettingsBehalfOfUser(userId, "SettingsDeviceBackupReportPolicy");
            });

            result.VeeamMaxLastSeenDaysCount = result.VeeamMaxLastSeenDaysCount ?? getDeviceUserVeeamReportPolicy.Value.GetInt(nameof(BackupReportPolicy.MaxLastSeenDaysCount), 10);
            result.VeeamMinCopiesCount = result.VeeamMinCopiesCount ?? getDeviceUserVeeamReportPolicy.Value.GetInt("MinCopiesCount", 1);
            result.VeeamMinRestorePointsCount = result.VeeamMinRestorePointsCount ?? getDeviceUserVeeamReportPolicy.Value.GetInt(nameof(BackupReportPolicy.MinRestorePointsCount), 1);

            if (checkQuota && !CheckVeeamQuota(deviceId))
            {
                result.VeeamEnabled = false;
                result.VeeamServer = null;
                result.VeeamDb = null;
                result.VeeamLogin = null;
                result.VeeamPass = null;
                result.VeeamTrusted = true;
            }

            return result;
        }

        /// <summary>
        /// Records the result and message of the agent's last AD login attempt; no access check or
        /// logging.
        /// </summary>
        public static void UpdateDeviceSettingsAdLastLoginResult(Guid guid, bool result, string message)
        {
            WindowsAgentDataProvider.UpdateDeviceSettingsAdLastLoginResult(guid, result, message);
        }

        /// <summary>
        /// Records the result and message of the agent's last backup database connection attempt;
        /// no access check or logging.
        /// </summary>
        public static void UpdateDeviceSettingsVeeamLastConnectResult(Guid guid, bool result, string message)
        {
            WindowsAgentDataProvider.UpdateDeviceSettingsVeeamLastConnectResult(guid, result, message);
        }

        /// <summary>
        /// True when the device's package grants HostedSolution.DeviceBackupReportEnabled with an
        /// allocated value of 1 or more; the device, organization and quota entry are all assumed
        /// to exist.
        /// </summary>
        private static bool CheckVeeamQuota(int deviceId)
        {
            var org = ExchangeServerController.GetOrganization(GetDevice(deviceId, false).ItemID, false);
            var package = PackageController.GetPackageContext(org.PackageId);
            return package.Quotas["HostedSolution.DeviceBackupReportEnabled"].QuotaAllocatedValue >= 1;
        }

        /// <summary>
        /// Checks the HostedSolution.DeviceBackupSettingsOverride quota, guarding against nulls. A
        /// missing device, organization or package gives false, with warnings for the first two. A
        /// null Quotas collection or a null entry makes the comparison null &gt;= 1, which is
        /// false.
        /// </summary>
        private static bool CheckOverrideSettingsQuota(int deviceId)
        {
            var device = GetDevice(deviceId, false);
            if (device == null)
            {
                TaskManager.WriteWarning($"CheckOverrideSettingsQuota: device with id {deviceId} is null");
                return false;
            }
            var org = ExchangeServerController.GetOrganization(device.ItemID, false);
            if (org == null)
            {
                TaskManager.WriteWarning($"CheckOverrideSettingsQuota: org with ItemId {device.ItemID} is null");
                return false;
            }

            var package = PackageController.GetPackageContext(org.PackageId);
            if (package == null)
            {
                return false;
            }
            return package.Quotas?["HostedSolution.DeviceBackupSettingsOverride"]?.QuotaAllocatedValue >= 1;
        }

        /// <summary>
        /// True when any package of the user grants the override quota; stops at the first match,
        /// and a user with no packages gives false.
        /// </summary>
        private static bool CheckOverrideSettingsQuotaByUserId(int userId)
        {
            var packages = PackageController.GetPackages(userId);
            foreach (var package in packages)
            {
                var packageContext = PackageController.GetPackageContext(package.PackageId);
                if (packageContext.Quotas["HostedSolution.DeviceBackupSettingsOverride"].QuotaAllocatedValue >= 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns device settings by GUID with InstallO365 filled in. GetO365Intallation handles
        /// its own errors, so only the settings lookup can fail here.
        /// </summary>
        public static DeviceSettings GetDeviceSettingsByGuid(Guid guid)
        {
            try
            {
                var res = WindowsAgentDataProvider.GetDeviceSettingsByGuid(guid);
                res.InstallO365 = GetO365Intallation(guid);
                return res;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "GetDeviceSettingsByGuid");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Chooses which Office edition the agent should install. Returns null unless the device
        /// has a current user, the SetupO365 agent setting is explicitly true, and the user has
        /// licences. When licences of both kinds exist, ProPlus wins over Business. Example: one
        /// licence with an Office365Business group and another with Office365ProfessionalPlus gives
        /// O365ProPlus. Errors are logged under their own task and also give null.
        /// </summary>
        private static O365Version? GetO365Intallation(Guid guid)
        {
            try
            {
                var device = GetDevice(guid, false);
                if (device == null || device.CurrentUserId <= 0)
                {
                    return null;
                }

                var winAgentSettings = GetWinAgentSettingsByDeviceGuid(guid);
                // An unset SetupO365 value is treated the same as false.
                if (!winAgentSettings[WinAgentSettingsKey.SetupO365].BoolValue.HasValue)
                {
                    return null;
                }

                if (!winAgentSettings[WinAgentSettingsKey.SetupO365].BoolValue.Value)
                {
                    return null;
                }

                var licenses = MicrosoftOnlineServicesController.GetUserO365Licenses(device.ItemID, device.CurrentUserId, false, false);
                if (!licenses.Any())
                {
                    return null;
                }

                var resourceGroups = licenses
                    .SelectMany(l => MicrosoftOnlineServicesController.GetO365Offer(l.OfferId).ResourceGroups)
                    .ToArray();

                if (resourceGroups.Any(g => g.Name == "Office365ProfessionalPlus"))
                {
                    return O365Version.O365ProPlus;
                }

                if (resourceGroups.Any(g => g.Name == "Office365Business"))
                {
                    return O365Version.Office365;
                }

            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "GetO365Intallation");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
            }

            return null;
        }

        public static void ForceFullBackupSync(int deviceId)
        {
            Singleton<WindowsAgentDataProvider>.Inst.ForceFullBackupSync(deviceId);
        }

        /// <summary>
        /// Hands a backup package to the provider and, for every object id it returns, regenerates
        /// that object's backup report in a Task.Run that the caller does not wait for. Objects are
        /// handled one at a time, so a failing report is written as a warning and the loop moves
        /// on. The task log completes as soon as the provider returns, before the background
        /// reports finish. Reports are dated with local DateTime.Now.
        /// </summary>
        public static void SyncBackups(Guid deviceGuid, BackupPackage package)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "SyncBackups");
            try
            {
                var objects = Singleton<WindowsAgentDataProvider>.Inst.SyncBackups(deviceGuid, package);
                if (objects != null && objects.Length > 0)
                {
                    Task.Run(() =>
                    {
                        // The device id is resolved once inside the background task and reused for
                        // all objects.
                        var deviceId = Singleton<WindowsAgentDataProvider>.Inst.GetDeviceId(deviceGuid);
                        foreach (var objectId in objects)
                        {
                            try
                            {
                                GenerateDeviceBackupReport(deviceId, objectId, DateTime.Now);
                            }
                            catch (Exception ex)
                            {
                                TaskManager.WriteWarning($"GenerateDeviceBackupReport error [DeviceId={deviceId}, ObjectId={objectId}]: {ex}");
                            }
                        }
                    });
                }
            }
            catch(Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Builds a one-time scheduler entry for package 1 that runs the device backup report task
        /// for a single object. StartTime and NextRun are one minute in the past, so the scheduler
        /// treats the entry as already due. Interval is 24*60*60 = 86400 seconds and
        /// MaxExecutionTime is 3600 seconds. OBJECT_ID is encoded as "deviceId|objectId", for
        /// example "15|" followed by the object GUID, and DAYS_COUNT is 1.
        /// </summary>
        private static void AddBackupReportOneTimeTask(int deviceId, Guid objectId)
        {
            var schedule = new ScheduleInfo
            {
                PackageId = 1,
                TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT",
                ScheduleName = "Generate Veeam Report (for VM)",
                ScheduleType = ScheduleType.Once,
                FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
                ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
                Interval = 24 * 60 * 60,
                StartTime = DateTime.Now.AddMinutes(-1),
                NextRun = DateTime.Now.AddMinutes(-1),
                MaxExecutionTime = 3600,
                Priority = SchedulePriority.Normal,
                Enabled = true,
                WeekMonthDay = 1,
                HistoriesNumber = 0,
                Parameters = new[]
                {
                    new ScheduleTaskParameterInfo
                    {
                        TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT",
                        DataType = ScheduleTaskParameterType.DateTime,
                        ParameterId = "CREATION_DATE",
                        ParameterValue = DateTime.Now.ToString()
                    },
                    new ScheduleTaskParameterInfo
                    {
                        TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT",
                        DataType = ScheduleTaskParameterType.Int,
                        ParameterId = "DAYS_COUNT",
                        ParameterValue = "1"
                    },
                    new ScheduleTaskParameterInfo
                    {
                        TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT",
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = "OBJECT_ID",
                        ParameterValue = $"{deviceId}|{objectId}"
                    }
                }
            };
            SchedulerController.AddSchedule(schedule);
        }

        /// <summary>
        /// Returns the provider's backup time mark for the device inside a task, so errors are
        /// logged and rethrown.
        /// </summary>
        public static BackupTimeMark GetBackupTimeMark(Guid deviceGuid)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "GetBackupTimeMark");
            try
            {
                return Singleton<WindowsAgentDataProvider>.Inst.GetBackupTimeMark(deviceGuid);
            }
            catch(Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// This and the following getters pass straight through to the provider singleton, with no
        /// access checks or logging; a null userId is passed on unchanged.
        /// </summary>
        public static List<UserInfo> GetDeviceBackupUsers()
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetDeviceBackupUsers();
        }

        public static DataTable GetDeviceBackupMetrics(int? userId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetDeviceBackupMetrics(userId);
        }

        public static DataTable GetDeviceBackupMetricDetails(int? userId, BackupReportMetric metric)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetDeviceBackupMetricDetails(userId, metric);
        }

        public static DateTime? GetLatestDeviceBackupReportDate()
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetLatestDeviceBackupReportDate();
        }

        public static BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start, DateTime end)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportEvents(viewType, userId, start, end);
        }

        public static DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result, int? category, BackupReportMetric metric)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportObjectsByDate(userId, date, result, category, metric);
        }

        public static DataTable GetBackupReportObjectCopies(int deviceId, int objectId, int? result)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportObjectCopies(deviceId, objectId, result);
        }

        public static DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetObjectHistory(deviceId, objectId, date);
        }

        public static DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetObjectBriefHistory(deviceId, objectId, date);
        }

        public static BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportCopyRestorePoints(deviceId, copyId);
        }

        public static BackupJobSession GetBackupJobSession(int deviceId, Guid id)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupJobSession(deviceId, id);
        }

        public static BackupStorage GetBackupStorage(int deviceId, Guid sessionId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupStorage(deviceId, sessionId);
        }

        public static BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupRestorePoints(deviceId, storageId, date);
        }

        public static BackupJob GetBackupJob(int deviceId, Guid id)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupJob(deviceId, id);
        }

        /// <summary>
        /// Generates the report for one object with its effective thresholds: the object's own
        /// overrides first, then the device's policy-filled settings, and finally 10 days, 1 copy
        /// and 1 restore point if a value is still null.
        /// </summary>
        public static void GenerateDeviceBackupReport(int deviceId, Guid objectId, DateTime date)
        {
            var item = GetLastBackupReportObjectHistoryItem(deviceId, objectId, date);
            GenerateDeviceBackupReport(deviceId, objectId, date, item.MaxLastSeenDaysCount ?? 10, item.MinCopiesCount ?? 1, item.MinRestorePointsCount ?? 1);
        }

        /// <summary>
        /// Thresholds go to the provider unchanged, so callers must supply resolved values.
        /// </summary>
        public static void GenerateDeviceBackupReport(int deviceId, Guid objectId, DateTime date, int maxLastSeenDaysCount, int minCopiesCount, int minRestorePointsCount)
        {
            Singleton<WindowsAgentDataProvider>.Inst.GenerateDeviceBackupReport(deviceId, objectId, date, maxLastSeenDaysCount, minCopiesCount, minRestorePointsCount);
        }

        /// <summary>
        /// Daily run. Old reports for the date are deleted first, then a report is generated for
        /// every active device and object pair, then notification letters are sent for the previous
        /// day. Example: a run dated day N mails letters covering day N-1.
        /// </summary>
        public static void GenerateDeviceBackupReport(DateTime date)
        {
            Singleton<WindowsAgentDataProvider>.Inst.DeleteOldDeviceBackupReports(date);
            foreach (var pair in Singleton<WindowsAgentDataProvider>.Inst.GetDeviceBackupActiveObjects(null, date))
            {
                GenerateDeviceBackupReport(pair.Key, pair.Value, date);
            }
            SendNotificationLetters(date.AddDays(-1));
        }

        public static BackupReportNotificationSettings GetNotificationSettings(int userId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetNotificationSettings(userId);
        }

        public static void SetNotificationSettings(int userId, BackupReportNotificationSettings settings)
        {
            Singleton<WindowsAgentDataProvider>.Inst.SetNotificationSettings(userId, settings);
        }

        /// <summary>
        /// Builds one letter model holding every user with backup report data on the given day and
        /// each user's objects. User 1 is then mailed the full model, and each listed user a copy
        /// restricted to their own records. Each send is filtered by that recipient's notification
        /// ResultFlag and skipped when their notifications are disabled. Nothing is sent when no
        /// user has data. Mail errors inside SendEmail become warnings, so one failing recipient
        /// does not stop the rest.
        /// </summary>
        public static void SendNotificationLetters(DateTime date)
        {
            TaskManager.StartTask("WINDOWS_AGENT", "SendNotificationLetters");
            try
            {
                var model = new BackupReportNotificationsLetter { Date = date.ToShortDateString() };
                foreach (DataRow userRow in Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportUsersByDate(date.Date).Rows)
                {
                    var user = new BackupReportNotificationsLetterUser
                    {
                        Id = (int)userRow["UserId"],
                        Name = userRow["Username"].ToString()
                    };
                    foreach (DataRow objRow in Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportObjectsByDate(user.Id, date, null, null, BackupReportMetric.BackupDataTransferred).Rows)
                    {
                        // ResultFlag is made by casting the integer Result column to
                        // BackupReportObjectResult and parsing that enum name into
                        // BackupReportObjectResultFlag, so both enums must share member names; an
                        // unmatched name makes Enum.Parse throw, which is logged and rethrown.
                        user.Records.Add(new BackupReportNotificationsLetterUserItem
                        {
                            DeviceName = objRow["DeviceName"].ToString(),
                            ObjectName = objRow["ObjectName"].ToString(),
                            SuccessCopiesCount = objRow["SuccessCopiesCountStr"].ToString(),
                            WarningCopiesCount = objRow["WarningCopiesCount"].ToString(),
                            ErrorCopiesCount = objRow["ErrorCopiesCount"].ToString(),
                            LastBackupDate = objRow["LastBackupDate"].ToString(),
                            NumberOfDaysSinceLastSeen = objRow["NumberOfDaysSinceLastSeen"].ToString(),
                            Result = objRow["ResultStr"].ToString(),
                            ResultFlag = (BackupReportObjectResultFlag)Enum.Parse(typeof(BackupReportObjectResultFlag), ((BackupReportObjectResult)(int)objRow["Result"]).ToString()),
                            ResultReason = objRow["ResultReason"].ToString(),
                            Reason = objRow["ReasonStr"].ToString(),
                            Notes = objRow["Notes"].ToString(),
                            Status = objRow["StatusStr"].ToString()
                        });
                    }
                    model.Users.Add(user);
                }
                if (!model.Users.Any())
                {
                    return;
                }

                // User 1 receives the unfiltered letter covering all users.
                PrepareModelAndSendEmail(model, 1);
                foreach (var user in model.Users)
                {
                    PrepareModelAndSendEmail(model.CloneForUser(user.Id), user.Id);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Filters the model by the recipient's ResultFlag, builds the template hashtable, and
        /// attaches an Excel workbook only when the filtered letter has records.
        /// </summary>
        private static void PrepareModelAndSendEmail(BackupReportNotificationsLetter model, int userId)
        {
            var notificationSettings = Singleton<WindowsAgentDataProvider>.Inst.GetNotificationSettings(userId);
            var notificationsLetter = model.CloneByResultFlag(notificationSettings.ResultFlag);

            SendEmail(userId,
                notificationSettings,
                "SettingsBackupReportEmailTemplate",
                notificationsLetter.GetTemplateHashtable(),
                GenerateBackupReportNotificationsLetterAttachment(notificationsLetter));
        }

        /// <summary>
        /// Builds a one-sheet XLSX in memory with a header row and one row per user and record
        /// pair, and returns null when there are no records so the mail goes out without an
        /// attachment. Column widths start from the header's measurements, are widened by
        /// MergeColumnInfo for each data row, and are then written as custom-width columns. The
        /// using block disposes the buffer, so the bytes are copied into a new MemoryStream for the
        /// attachment after the document is closed.
        /// </summary>
        private static Attachment GenerateBackupReportNotificationsLetterAttachment(BackupReportNotificationsLetter model)
        {
            var hasData = false;
            using (var ms = new MemoryStream())
            using (var document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook, true))
            {
                var workbookpart = document.AddWorkbookPart();
                workbookpart.Workbook = new Workbook();

                var sheets = new Sheets();
                workbookpart.Workbook.AppendChild(sheets);

                // Only one sheet is added, so its SheetId is 1.
                uint sheetId = 1;
                var graphics = ExchangeServerController.GetSimpleGraphics();
                var font = ExchangeServerController.GetSimpleFont();
                var worksheetPart = workbookpart.AddNewPart<WorksheetPart>();
                var columns = new Columns();
                var sheetData = new SheetData();
                worksheetPart.Worksheet = new Worksheet();
                worksheetPart.Worksheet.AppendChild(columns);
                worksheetPart.Worksheet.AppendChild(sheetData);
                var worksheetId = workbookpart.GetIdOfPart(worksheetPart);
                var sheet = new Sheet
                {
                    Id = worksheetId,
                    SheetId = sheetId++,
                    Name = "Sheet 1"
                };
                sheets.Append(sheet);

                List<double> columnsInfo;
                // SpreadsheetML row indexes are 1-based; the header takes row 1 and data starts at
                // row 2.
                uint rowIndex = 1;
                var row = ExchangeServerController.SingleRow(graphics, font,
                    out columnsInfo, rowIndex++,
                    new[]
                    {
                        "Customer",
                        "Device",
                        "VM",
                        "Success Copies Count",
                        "Warning Copies Count",
                        "Error Copies Count",
                        "Last Backup Date",
                        "Number Of Days Since Last Seen",
                        "Result",
                        "Result Reason",
                        "Reason",
                        "Notes",
                        "Status"
                    });
                sheetData.AppendChild(row);
                foreach (var data in model.Users.SelectMany(o => o.Records.Select(o1 => new { User = o, Record = o1 })))
                {
                    hasData = true;
                    var record = data.Record;
                    var user = data.User;
                    List<double> rowInfo;
                    row = ExchangeServerController.SingleRow(graphics, font,
                        out rowInfo, rowIndex++,
                        new[]
                        {
                            user.Name,
                            record.DeviceName,
                            record.ObjectName,
                            record.SuccessCopiesCount,
                            record.WarningCopiesCount,
                            record.ErrorCopiesCount,
                            record.LastBackupDate,
                            record.NumberOfDaysSinceLastSeen,
                            record.Result,
                            record.ResultReason,
                            record.Reason,
                            record.Notes,
                            record.Status
                        });
                    sheetData.AppendChild(row);
                    ExchangeServerController.MergeColumnInfo(columnsInfo, rowInfo);
                }

                // Each measured width becomes one column whose Min and Max are both its 1-based
                // index.
                uint columnIndex = 1;
                foreach (var columnInfo in columnsInfo)
                {
                    var c = new DocumentFormat.OpenXml.Spreadsheet.Column
                    {
                        Min = columnIndex,
                        Max = columnIndex,
                        BestFit = true,
                        Width = columnInfo,
                        CustomWidth = true
                    };
                    columnIndex++;
                    columns.AppendChild(c);
                }

                workbookpart.Workbook.Save();
                // Closing writes the package into ms; ToArray is taken after this, so the copy
                // holds the complete file.
                document.Close();

                return hasData ? new Attachment(new MemoryStream(ms.ToArray()), "Report.xlsx") : null;
            }
        }

        /// <summary>
        /// Mails one notification using the recipient user's template and HTML preference, sent to
        /// the address in the notification settings rather than the user's own address. A UserName
        /// placeholder is added from the user's first name unless the hashtable already has one.
        /// Sending goes through CmdUtils.DoSeveralAttempts, which logs each failed attempt, and a
        /// negative MailHelper result is turned into an exception so it counts as a failed attempt.
        /// A final failure is written as a warning and not rethrown.
        /// </summary>
        private static void SendEmail(int userId, BackupReportNotificationSettings notificationSettings, string settingsName, TemplateHashtable hashTable, Attachment attachment)
        {
            try
            {
                if (!notificationSettings.Enabled)
                {
                    return;
                }

                var user = UserController.GetUser(userId);
                var settings = UserController.GetMailTemplate(userId, settingsName);
                var subject = settings.Subject;
                var isHtml = user.HtmlMail;
                var body = isHtml ? settings.HtmlBody : settings.TextBody;
                var from = settings.From;
                var to = notificationSettings.Email;
                var priority = settings.Priority;
                if (!hashTable.ContainsKey("UserName"))
                {
                    hashTable.Add("UserName", user.FirstName);
                }

                subject = PackageController.EvaluateTemplate(subject, hashTable);
                body = PackageController.EvaluateTemplate(body, hashTable);

                var attachments = attachment == null ? null : new[] { attachment };
                CmdUtils.DoSeveralAttempts(
                    () =>
                    {
                        var result = MailHelper.SendMessage(from, to, null, subject, body,
                            UserController.GetUserGlobalMailCSSSettings(userId), priority, isHtml, attachments, settings.AipLabelId);
                        if (result < 0)
                        {
                            throw BusinessErrorCodes.Throw(result, throwExcetion: false);
                        }
                    },
                    (ex, attempt, attemptCount) =>
                    {
                        TaskManager.Write($"SendEmail Error [UserId={userId}] (attempt {attempt} of {attemptCount}): {ex.Message}");
                    });
            }
            catch (Exception e)
            {
                TaskManager.WriteWarning($"SendEmail Error [UserId={userId}]: {e}");
            }
        }

        /// <summary>
        /// Loads an object's stored thresholds and fills each null from the device's effective
        /// settings, which are read once, lazily, without the quota check; a value can still be
        /// null if the device settings lack it.
        /// </summary>
        public static BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date)
        {
            var item = Singleton<WindowsAgentDataProvider>.Inst.GetLastBackupReportObjectHistoryItem(deviceId, objectId, date);
            var getDeviceSettings = new Lazy<DeviceSettings>(() => GetDeviceSettingsWithPolicies(deviceId, false));
            item.MaxLastSeenDaysCount = item.MaxLastSeenDaysCount ?? getDeviceSettings.Value.VeeamMaxLastSeenDaysCount;
            item.MinRestorePointsCount = item.MinRestorePointsCount ?? getDeviceSettings.Value.VeeamMinRestorePointsCount;
            item.MinCopiesCount = item.MinCopiesCount ?? getDeviceSettings.Value.VeeamMinCopiesCount;
            return item;
        }

        /// <summary>
        /// Counterpart of GetLastBackupReportObjectHistoryItem: each threshold equal to the
        /// device's effective value is stored as null, so the object keeps following the device.
        /// Example: with device MinCopiesCount 2, an item value of 2 is stored as null and a value
        /// of 3 is stored as 3.
        /// </summary>
        public static void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, BackupReportObjectHistoryItem item)
        {
            var getDeviceSettings = new Lazy<DeviceSettings>(() => GetDeviceSettingsWithPolicies(deviceId, false));

            if (item.MaxLastSeenDaysCount.HasValue && item.MaxLastSeenDaysCount == getDeviceSettings.Value.VeeamMaxLastSeenDaysCount)
            {
                item.MaxLastSeenDaysCount = null;
            }

            if (item.MinRestorePointsCount.HasValue && item.MinRestorePointsCount == getDeviceSettings.Value.VeeamMinRestorePointsCount)
            {
                item.MinRestorePointsCount = null;
            }

            if (item.MinCopiesCount.HasValue && item.MinCopiesCount == getDeviceSettings.Value.VeeamMinCopiesCount)
            {
                item.MinCopiesCount = null;
            }

            Singleton<WindowsAgentDataProvider>.Inst.SetLastBackupReportObjectHistoryItem(deviceId, objectId, item);
        }

        /// <summary>
        /// Returns the report policy for a user and date with nulls filled from user settings; user
        /// 1 is passed to the provider as null, and a null userId resolves to user 1 for the
        /// fallback. The fallback settings are the user's own when it is user 1 or has the override
        /// quota in any package; otherwise they are the owner's, or user 1's when the owner id is
        /// 0. Defaults are 10 days, 1 restore point and 1 valid copy.
        /// </summary>
        public static BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date)
        {
            var getUserSettings = new Lazy<UserSettings>(() =>
            {
                var userIdInternal = userId ?? 1;
                if (userIdInternal != 1 && !CheckOverrideSettingsQuotaByUserId(userIdInternal))
                {
                    userIdInternal = ((UserInfo)UserController.GetUserInternally(userIdInternal)).OwnerId;
                    if (userIdInternal == 0)
                    {
                        userIdInternal = 1;
                    }
                }
                return UserController.GetUserSettings(userIdInternal, "SettingsDeviceBackupReportPolicy");
            });
            var result = Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportPolicyByDate(userId == 1 ? null : userId, date);
            result.MaxLastSeenDaysCount = result.MaxLastSeenDaysCount ?? getUserSettings.Value.GetInt(nameof(result.MaxLastSeenDaysCount), 10);
            result.MinRestorePointsCount = result.MinRestorePointsCount ?? getUserSettings.Value.GetInt(nameof(result.MinRestorePointsCount), 1);
            // MinValidCopyCount is read from the "MinCopiesCount" setting key.
            result.MinValidCopyCount = result.MinValidCopyCount ?? getUserSettings.Value.GetInt("MinCopiesCount", 1);
            return result;
        }

        /// <summary>
        /// Writes the devices report for one organization as an Excel file into the package's file
        /// storage. Devices are loaded with the location filter and turned into report rows by the
        /// service, including drive storage unless excludeDeviceStorage is set, then rendered.
        /// Errors are not thrown: they are logged under a new task and returned as a failed
        /// ResultObject with a DEVICES_REPORT error.
        /// </summary>
        public static ResultObject GenerateDevicesReportFile(int itemId, int packageId, string directory, string file, bool excludeDeviceStorage, int organizationLocationId)
        {
            var result = new ResultObject();
            try
            {
                //get information
                var devices = GetDevicesPaged(itemId, "", "", "", 0, Int32.MaxValue, false, organizationLocationId).Items.ToArray();

                bool getDeviceStorage = !excludeDeviceStorage;

                var devicesReport = _windowsAgentService.GetDevicesReport(devices, getDeviceStorage);
                var fileBinaryContent = GenerateDevicesReportExcelData(devicesReport.ToList()).ToArray();

                //save file to the server
                FilesController.CreateFolder(packageId, directory);
                // The folder is created first, then an empty file, and then the whole content is
                // appended as a single chunk.
                string filePath = System.IO.Path.Combine(directory, file);
                FilesController.CreateFile(packageId, filePath);
                FilesController.AppendFileBinaryChunk(packageId, filePath, fileBinaryContent);

                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("DEVICES_REPORT", "GenerateDevicesReportFile");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();

                result.IsSuccess = false;
                result.AddError("DEVICES_REPORT", ex);
                return result;
            }
        }

        /// <summary>
        /// Renders report rows into a single "DevicesReport" sheet; errors are logged and the value
        /// returned by TaskManager.WriteError is thrown.
        /// </summary>
        private static MemoryStream GenerateDevicesReportExcelData(List<DeviceReportBase> deviceReports)
        {
            try
            {
                var columns = new DevicesReportManager(deviceReports).GenerateReportExcelData();

                var sheetReports = new List<ExcelSheetReportData>
                {
                    new ExcelSheetReportData
                    {
                        Name = "DevicesReport",
                        Columns = columns
                    }
                };

                var reportGenerator = new ExcelReportGenerator(sheetReports);
                return reportGenerator.Generate();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Builds a workbook with one sheet for each requested bucket that has at least one device,
        /// in the order of includes; sheet names come from CreateExcelSheetName applied to the enum
        /// name. When no requested bucket has devices, a single empty "DevicesReport" sheet is
        /// added so the workbook always has a sheet. showDriveInfo controls whether drive data is
        /// gathered and shown.
        /// </summary>
        public static MemoryStream GenerateDevicesReportExcelData(DevicesStatusFiltered filterDevices, 
            List<DevicesReportParametersTask> includes,
            bool showDriveInfo)
        {
            try
            {
                var excelDataList = new List<ExcelSheetReportData>();
                foreach (var include in includes)
                {
                    if (filterDevices.Devices.ContainsKey(include) && filterDevices.Devices[include].Count >= 1)
                    {
                        // check list on nulls
                        if (filterDevices.Devices[include] == null || !filterDevices.Devices.Any())
                        {
                            filterDevices.Devices[include] = new List<DeviceInfo>();
                        }

                        // The service builds device rows for this bucket's devices, with drive
                        // information as requested.
                        var devicesReportManager = new DevicesReportManager(_windowsAgentService.GetDevicesReport(filterDevices.Devices[include].ToArray(), showDriveInfo).ToList(), showDriveInfo);
                        var columns = devicesReportManager.GenerateReportExcelData();

                        excelDataList.Add(new ExcelSheetReportData
                        {
                            Name = devicesReportManager.CreateExcelSheetName(include.ToString()),
                            Columns = columns
                        });
                    }
                }

                if (excelDataList.Count == 0)
                {
                    var columns = new DevicesReportManager(new List<DeviceReportBase>()).GenerateReportExcelData();
                    excelDataList.Add(new ExcelSheetReportData
                    {
                        Name = "DevicesReport",
                        Columns = columns
                    });
                }
                
                var reportGenerator = new ExcelReportGenerator(excelDataList);
                return reportGenerator.Generate();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
        }
        
        /// <summary>
        /// Renders the given devices into one "Unsigned Drivers" sheet without drive information.
        /// </summary>
        public static MemoryStream GeneratDevicesUnsignedDriversReportExcelData(
            List<DeviceInfo> filteredDevices)
        {
            try
            {
                var excelDataList = new List<ExcelSheetReportData>();

                var columns = new DevicesReportManager(_windowsAgentService.GetDevicesReport(filteredDevices.ToArray(), showDriveInfo:false).ToList(), showDriveSpace:false).GenerateReportExcelData();

                excelDataList.Add(new ExcelSheetReportData
                {
                    Name = "Unsigned Drivers",
                    Columns = columns
                });
                
                var reportGenerator = new ExcelReportGenerator(excelDataList);
                return reportGenerator.Generate();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Writes a two-sheet missing-updates workbook for an item, where itemId 0 means all
        /// organizations in GetDevicesWithOrg. Failures are logged and returned as a failed
        /// ResultObject instead of thrown.
        /// </summary>
        public static ResultObject GenerateMissingUpdatesReportFile(int itemId, int packageId,
            string directory, string file)
        {
            var result = new ResultObject();
            try
            {
                var devicesWithOrg = GetDevicesWithOrg(itemId);
                var missingUpdateDevicesReport = GetMissingUpdatesDevicesReport(devicesWithOrg);
                var organizationMissingUpdatesInfoReport = GetOrganizationMissingUpdatesInfoReport(devicesWithOrg);

                var fileBinaryContent = GenerateMissingUpdatesDevicesExcelData(missingUpdateDevicesReport,
                    organizationMissingUpdatesInfoReport).ToArray();

                FilesController.CreateFolder(packageId, directory);
                var filePath = System.IO.Path.Combine(directory, file);
                FilesController.CreateFile(packageId, filePath);
                FilesController.AppendFileBinaryChunk(packageId, filePath, fileBinaryContent);

                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("DEVICES_REPORT", "GenerateMissingUpdatesReportFile");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();

                result.IsSuccess = false;
                result.AddError("DEVICES_REPORT", ex);
                return result;
            }
        }

        /// <summary>
        /// Loads the item's devices, with the deleted flag false, together with the organizations
        /// used to name them; itemId 0 loads every organization, otherwise only that one.
        /// </summary>
        public static DevicesWithOrg GetDevicesWithOrg(int itemId)
        {
            var devices = GetDevicesPaged(itemId, "", "", "", 0, int.MaxValue, false)
                .Items.ToArray();

            var organizations = itemId == 0
                ? OrganizationController.GetAllOrganizations()
                : new[] { OrganizationController.GetOrganization(itemId) };

            return new DevicesWithOrg
            {
                Devices = devices,
                Organizations = organizations
            };
        }

        public static List<MissingUpdateDevice> GetMissingUpdatesDevicesReport(DevicesWithOrg devicesWithOrg)
        {
            return GetMissingUpdatesDevices(devicesWithOrg.Devices, devicesWithOrg.Organizations);
        }

        /// <summary>
        /// Produces one row per device and update category that has at least one missing update. A
        /// device is skipped when its organization is not in the list, its Info is empty, or it has
        /// no SystemInfo.Updates data. Example: a device with 2 critical and 3 security updates
        /// gives two rows, counting 2 and 3, each listing titles and descriptions. A device whose
        /// data fails to parse is logged with its ids and skipped, and the other devices still
        /// appear.
        /// </summary>
        private static List<MissingUpdateDevice> GetMissingUpdatesDevices(DeviceInfo[] devices, Organization[] organizations)
        {
            var reportRowCollection = new List<MissingUpdateDevice>();

            foreach (var device in devices)
            {
                try
                {
                    var organization = organizations.FirstOrDefault(o => o.Id == device.ItemID);
                    if (organization == null)
                    {
                        continue;
                    }

                    if (String.IsNullOrEmpty(device.Info))
                    {
                        continue;
                    }

                    var deviceInfo = JsonHelper.DeserializeExcludingNulls(device.Info);
                    if (deviceInfo == null || !deviceInfo.HasValues)
                    {
                        continue;
                    }
                    if (!deviceInfo["SystemInfo"].HasValues)
                    {
                        continue;
                    }
                    if (!deviceInfo["SystemInfo"]["Updates"].HasValues)
                    {
                        continue;
                    }

                    //extract device updates categories info
                    var serializer = new JavaScriptSerializer();

                    // The Updates JSON is turned back into text and deserialized with
                    // JavaScriptSerializer into DeviceInfo_Updates; the code below calls Any or
                    // Count on every category list.
                    var missingUpdatesInfos = serializer.Deserialize<DeviceInfo_Updates>(deviceInfo["SystemInfo"]["Updates"].ToString());

                    if (missingUpdatesInfos.CriticalUpdates.Any())
                    {
                        reportRowCollection.Add(new MissingUpdateDevice
                        {
                            OrganizationName = organization.Name,
                            UpdateType = "CriticalUpdates",
                            Count = missingUpdatesInfos.CriticalUpdates.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = missingUpdatesInfos.CriticalUpdates.Select(u => new MissingUpdateInfo
                            {

                                Description = u.Description,
                                Title = u.Title

                            }).ToList()
                        });
                    }
                    if (missingUpdatesInfos.DefinitionUpdates.Any())
                    {
                        reportRowCollection.Add(new MissingUpdateDevice
                        {
                            OrganizationName = organization.Name,
                            UpdateType = "DefinitionUpdates",
                            Count = missingUpdatesInfos.DefinitionUpdates.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = missingUpdatesInfos.DefinitionUpdates.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }
                    if (missingUpdatesInfos.Drivers.Any())
                    {
                        reportRowCollection.Add(new MissingUpdateDevice
                        {
                            OrganizationName = organization.Name,
                            UpdateType = "Drivers",
                            Count = missingUpdatesInfos.Drivers.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = missingUpdatesInfos.Drivers.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }
                    if (missingUpdatesInfos.FeaturePacks.Any())
                    {
                        reportRowCollection.Add(new MissingUpdateDevice
                        {
                            OrganizationName = organization.Name,
                            UpdateType = "FeaturePacks",
                            Count = missingUpdatesInfos.FeaturePacks.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = missingUpdatesInfos.FeaturePacks.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }
                    if (missingUpdatesInfos.SecurityUpdates.Any())
                    {
                        reportRowCollection.Add(new MissingUpdateDevice
                        {
                            OrganizationName = organization.Name,
                            UpdateType = "SecurityUpdates",
                            Count = missingUpdatesInfos.SecurityUpdates.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = missingUpdatesInfos.SecurityUpdates.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }
                    if (missingUpdatesInfos.ServicePacks.Any())
                    {
                        reportRowCollection.Add(new MissingUpdateDevice
                        {
                            OrganizationName = organization.Name,
                            UpdateType = "ServicePacks",
                            Count = missingUpdatesInfos.ServicePacks.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = missingUpdatesInfos.ServicePacks.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }
                    if (missingUpdatesInfos.Tools.Any())
                    {
                        reportRowCollection.Add(new MissingUpdateDevice
                        {
                            OrganizationName = organization.Name,
                            UpdateType = "Tools",
                            Count = missingUpdatesInfos.Tools.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = missingUpdatesInfos.Tools.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }
                    if (missingUpdatesInfos.UpdateRollups.Any())
                    {
                        reportRowCollection.Add(new MissingUpdateDevice
                        {
                            OrganizationName = organization.Name,
                            UpdateType = "UpdateRollups",
                            Count = missingUpdatesInfos.UpdateRollups.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = missingUpdatesInfos.UpdateRollups.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }
                    if (missingUpdatesInfos.Updates.Any())
                    {
                        reportRowCollection.Add(new MissingUpdateDevice
                        {
                            OrganizationName = organization.Name,
                            UpdateType = "Updates",
                            Count = missingUpdatesInfos.Updates.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = missingUpdatesInfos.Updates.Select(u => new MissingUpdateInfo
                            {
                                Description = u.Description,
                                Title = u.Title
                            }).ToList()
                        });
                    }
                }
                catch (Exception ex)
                {
                    TaskManager.WriteError(ex, $"Device ID = {device.ID} Org ID = {device.ItemID}");
                }
            }

            return reportRowCollection;
        }

        public static List<OrganizationMissingUpdatesInfo> GetOrganizationMissingUpdatesInfoReport(DevicesWithOrg devicesWithOrg)
        {
            return GetOrganizationMissingUpdatesInfos(devicesWithOrg.Devices, devicesWithOrg.Organizations);
        }

        /// <summary>
        /// Produces one summary row per device with a count for each of the nine update categories,
        /// zeros included, using the same skip rules as GetMissingUpdatesDevices; CustomerName is
        /// taken from the device's UserName.
        /// </summary>
        private static List<OrganizationMissingUpdatesInfo> GetOrganizationMissingUpdatesInfos(DeviceInfo[] devices, Organization[] organizations)
        {
            var reportRowCollection = new List<OrganizationMissingUpdatesInfo>();

            foreach (var device in devices)
            {
                try
                {
                    var organization = organizations.FirstOrDefault(o => o.Id == device.ItemID);
                    if (organization == null)
                    {
                        continue;
                    }

                    if (String.IsNullOrEmpty(device.Info))
                    {
                        continue;
                    }

                    var deviceInfo = JsonHelper.DeserializeExcludingNulls(device.Info);
                    if (deviceInfo == null || !deviceInfo.HasValues)
                    {
                        continue;
                    }
                    if (!deviceInfo["SystemInfo"].HasValues)
                    {
                        continue;
                    }
                    if (!deviceInfo["SystemInfo"]["Updates"].HasValues)
                    {
                        continue;
                    }

                    var organizationMissingUpdatesInfo = new OrganizationMissingUpdatesInfo
                    {
                        OrganizationName = organization.Name,
                        CustomerName = device.UserName,
                        DeviceName = device.Name
                    };

                    //extract device updates categories info
                    var serializer = new JavaScriptSerializer();

                    var missingUpdatesInfos = serializer.Deserialize<DeviceInfo_Updates>(deviceInfo["SystemInfo"]["Updates"].ToString());

                    organizationMissingUpdatesInfo.CriticalUpdatesCount = missingUpdatesInfos.CriticalUpdates.Count;
                    organizationMissingUpdatesInfo.DefinitionUpdatesCount = missingUpdatesInfos.DefinitionUpdates.Count;
                    organizationMissingUpdatesInfo.DriversCount = missingUpdatesInfos.Drivers.Count;
                    organizationMissingUpdatesInfo.FeaturePacksCount = missingUpdatesInfos.FeaturePacks.Count;
                    organizationMissingUpdatesInfo.SecurityUpdatesCount = missingUpdatesInfos.SecurityUpdates.Count;
                    organizationMissingUpdatesInfo.ServicePacksCount = missingUpdatesInfos.ServicePacks.Count;
                    organizationMissingUpdatesInfo.ToolsCount = missingUpdatesInfos.Tools.Count;
                    organizationMissingUpdatesInfo.UpdateRollupsCount = missingUpdatesInfos.UpdateRollups.Count;
                    organizationMissingUpdatesInfo.UpdatesCount = missingUpdatesInfos.Updates.Count;

                    reportRowCollection.Add(organizationMissingUpdatesInfo);
                }
                catch (Exception ex)
                {
                    TaskManager.WriteError(ex, $"Device ID = {device.ID} Org ID = {device.ItemID}");
                }
            }

            return reportRowCollection;
        }


        /// <summary>
        /// Renders the per-category rows into "DevicesMissingUpdates" and the per-device summaries
        /// into "OrganizationsMissingUpdates", in that sheet order.
        /// </summary>
        public static MemoryStream GenerateMissingUpdatesDevicesExcelData(List<MissingUpdateDevice> missingUpdateDevices, List<OrganizationMissingUpdatesInfo> organizationMissingUpdatesInfoReport)
        {
            try
            {
                var columns = new DevicesMissingUpdatesManager(missingUpdateDevices).GenerateReportExcelData();

                var columns1 = new OrganizationMissingUpdatesInfoManager(organizationMissingUpdatesInfoReport).GenerateReportExcelData();

                var sheetReports = new List<ExcelSheetReportData>
                {
                    new ExcelSheetReportData
                    {
                        Name = "DevicesMissingUpdates",
                        Columns = columns
                    },
                    new ExcelSheetReportData
                    {
                        Name = "OrganizationsMissingUpdates",
                        Columns = columns1
                    }
                };

                var reportGenerator = new ExcelReportGenerator(sheetReports);
                return reportGenerator.Generate();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Writes the installed-software workbook for an item by loading the whole device list and
        /// passing it through GetDevicesSoftwareReport; failures become a failed ResultObject.
        /// </summary>
        public static ResultObject GenerateDevicesSoftwareReportFile(int itemId, int packageId, string directory, string file)
        {
            var result = new ResultObject();
            try
            {               
                var fileBinaryContent = GenerateSoftwareDevicesReportExcelData(GetDevicesSoftwareReport(GetDevicesPaged(itemId, "", "", "", 0, Int32.MaxValue, false).Items.ToArray())).ToArray();

                FilesController.CreateFolder(packageId, directory);
                string filePath = System.IO.Path.Combine(directory, file);
                FilesController.CreateFile(packageId, filePath);
                FilesController.AppendFileBinaryChunk(packageId, filePath, fileBinaryContent);

                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("DEVICES_REPORT", "GenerateDevicesSoftwareReportFile");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();

                result.IsSuccess = false;
                result.AddError("DEVICES_REPORT", ex);
                return result;
            }
        }

        /// <summary>
        /// Produces one row per installed application per device, ordered by organization name and
        /// then location name. Location names are looked up once per device with a positive
        /// OrganizationLocationId. Devices without a location sort under an empty name, so they
        /// come before located devices of the same organization. Devices with empty Info, a null
        /// user list, or no SystemInfo.Software data are skipped, and parse errors are logged per
        /// device.
        /// </summary>
        private static List<SoftwareDeviceReport> GetDevicesSoftwareReport(DeviceInfo[] devices)
        {
            var deviceReportSoftwares = new List<SoftwareDeviceReport>();
            var locations = new Dictionary<int, string>();
            foreach (var device in devices.Where(d => d.OrganizationLocationId > 0))
            {
                var location = OrganizationController.GetOrganizationLocationFast(device.OrganizationLocationId.Value);
                if (location != null)
                {
                    locations.Add(device.ID, location.LocationName);
                }
            }
            var orderedDevices = devices
                        .OrderBy(d => d.OrganizationName)
                        .ThenBy(d => locations.ContainsKey(d.ID) ? locations[d.ID] : "")
                        .ToArray();
            foreach (var device in orderedDevices)
            {
                try
                {
                    if (String.IsNullOrEmpty(device.Info))
                    {
                        continue;
                    }

                    var deviceInfo = JsonHelper.DeserializeExcludingNulls(device.Info);
                    if (deviceInfo == null || !deviceInfo.HasValues)
                    {
                        continue;
                    }

                    var devUsers = GetDeviceUsers(device.ID, device.ItemID);
                    if (devUsers == null)
                    {
                        continue;
                    }
                    // User display names are de-duplicated and later joined with ", "; for
                    // example, users named A, A and B give "A, B".
                    var distinctDeviceUserName = devUsers.Select(u => u.AccountDisplayName).Distinct();

                    if (!deviceInfo["SystemInfo"].HasValues)
                    {
                        continue;
                    }
                    if (!deviceInfo["SystemInfo"]["Software"].HasValues)
                    {
                        continue;
                    }

                    var serializer = new JavaScriptSerializer();
                    var missingUpdatesInfos = serializer.Deserialize<DeviceReportSoftware>(deviceInfo["SystemInfo"]["Software"].ToString());
                    // Names and versions are stripped of characters XML does not allow, and an
                    // empty or null version becomes "No info".
                    missingUpdatesInfos.Apps.ForEach((a) => deviceReportSoftwares.Add(
                        new SoftwareDeviceReport()
                        {
                            DeviceName = device.Name,
                            Users = String.Join(", ", distinctDeviceUserName),
                            App = new DeviceReportSoftwareApp()
                            {
                                Name = RemoveInvalidXmlChars(a.Name),
                                Version = string.IsNullOrEmpty(a.Version) ? "No info" : RemoveInvalidXmlChars(a.Version)
                            }
                        })
                    );
                }
                catch (Exception ex)
                {
                    TaskManager.WriteError(ex, $"Device ID = {device.ID} Org ID = {device.ItemID}");
                }
            }

            return deviceReportSoftwares;
        }

        /// <summary>
        /// Keeps only characters that XmlConvert.IsXmlChar accepts. It tests single UTF-16 units,
        /// so surrogate halves are removed as well, and characters outside the Basic Multilingual
        /// Plane disappear.
        /// </summary>
        private static string RemoveInvalidXmlChars(string text)
        {
            return new string(text.Where(ch => XmlConvert.IsXmlChar(ch)).ToArray());
        }

        /// <summary>
        /// Renders software rows into a single "DevicesSoftwareReport" sheet.
        /// </summary>
        private static MemoryStream GenerateSoftwareDevicesReportExcelData(List<SoftwareDeviceReport> deviceReports)
        {
            try
            {
                var columns = new DevicesSoftwareReportManager(deviceReports).GenerateReportExcelData();

                var sheetReports = new List<ExcelSheetReportData>
                {
                    new ExcelSheetReportData
                    {
                        Name = "DevicesSoftwareReport",
                        Columns = columns
                    }
                };

                var reportGenerator = new ExcelReportGenerator(sheetReports);
                return reportGenerator.Generate();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Writes a devices report with drive storage that keeps only devices in an unknown
        /// location, using the same rule as the UnknownLocations bucket in
        /// GetDevicesStatusFiltered; failures become a failed ResultObject.
        /// </summary>
        public static ResultObject GenerateUnknownLocationsDevicesReportFile(int itemId, int packageId, string directory, string file)
        {
            var result = new ResultObject();
            try
            {
                var filteredDevices = new List<DeviceInfo>();

                foreach (var device in GetDevicesPaged(itemId, String.Empty, String.Empty, String.Empty, 0, Int32.MaxValue, false).Items)
                {
                    var deviceStatusHelper = new DeviceStatusHelper();
                    deviceStatusHelper.DeserializeDeviceInfo(device.Info);

                    bool addDevice = true;

                    var externalIpAddress = deviceStatusHelper.ExternalIPAddress();
                    if (!String.IsNullOrEmpty(externalIpAddress))
                    {
                        int locationId = WindowsAgentDataProvider.GetLocationByIPAddress(externalIpAddress);

                        if (locationId > 0 && device.OrganizationLocationId == locationId)
                        {
                            addDevice = false;
                        }
                    }

                    if(addDevice)
                    {
                        filteredDevices.Add(device);
                    }
                }

                var fileBinaryContent = GenerateDevicesReportExcelData(_windowsAgentService.GetDevicesReport(filteredDevices.ToArray(), true).ToList()).ToArray();

                FilesController.CreateFolder(packageId, directory);
                string filePath = System.IO.Path.Combine(directory, file);
                FilesController.CreateFile(packageId, filePath);
                FilesController.AppendFileBinaryChunk(packageId, filePath, fileBinaryContent);

                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("DEVICES_REPORT", "GenerateUnknownLocationsDevicesReportFile");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();

                result.IsSuccess = false;
                result.AddError("DEVICES_REPORT", ex);
                return result;
            }
        }

        /// <summary>
        /// Loads a settings record by id and merges its parent into it before returning.
        /// </summary>
        public static WinAgentSettings GetWinAgentSettings(int id)
        {
            return PrepareWinAgentSettings(Singleton<WindowsAgentDataProvider>.Inst.GetWinAgentSettingsById(id));
        }

        /// <summary>
        /// Chooses the parent: an explicit ParentId loads that record; otherwise a record tied to
        /// an item gets the global default; otherwise there is no parent. ApplyParent then merges
        /// the parent into the record, and the parent is not itself resolved further here.
        /// </summary>
        private static WinAgentSettings PrepareWinAgentSettings(WinAgentSettings result)
        {
            var parentRecord = result.ParentId.HasValue
                ? Singleton<WindowsAgentDataProvider>.Inst.GetWinAgentSettingsById(result.ParentId.Value)
                : result.ItemId.HasValue
                    ? Singleton<WindowsAgentDataProvider>.Inst.GetWinAgentSettingsDefault()
                    : null;

            result.ApplyParent(parentRecord);
            return result;
        }

        public static WinAgentSettings GetWinAgentSettingsDefault()
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetWinAgentSettingsDefault();
        }

        /// <summary>
        /// Saves agent settings after deriving keys and applying side effects. For item-scoped
        /// settings, the chosen Log Analytics workspace's primary key is looked up and stored, or
        /// cleared when none is chosen. Event log collection is turned off on a previously chosen
        /// workspace that is being replaced and turned on for the new one, and a Belnetia site id
        /// is resolved to its account key. Then a parent is chosen and ApplyParentForSaving runs
        /// before the provider saves the record and returns its result.
        /// </summary>
        public static int CreateOrUpdateWinAgentSettings(WinAgentSettings settings)
        {
            if (settings.ItemId.HasValue)
            {
                // Workspaces are listed lazily, only when a workspace id is set or an existing
                // record must be compared.
                var workspaces = new Lazy<AzureOMSWorkspace[]>(() => AzureSubscriptionsController.GetAzureOMSWorkspaces(settings.ItemId.Value));
                var newWorkspace = !string.IsNullOrEmpty(settings[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue)
                    ? workspaces.Value?.FirstOrDefault(o => o.CustomerId == settings[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue)
                    : null;
                // For an existing record, the old workspace comes from the saved record's
                // workspace id; an empty saved id gives null.
                var oldWorkspace = settings.Id == 0 ? null :
                    new[] { Singleton<WindowsAgentDataProvider>.Inst.GetWinAgentSettingsById(settings.Id)[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue }
                    .Where(o => !string.IsNullOrEmpty(o))
                    .Select(o => workspaces.Value?.FirstOrDefault(o1 => o1.CustomerId == o))
                    .FirstOrDefault();
                settings[WinAgentSettingsKey.LogAnalyticsPrimaryKey].StringValue = newWorkspace == null ? null :
                    AzureSubscriptionsController.GetAzureOmsWorkspaceSharedKeys(settings.ItemId.Value, newWorkspace.GroupName, newWorkspace.Name).PrimarySharedKey;
                // Workspaces are compared by reference; both come from the same lazily loaded
                // array, so equal customer ids yield the same object.
                if (newWorkspace != oldWorkspace && oldWorkspace != null)
                {
                    AzureSubscriptionsController.SetupAzureOmsWorkspaceEventLog(settings.ItemId.Value, oldWorkspace.GroupName, oldWorkspace.Name, "CYNEDEX Autopilot", false);
                }
                if (newWorkspace != null)
                {
                    AzureSubscriptionsController.SetupAzureOmsWorkspaceEventLog(settings.ItemId.Value, newWorkspace.GroupName, newWorkspace.Name, "CYNEDEX Autopilot", true);
                }

                if (!string.IsNullOrEmpty(settings[WinAgentSettingsKey.SetupBelnetiaSiteId].StringValue))
                {
                    settings[WinAgentSettingsKey.SetupBelnetiaKey].StringValue =
                        Singleton<BelnetiaController>.Inst.GetBelnetiaGSMSite(Singleton<WindowsAgentDataProvider>.Inst.GetPackageIdByItemId(settings.ItemId.Value), settings[WinAgentSettingsKey.SetupBelnetiaSiteId].StringValue).AccountKeyCode;
                }
            }

            WinAgentSettings parentRecord = null;
            // Base-type settings never inherit from their ParentId; the parent is loaded through
            // GetWinAgentSettings, so it arrives already merged with its own parent.
            if (settings.ParentId.HasValue && settings.Type != WinAgentSettingsType.Base)
            {
                parentRecord = GetWinAgentSettings(settings.ParentId.Value);
            }

            // Item-scoped settings without a parent fall back to the global default.
            if (parentRecord == null && settings.ItemId.HasValue)
            {
                parentRecord = Singleton<WindowsAgentDataProvider>.Inst.GetWinAgentSettingsDefault();
            }

            settings.ApplyParentForSaving(parentRecord);

            return Singleton<WindowsAgentDataProvider>.Inst.CreateOrUpdateWinAgentSettings(settings);
        }

        public static DataTable GetWinAgentSettingsDataSource(int? itemId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetWinAgentSettingsDataSource(itemId);
        }
        
        public static void DeleteWinAgentSettings(int id)
        {
            Singleton<WindowsAgentDataProvider>.Inst.DeleteWinAgentSettings(id);
        }

        public static void ResetWinAgentSettings(int itemId, int settingId)
        {
            Singleton<WindowsAgentDataProvider>.Inst.ResetWinAgentSettings(itemId, settingId);
        }

        public static void SetDeviceWinAgentSettings(int deviceId, int? settingId)
        {
            Singleton<WindowsAgentDataProvider>.Inst.SetDeviceWinAgentSettings(deviceId, settingId);
        }

        /// <summary>
        /// Resolves the effective agent settings for a device from its item, its assigned setting
        /// id and its stored device type; an unknown GUID throws when the device is read.
        /// </summary>
        public static WinAgentSettings GetWinAgentSettingsByDeviceGuid(Guid deviceGuid)
        {
            var device = GetDevice(deviceGuid, false);
            return _windowsAgentService.GetWinAgentSettingsBySettingId(device.ItemID, device.SettingId, device.DeviceType);
        }

        /// <summary>
        /// Same as GetWinAgentSettingsByDeviceGuid, but uses the device type given by the caller
        /// instead of the stored one.
        /// </summary>
        public static WinAgentSettings GetWinAgentSettingsByDeviceGuidType(Guid deviceGuid, DeviceType deviceType)
        {
            var device = GetDevice(deviceGuid, false);
            return _windowsAgentService.GetWinAgentSettingsBySettingId(device.ItemID, device.SettingId, deviceType);
        }

        [Obsolete]
        public static WinAgentSettings GetWinAgentSettingsByItemId(int itemId, DeviceType deviceType)
        {
            return _windowsAgentService.GetWinAgentSettingsBySettingId(itemId, null, deviceType);
        }
        
        /// <summary>
        /// Returns organization device settings for a setting id, including the item's drive
        /// mapping provider. Errors are logged under a new task, inside a wrapper that ignores
        /// failures of the logging itself, so the original exception is always rethrown.
        /// </summary>
        public static OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, int? settingId, DeviceType deviceType)
        {
            try
            {
                return _windowsAgentService.GetWinAgentSettingsBySettingId(itemId, settingId, deviceType)
                    .GetOrgDeviceSettings(Singleton<WindowsAgentDataProvider>.Inst
                        .GetDriveMappingProvider(itemId));
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "GetOrganizationDeviceSettingsBySettingId");
                try
                {
                    try
                    {
                        TaskManager.Write($"ItemId: {itemId}, SettingId: {settingId}, DeviceType: {deviceType}");
                        TaskManager.WriteError(ex);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                finally
                {
                    TaskManager.CompleteTask();
                }
                throw;
            }
        }

        /// <summary>
        /// Resolves the account by name, then uses the item-level settings with no setting id.
        /// </summary>
        [Obsolete]
        public static OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin(DeviceType deviceType, string login)
        {
            var acc = ExchangeServerController.GetSharedFoldersUserByAccountName(login);
            return GetWinAgentSettingsByItemId(acc.ItemID, deviceType)
                .GetOrgDeviceSettings(Singleton<WindowsAgentDataProvider>.Inst.GetDriveMappingProvider(acc.ItemID));
        }

        /// <summary>
        /// Returns device settings for the device's own organization, then lets
        /// SetUserDeviceSettings replace the drive mapping and remote app folder values with those
        /// of the current user's organization when that is a different item.
        /// </summary>
        public static OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid(Guid deviceGuid)
        {
            var res = GetWinAgentSettingsByDeviceGuid(deviceGuid).GetOrgDeviceSettings(Singleton<WindowsAgentDataProvider>.Inst.GetDriveMappingProvider(deviceGuid));
            SetUserDeviceSettings(deviceGuid, res);
            return res;
        }

        /// <summary>
        /// Copies DriveMappingEnabled, DriveMappingProvider, RemoteAppFolderEnabled and
        /// RemoteAppFolderName from the current user's organization settings when the device's
        /// current user belongs to a different item than the device. No current user, no account,
        /// or the same item leaves the settings unchanged. Errors are logged, and the device's own
        /// values remain.
        /// </summary>
        private static void SetUserDeviceSettings(Guid deviceGuid, OrganizationDeviceSettings settings)
        {
            try
            {
                var device = GetDevice(deviceGuid, false);
                if (device.CurrentUserId <= 0)
                {
                    return;
                }
                var account = ExchangeServerController.GetAccountById(device.CurrentUserId);
                if (account == null || account.ItemId == device.ItemID)
                {
                    return;
                }
                var userSettings = _windowsAgentService.GetWinAgentSettingsBySettingId(account.ItemId, null,
                    device.DeviceType).GetOrgDeviceSettings(
                    Singleton<WindowsAgentDataProvider>.Inst.GetDriveMappingProvider(account.ItemId));
                settings.DriveMappingEnabled = userSettings.DriveMappingEnabled;
                settings.DriveMappingProvider = userSettings.DriveMappingProvider;
                settings.RemoteAppFolderEnabled = userSettings.RemoteAppFolderEnabled;
                settings.RemoteAppFolderName = userSettings.RemoteAppFolderName;
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, "Can't get User Device Settings");
            }
        }

        /// <summary>
        /// Returns two installer descriptions, for the clients named in ProgramName, built from the
        /// device's effective agent settings. Installer "{0}" is a format placeholder, StringValue
        /// holds the URL setting's value, PChecker holds the enabled flag (false when unset), and
        /// PEnabled holds whether the user may change it. Both use the "/VERYSILENT" parameter.
        /// </summary>
        public static List<AppEntity> GetInstallersByDeviceGuid(Guid deviceGuid)
        {
            var result = new List<AppEntity>();
            var wingAgentSettings = GetWinAgentSettingsByDeviceGuid(deviceGuid);
            result.Add(new AppEntity
            {
                Name = wingAgentSettings[WinAgentSettingsKey.TsPrinterUrl].Key,
                Value = null,
                Enabled = null,
                IntValue = null,
                StringValue = wingAgentSettings[WinAgentSettingsKey.TsPrinterUrl].Value,
                BoolValue = null,
                Installer = "{0}",
                ParentChecker = 0,
                Parameters = "/VERYSILENT",
                ProgramName = "TSPrint Client",
                PName = wingAgentSettings[WinAgentSettingsKey.TsPrintEnabled].Key,
                PChecker = wingAgentSettings[WinAgentSettingsKey.TsPrintEnabled].BoolValue ?? false,
                PEnabled = wingAgentSettings[WinAgentSettingsKey.TsPrintEnabled].AllowUserControl,
            });
            result.Add(new AppEntity
            {
                Name = wingAgentSettings[WinAgentSettingsKey.TsScanUrl].Key,
                Value = null,
                Enabled = null,
                IntValue = null,
                StringValue = wingAgentSettings[WinAgentSettingsKey.TsScanUrl].Value,
                BoolValue = null,
                Installer = "{0}",
                ParentChecker = 0,
                Parameters = "/VERYSILENT",
                ProgramName = "TSScan Client",
                PName = wingAgentSettings[WinAgentSettingsKey.TsScanEnabled].Key,
                PChecker = wingAgentSettings[WinAgentSettingsKey.TsScanEnabled].BoolValue ?? false,
                PEnabled = wingAgentSettings[WinAgentSettingsKey.TsScanEnabled].AllowUserControl
            });

            return result;
        }

        public static void SetUpdateInProcess(Guid guid, bool value)
        {
            Singleton<WindowsAgentDataProvider>.Inst.SetUpdateInProcess(guid, value);
        }

        /// <summary>
        /// Mails a received log file as an attachment to the given user with the "WinAgentLogs"
        /// template. CC combines the template CC and the user's secondary email, with ';' turned
        /// into ',' and blanks dropped; for example, a CC of "x;y" and no secondary email gives
        /// "x,y". UserName and DeviceName placeholders are filled. A negative MailHelper result
        /// becomes a business error exception, with no retries or logging.
        /// </summary>
        public static void SendLogsEmail(Guid guid, int userId, string fileName, byte[] file)
        {
            var device = GetDevice(guid, false);
            var user = UserController.GetUser(userId);
            var isHtml = user.HtmlMail;
            var settings = UserController.GetMailTemplate(user.UserId, "WinAgentLogs");

            var subject = settings.Subject;
            var body = user.HtmlMail ? settings.HtmlBody : settings.TextBody;
            var priority = settings.Priority;
            var from = settings.From;
            var to = user.Email;
            var cc = string.Join(",", new[]
            {
                settings.CC,
                user.SecondaryEmail
            }
            .Where(o => o != null)
            .Select(o => o.Replace(";", ",").Trim())
            .Where(o => o != ""));
            var hashTable = new TemplateHashtable
            {
                {"UserName", user.FirstName},
                {"DeviceName", device.Name}
            };
            subject = PackageController.EvaluateTemplate(subject, hashTable);
            body = PackageController.EvaluateTemplate(body, hashTable);

            var attachments = new[] { new Attachment(new MemoryStream(file), fileName) };

            var result = MailHelper.SendMessage(from, to, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(userId), priority, isHtml, attachments, settings.AipLabelId);
            if (result < 0)
            {
                throw BusinessErrorCodes.Throw(result, throwExcetion: false);
            }
        }

        /// <summary>
        /// The IoT hub instance is chosen by the connection string configured for the device.
        /// </summary>
        public static void RemoveDeviceFromAzureIoTHub(Guid deviceGuid)
        {
            var device = GetDevice(deviceGuid, false);
            Singleton<AzureIoTHub>.Inst[Singleton<WindowsAgentDataProvider>.Inst.GetAzureIotConnectionString(device.ID)].RemoveDevice(device);
        }

        /// <summary>
        /// Reads a device's telemetry from its IoT hub, sorted by date, and inserts synthetic
        /// points at gaps. When there are more than two samples, every gap of 15 minutes or more
        /// gets two extra points, 5 minutes after the earlier sample and 5 minutes before the later
        /// one. Their CPU, memory, paging file use and network traffic are 0, while totals, drive
        /// values and location are copied from the earlier sample. Example: samples at 10:00 and
        /// 10:40 get zero points at 10:05 and 10:35. Errors are logged and rethrown.
        /// </summary>
        public static TelemetryInfo[] GetTelemetry(int deviceId, DateTime dateStart, DateTime dateEnd)
        {
            try
            {
                var device = GetDevice(deviceId, false);
                var data = Singleton<AzureIoTHub>.Inst[Singleton<WindowsAgentDataProvider>.Inst.GetAzureIotConnectionString(device.ID)].GetTelemetry(device.IoTName, dateStart, dateEnd)
                    .OrderBy(o => o.Date).ToArray();
                var additionalData = new List<TelemetryInfo>();
                if (data.Length > 2)
                {
                    var step = TimeSpan.FromMinutes(15);
                    var halfStep = TimeSpan.FromMinutes(5);
                    for (var i = 0; i < data.Length - 1; i++)
                    {
                        var o = data[i];
                        var n = data[i + 1];
                        if (n.Date - o.Date >= step)
                        {
                            additionalData.Add(new TelemetryInfo // to be displayed only
                            {
                                Date = o.Date + halfStep,
                                Cpu = o.Cpu.Select(d => new TelemetryInfo.CpuInfo { Name = d.Name, PercentUssage = 0 }).ToArray(),
                                Drive = o.Drive.Select(d => new TelemetryInfo.DriveInfo { Name = d.Name, InUseMb = d.InUseMb, TotalMb = d.TotalMb }).ToArray(),
                                Memory = new TelemetryInfo.MemoryInfo { InUseMb = 0, TotalMb = o.Memory.TotalMb },
                                Network = o.Network.Select(d => new TelemetryInfo.NetworkInfo { Name = d.Name, PercentUssage = 0, Bandwidth = d.Bandwidth, ReceivedBytesPerSec = 0, SentBytesPerSec = 0 }).ToArray(),
                                PagingFile = new TelemetryInfo.MemoryInfo { InUseMb = 0, TotalMb = o.PagingFile?.TotalMb ?? o.Memory.TotalMb },
                                Location = o.Location
                            });
                            additionalData.Add(new TelemetryInfo // the final display point
                            {
                                Date = n.Date - halfStep, // move this point closer to the next point
                                Cpu = o.Cpu.Select(d => new TelemetryInfo.CpuInfo { Name = d.Name, PercentUssage = 0 }).ToArray(),
                                Drive = o.Drive.Select(d => new TelemetryInfo.DriveInfo { Name = d.Name, InUseMb = d.InUseMb, TotalMb = d.TotalMb }).ToArray(),
                                Memory = new TelemetryInfo.MemoryInfo { InUseMb = 0, TotalMb = o.Memory.TotalMb },
                                Network = o.Network.Select(d => new TelemetryInfo.NetworkInfo { Name = d.Name, PercentUssage = 0, Bandwidth = d.Bandwidth, ReceivedBytesPerSec = 0, SentBytesPerSec = 0 }).ToArray(),
                                PagingFile = new TelemetryInfo.MemoryInfo { InUseMb = 0, TotalMb = o.PagingFile?.TotalMb ?? o.Memory.TotalMb },
                                Location = o.Location
                            });
                        }
                    }
                }
                // Union removes duplicates by TelemetryInfo equality, and the result is re-sorted
                // so synthetic points sit between their neighbours.
                return data.Union(additionalData).OrderBy(o => o.Date).ToArray();
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("WINDOWS_AGENT", "GetTelemetry");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Refreshes each device's stored Intune compliance status from the organization's Azure AD
        /// device list, one item at a time. Items without a usable Microsoft Online service have
        /// all devices set to NotManaged. Devices are matched where DisplayName equals the device
        /// Name, first match winning; no match or an unknown IsCompliant means NotManaged,
        /// otherwise Compliant or NonCompliant. Only changed statuses are written. An exception for
        /// one item is logged as a warning, and the next item continues.
        /// </summary>
        public static void UpdateIntuneCompliantStatuses()
        {
            TaskManager.Write("UpdateIntuneCompliantStatuses - started...");
            var itemIds = Singleton<WindowsAgentDataProvider>.Inst.GetDeviceItemIds();
            foreach (var itemId in itemIds)
            {
                try
                {
                    TaskManager.Write($"Starting UpdateIntuneCompliantStatuses for ItemId={itemId}");

                    OrganizationO365Settings settings;
                    MicrosoftOnlineServices mosService;

                    try
                    {
                        // An error while creating the service is logged and treated the same as an
                        // unconfigured service.
                        settings = AzureSubscriptionsController.CreateMicrosoftOnlineService(itemId, out mosService);
                    }
                    catch (Exception ex)
                    {
                        settings = null;
                        mosService = null;

                        TaskManager.Write(ex.Message);
                    }

                    if (settings == null || mosService == null)
                    {
                        TaskManager.Write($"MOS is not configured for itemId={itemId}");
                        Singleton<WindowsAgentDataProvider>.Inst.SetIntuneCompliantStatusByItemId(itemId,IntuneCompliantStatus.NotManaged);
                        continue;
                    }

                    var aadDevices = mosService.GetAllDevices(settings);

                    TaskManager.Write($"AAD Devices count: {aadDevices?.Length}");
                    
                    // Null filter and sort arguments are passed through to the provider unchanged.
                    var devicesPaged = GetDevicesPaged(itemId, null, null, null, 0, int.MaxValue, false);
                    TaskManager.Write($"Org Devices count: {devicesPaged?.Items?.Length}");

                    foreach (var device in devicesPaged.Items)
                    {
                        var aadDevice = aadDevices.FirstOrDefault(o=>o.DisplayName == device.Name); 
                        var intuneCompliantStatus = (aadDevice?.IsCompliant == null) ? 
                                IntuneCompliantStatus.NotManaged : 
                                aadDevice.IsCompliant.Value ? 
                                    IntuneCompliantStatus.Compliant : 
                                    IntuneCompliantStatus.NonCompliant;
                        if (intuneCompliantStatus != device.IntuneCompliantStatus)
                        {
                            TaskManager.Write($"DeviceId= {device.ID}, IntuneCompliantStatus = {intuneCompliantStatus}");
                            Singleton<WindowsAgentDataProvider>.Inst.SetIntuneCompliantStatus(device.ID, intuneCompliantStatus);
                        }
                    }
                }
                catch (Exception e)
                {
                    TaskManager.WriteWarning(e.ToString());
                }
                TaskManager.Write($"End UpdateIntuneCompliantStatuses for ItemId={itemId}");
            }
            TaskManager.Write("UpdateIntuneCompliantStatuses - finished...");
        }

        public static bool IsRemoteAdUser(int accountId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.IsRemoteAdUser(accountId);
        }

        public static DeviceInfo[] GetDevicesByAccountId(int accountId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetDevicesInfoByAccountId(accountId).ToArray();
        }
    }
}
