/*
 * Pulls two kinds of settings from the server API and applies them to the local machine. One kind
 * is per-device and the other is per-organization. ResetOrgAndDeviceSettings runs both passes in
 * turn. The per-device pass also syncs per-SID migration state in the registry and pushes service
 * settings to command runners. The organization pass stores flags in the shared DeviceSettings
 * store, then writes registry values and calls one service after another, keeping the fetched
 * result in a cache that OrgSettings and GetOrgSettings return. Both caches are cleared at the
 * start of their reset pass, so each reset refetches from the API.
 */
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.CommandRunners;
using TalleRex.Desktop.Agent.Common.Service.Model;
using TalleRex.Desktop.Agent.Common.Service.Services.Intall;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using Newtonsoft.Json;
using System;
using DeviceSettings = TalleRex.Desktop.Agent.Common.Service.Setting.DeviceSettings;
using AzureAdMigrationStatus = TalleRex.EnterpriseServer.Base.WindowsAgent.AzureAdMigrationStatus;
using TalleRex.Desktop.Agent.Common.Service.Services.Diagnostics;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Process-wide holder of the cached server settings, reached through
    /// Singleton&lt;SystemSettingsService&gt;.Inst; the private constructor keeps outside code from
    /// creating another instance with new.
    /// </summary>
    public class SystemSettingsService : Singleton<SystemSettingsService>
    {
        public const string MrxDavParametersRegistryPath = @"SYSTEM\\CurrentControlSet\\Services\\MRxDAV\\Parameters";
        public const string UploadTimeoutRegistryName = "FsCtlRequestTimeoutInSec";
        public const string FileSizeLimitRegistryName = "FileSizeLimitInBytes";
        public const string AuthForwardServerListRegistryName = "AuthForwardServerList";

        /// <summary>
        /// Cached per-device settings from the API. GetIndividualDeviceSetting fills it on first
        /// use, and only ResetIndividualDeviceSettings clears it.
        /// </summary>
        TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings _individualDeviceSettings = null;
        private OrganizationDeviceSettings _orgSettings;
        /// <summary>
        /// Taken only by GetOrgSettings, so that two threads reading an empty cache do not both
        /// fetch from the API.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// Lazy accessor. The first read, or the first read after a reset leaves the cache empty,
        /// goes through GetOrgSettings and can therefore throw if the API call fails.
        /// </summary>
        public OrganizationDeviceSettings OrgSettings => _orgSettings ?? (_orgSettings = GetOrgSettings());
        private SystemSettingsService()
        {
        }

        /// <summary>
        /// Runs the per-device pass first, then the organization pass. Each pass logs and swallows
        /// errors from its own body, so a failure in the first does not stop the second. The
        /// access-model lookup in the per-device pass runs before its try block.
        /// </summary>
        public void ResetOrgAndDeviceSettings()
        {
            ResetIndividualDeviceSettings();
            ResetOrgDeviceSettings();
        }

        /// <summary>
        /// Refetches per-device settings, then applies them in this order: install flag, global
        /// migration status, per-SID migration cleanup, the AzureIoT toggle and the three command
        /// runners. The first exception stops all remaining steps.
        /// </summary>
        private void ResetIndividualDeviceSettings()
        {
            var accessModel = Singleton<SystemApiService>.Inst.GetAgentAccessModel();
            try
            {
                Log.Info("ResetIndividualDeviceSettings - Get DeviceSettings from api");
                // Clearing the cache first forces GetIndividualDeviceSetting to call the API. If
                // that call throws, the field stays null and the next call tries again.
                _individualDeviceSettings = null;
                var deviceSettings = GetIndividualDeviceSetting(accessModel);

                // Stored as text. When InstallO365 is null, the null-conditional call stores null
                // rather than a string.
                Singleton<DeviceSettings>.Inst[DeviceSettingKeys.InstallO365] = deviceSettings.InstallO365?.ToString();

                // The global status is written before the per-SID loop, so it reflects the server
                // even when handling a SID fails later.
                MigrationRegistry.SetGlobalStatus(deviceSettings.AzureAdMigrationStatus.ToString());

                // The statuses are compared as strings because the server value and the local
                // registry values are both stored as text. When the server reports Disabled, the
                // tenant-wide migration counts as finished, and all per-SID state below is flushed
                // and removed.
                bool serverSaysTenantMigrationDone = deviceSettings.AzureAdMigrationStatus.ToString() == AzureAdMigrationStatus.Disabled.ToString();

                var migrationSids = MigrationRegistry.GetAllMigrationSids();
                // Each SID takes the first matching branch and nothing more. If the tenant is
                // done, it uploads any pending status and deletes the SID. Otherwise a pending
                // status is uploaded. Failing that, a local status other than Started is
                // overwritten with the server's. Last, a Started SID is removed when the server
                // says Enabled.
                foreach (var sid in migrationSids)
                {
                    if (serverSaysTenantMigrationDone)
                    {
                        // The upload here is best effort. A failure is only a warning, and
                        // DeleteAll on the next step removes the SID, pending value included, in
                        // either case.
                        var pendingStatus = MigrationRegistry.GetStatusPending(sid);
                        if (pendingStatus != null)
                        {
                            try
                            {
                                Singleton<SystemApiService>.Inst.UploadString(accessModel, accessModel.ApiUrl + "/api/v2/device/SetAzureAdMigrationStatus", pendingStatus);
                            }
                            catch (Exception ex)
                            {
                                Log.Warn(ex, $"ResetIndividualDeviceSettings - Failed to upload pending status for SID {sid} before cleanup");
                            }
                        }
                        MigrationRegistry.DeleteAll(sid);
                        continue;
                    }

                    var pending = MigrationRegistry.GetStatusPending(sid);
                    if (pending != null)
                    {
                        try
                        {
                            Singleton<SystemApiService>.Inst.UploadString(accessModel, accessModel.ApiUrl + "/api/v2/device/SetAzureAdMigrationStatus", pending);
                            // The pending value is cleared only after the upload returns. A failed
                            // upload leaves it in place, so the next reset tries again.
                            MigrationRegistry.SetStatusPending(sid, null);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, $"ResetIndividualDeviceSettings - Failed to upload AzureAdMigrationStatusPending for SID {sid}");
                        }
                        // A SID that had a pending status skips the status sync on this pass,
                        // whether or not the upload succeeded.
                        continue;
                    }

                    var localStatus = MigrationRegistry.GetStatus(sid);
                    // A missing local status is null, which never equals "Started", so the SID
                    // takes the server's status. For example, local null with server Enabled
                    // stores "Enabled".
                    if (localStatus != AzureAdMigrationStatus.Started.ToString())
                    {
                        MigrationRegistry.SetStatus(sid, deviceSettings.AzureAdMigrationStatus.ToString());
                        continue;
                    }

                    // Only Started reaches this point, so the first test always holds and only the
                    // server value decides. Started with server Enabled deletes the SID; any other
                    // server value leaves it as it is.
                    if (localStatus == AzureAdMigrationStatus.Started.ToString()
                        && deviceSettings.AzureAdMigrationStatus.ToString() == AzureAdMigrationStatus.Enabled.ToString())
                    {
                        Log.Info($"ResetIndividualDeviceSettings - SID {sid}: server says Enabled but local is Started — admin reset detected. Cleaning up per-SID context.");
                        MigrationRegistry.DeleteAll(sid);
                    }
                }

                // Acts only when the server value differs from the stored one. Example: stored
                // false and server true stores true and calls Stop. The reverse stores false and
                // calls Restart. Equal values touch neither the store nor the service.
                if (deviceSettings.AzureIotDisabled != DeviceSettingsHelper.Get<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.AzureIotDisabled))
                {
                    DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.AzureIotDisabled, deviceSettings.AzureIotDisabled);
                    Log.Info($"AzureIoT is changed. New value: {deviceSettings.AzureIotDisabled}. Stopping AzureIoTService...");
                    if (!deviceSettings.AzureIotDisabled)
                    {
                        Singleton<AzureIoTService>.Inst.Restart();
                    }
                    else
                    {
                        Singleton<AzureIoTService>.Inst.Stop();
                    }
                }


                // AD sync settings are pushed on every reset, changed or not, with the credentials
                // taken straight from the server response.
                var commonRunner = new SetAdSyncSettingsCommandRunner();
                commonRunner.Execute(new SetAdSyncSettingsCommand()
                {
                    IsEnabled = deviceSettings.AdEnabled,
                    IsLdapsEnabled = deviceSettings.AdLdapsEnabled,
                    Login = deviceSettings.AdLogin,
                    Password = deviceSettings.AdPass,
                    SyncPasswords = deviceSettings.AdSyncPass
                });


                //veeam
                var setVeeamSettingsCommandRunner = new SetVeeamSettingsCommandRunner();
                // The connection string is built from the whole device-settings object by
                // VeeamSyncService rather than read from a single field.
                setVeeamSettingsCommandRunner.Execute(new SetVeeamSettingsCommand()
                {
                    ConnectionString = VeeamSyncService.GetVeeamConnectionString(deviceSettings)
                });

                //veeamO365
                var setVeeamO365SettingsCommandRunner = new SetVeeamO365SettingsCommandRunner();
                // URL, login and password go to the runner as the server sent them; no check is
                // made here for null or empty values.
                setVeeamO365SettingsCommandRunner.Execute(new SetVeeamO365SettingsCommand()
                {
                    Url = deviceSettings.VeeamO365ApiUrl,
                    Login = deviceSettings.VeeamO365ApiLogin,
                    Password = deviceSettings.VeeamO365ApiPass
                });

                Log.Info("DeviceSettings applied");
            }
            catch (Exception e)
            {
                // Logged under the method name. Steps after the one that threw are not run on this
                // pass.
                Log.Error(e, nameof(ResetIndividualDeviceSettings));
            }
        }

        /// <summary>
        /// All eight values are stored first, whatever their flags. Only then is each timeout
        /// applied to the OS, and only when its Enabled flag is true and its value is present.
        /// Turning a flag off stores false but does not revert the OS timeout here.
        /// </summary>
        private void SetPowerManagementSettings(OrganizationDeviceSettings settings)
        {
            DeviceSettingsHelper.Set<int?>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.PowerManagementSleepTimeout, settings.PowerManagementSleepTimeout);
            DeviceSettingsHelper.Set<int?>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.PowerManagementSleepTimeoutDCPower, settings.PowerManagementSleepTimeoutDCPower);
            DeviceSettingsHelper.Set<int?>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.PowerManagementDisplayTimeout, settings.PowerManagementDisplayTimeout);
            DeviceSettingsHelper.Set<int?>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.PowerManagementDisplayTimeoutDCPower, settings.PowerManagementDisplayTimeoutDCPower);

            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.PowerManagementSleepTimeoutEnabled, settings.PowerManagementSleepTimeoutEnabled);
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.PowerManagementSleepTimeoutDCPowerEnabled, settings.PowerManagementSleepTimeoutDCPowerEnabled);
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.PowerManagementDisplayTimeoutEnabled, settings.PowerManagementDisplayTimeoutEnabled);
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.PowerManagementDisplayTimeoutDCPowerEnabled, settings.PowerManagementDisplayTimeoutDCPowerEnabled);

            // The second argument to PowerManagementService is true for the plain keys and false
            // for the DCPower keys. Example: SleepTimeoutEnabled true with SleepTimeout 15 calls
            // SetSleepTimeout(15, true); SleepTimeout null calls nothing.
            if (settings.PowerManagementSleepTimeoutEnabled)
            {
                if (settings.PowerManagementSleepTimeout.HasValue)
                {
                    Singleton<PowerManagementService>.Inst.SetSleepTimeout(settings.PowerManagementSleepTimeout.Value, true);
                }
            }

            if (settings.PowerManagementSleepTimeoutDCPowerEnabled)
            {
                if (settings.PowerManagementSleepTimeoutDCPower.HasValue)
                {
                    Singleton<PowerManagementService>.Inst.SetSleepTimeout(settings.PowerManagementSleepTimeoutDCPower.Value, false);
                }
            }

            if (settings.PowerManagementDisplayTimeoutEnabled)
            {
                if (settings.PowerManagementDisplayTimeout.HasValue)
                {
                    Singleton<PowerManagementService>.Inst.SetDisplayTimeout(settings.PowerManagementDisplayTimeout.Value, true);
                }
            }

            if (settings.PowerManagementDisplayTimeoutDCPowerEnabled)
            {
                if (settings.PowerManagementDisplayTimeoutDCPower.HasValue)
                {
                    Singleton<PowerManagementService>.Inst.SetDisplayTimeout(settings.PowerManagementDisplayTimeoutDCPower.Value, false);
                }
            }
        }

        /// <summary>
        /// Copies organization flags and values into the DeviceSettings store without applying
        /// them; other services read them from there. The calls without a type argument infer it
        /// from the property's type.
        /// </summary>
        private void SetDeviceSettings(OrganizationDeviceSettings settings)
        {
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.AutoUpdateEnabled, settings.AutoUpdateEnabled);
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.EmailSignatureEnabled, settings.EmailSignatureEnabled);
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.DisableOutlookRoamingSignature, settings.DisableOutlookRoamingSignature);
            DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.EmailSignaturePrefix, settings.EmailSignaturePrefix);
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.DriveMappingEnabled, settings.DriveMappingEnabled);
            DeviceSettingsHelper.Set<string[]>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.DriveMappingProvider, settings.DriveMappingProvider);
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.RemoteAppEnabled, settings.RemoteAppFolderEnabled);
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.ScreenConnectEnabled, settings.ScreenConnectIntegrationEnabled);
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.LogAnalyticsEnabled, settings.LogAnalyticsIntegrationEnabled);
            DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.LogAnalyticsWorkspaceId, settings.LogAnalyticsWorkspaceId);
            DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.LogAnalyticsPrimaryKey, settings.LogAnalyticsPrimaryKey);
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WarrantyInfoEnabled, settings.WarrantyInfoEnabled);
            DeviceSettingsHelper.Set(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.GeolocationEnabled, settings.GeolocationEnabled);
            DeviceSettingsHelper.Set(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.TelemetryEnabled, settings.TelemetryEnabled);
            DeviceSettingsHelper.Set(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.TelemetryBatchSize, settings.TelemetryBatchSize);
            DeviceSettingsHelper.Set(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.AutomaticallyDetectSettings, settings.AutomaticallyDetectSettings);
        }

        /// <summary>
        /// MaxUploadSize is multiplied by 1,000,000 before use. For example, 50 becomes 50,000,000,
        /// which is stored as the text "50000000" and written as a DWORD to the WebClient
        /// parameters key. Zero or a negative value changes neither.
        /// </summary>
        private void SetMaxUploadSize(OrganizationDeviceSettings settings)
        {
            if (settings.MaxUploadSize > 0)
            {
                var bytesMaxUploadSize = settings.MaxUploadSize * 1000000;
                Singleton<DeviceSettings>.Inst[DeviceSettingKeys.FileSizeLimitInBytes] = bytesMaxUploadSize.ToString();
                Singleton<RegistryService>.Inst.SetHklmKey(
                    @"SYSTEM\CurrentControlSet\Services\WebClient\Parameters",
                    FileSizeLimitRegistryName,
                    bytesMaxUploadSize,
                    Microsoft.Win32.RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// The timeout is written unchanged as a DWORD under the MrxDAV parameters path. Zero or
        /// less leaves the registry as it is.
        /// </summary>
        private void SetUploadTime(OrganizationDeviceSettings settings)
        {
            if (settings.UploadTimeout > 0)
            {
                Singleton<RegistryService>.Inst.SetHklmKey(
                    MrxDavParametersRegistryPath,
                    UploadTimeoutRegistryName,
                    settings.UploadTimeout,
                    Microsoft.Win32.RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// The drive-mapping provider list is written as a multi-string value. A null or empty list
        /// writes nothing, so an earlier value stays in the registry.
        /// </summary>
        private void SetAuthForwardServerList(OrganizationDeviceSettings settings)
        {
            if (settings.DriveMappingProvider != null && settings.DriveMappingProvider.Length != 0)
            {
                Singleton<RegistryService>.Inst.SetHklmKey(
                    @"SYSTEM\CurrentControlSet\Services\WebClient\Parameters",
                    AuthForwardServerListRegistryName,
                    settings.DriveMappingProvider,
                    Microsoft.Win32.RegistryValueKind.MultiString);
            }
        }

        /// <summary>
        /// Calls MicrosoftDefenderService only when deployment is enabled, so DeployEnabled is
        /// always true in the object passed. When it is disabled, nothing here calls the Defender
        /// service.
        /// </summary>
        private void SetMicrosoftDefender(OrganizationDeviceSettings settings)
        {
            if (settings.MicrosoftDefenderDeployEnabled)
            {
                Singleton<MicrosoftDefenderService>.Inst.SetMicrosoftDefenderSettings(new MicrosoftDefenderSettings()
                {
                    DeployEnabled = settings.MicrosoftDefenderDeployEnabled,
                    OnboardingRecord = settings.MicrosoftDefenderDeployKey,
                    AllowSampleCollections = settings.MicrosoftDefenderAllowSampleCollections
                });
            }
        }

        private void ResetOrgDeviceSettings()
        {
            // Because the overload clears _orgSettings before calling the delegate, GetOrgSettings
            // misses its cache and fetches from the API.
            ResetOrgDeviceSettings(() => GetOrgSettings());
        }

        /// <summary>
        /// Public entry that takes the settings from a caller-supplied provider instead of always
        /// calling the API. Every step runs in the order below. A step that throws skips all steps
        /// after it.
        /// </summary>
        public void ResetOrgDeviceSettings(Func<OrganizationDeviceSettings> deviceSettings)
        {
            Log.Info("ResetOrgDeviceSettings - Applying organization device settings...");
            try
            {
                // Cleared before the provider runs. A provider that throws or returns null leaves
                // the cache empty, and the next OrgSettings read fetches from the API.
                _orgSettings = null;
                // Runs before the provider, so the ScreenConnect cache is reset even when fetching
                // settings fails.
                Singleton<ScreenConnectService>.Inst.ResetCache();

                // Storing the result in the cache lets OrgSettings hand later readers the same
                // object that is being applied.
                var settings = _orgSettings = deviceSettings();
                if (settings == null)
                {
                    Log.Error("Org Device Settings is null...");
                    return;
                }

                // Сохраняем настройки
                SetDeviceSettings(settings);

                // Применяем настройки электропитания
                SetPowerManagementSettings(settings);

                // Настройка максимального размера вложения, может быть изменено отдельной настройкой
                SetMaxUploadSize(settings);

                // Тайм аут для аплоуда данных
                SetUploadTime(settings);

                // AuthForwardServerList
                SetAuthForwardServerList(settings);

                // Применяем или удаляем настройки клиента WsusServer
                Singleton<WindowsUpdateService>.Inst.SetWsusServer(settings.WsusServerEnabled, settings.WsusServerUrl,
                    settings.WsusServerTargetGroup, settings.WsusServerCertSerialNumber);

                // Применяем или удаляем настройки Windows обновлений
                Singleton<WindowsUpdateService>.Inst.SetWindowsUpdateSettings(settings.WindowsUpdateSettings);

                // Проверяем и удаляем настройки харденига
                ApplySecurityHardeningSettings(settings.SecurityHardening);

                // MicrosoftDefender
                SetMicrosoftDefender(settings);

                //LocalUsers
                Singleton<LocalUsersService>.Inst.ApplyDeviceLocalAdminSetting(settings);

                //Cleanup
                Singleton<WindowsCleanupService>.Inst.SetCleanupSettings(settings.CleanupSettings);

                //WingetSettings
                Singleton<ApplicationsUpdateService>.Inst.SetWingetSettings(settings.WingetSettings);

                //Firewall
                Singleton<FirewallService>.Inst.SetFirewall(settings.FirewallSettings);

                // DeviceDexMonitor
                Singleton<DeviceDexMonitorService>.Inst.ReloadRules();

                // Autopilot
                Singleton<WindowsAutopilotService>.Inst.Sync(settings);
                
            }
            catch (Exception e)
            {
                // A throw here leaves _orgSettings holding the new settings even though later
                // steps did not run.
                Log.Error(e, nameof(ResetOrgDeviceSettings));
            }
        }

        /// <summary>
        /// Compares the current value as text and chooses among three cases. Example with value 1:
        /// Enabled true writes 1 unless the key already reads "1". Enabled false with default 0
        /// writes 0 unless it already reads "0". Enabled false with no default deletes the key only
        /// when it reads "1".
        /// </summary>
        private void ProcessSecurityHardeningSettings(string name, bool? enabled, int value, int? defaultValue, string key, string subkey)
        {
            // A missing key gives null, which never matches, so an enabled setting always writes
            // when the key is absent.
            var systemValue = Singleton<RegistryService>.Inst.GetHklmKey(subkey, key, true)?.ToString();
            Log.Info($"ApplySecurityHardeningSettings - {name}:{enabled}, new value: {value}, default value: {defaultValue}, old value:{systemValue}.");
            // Only an explicit true counts as enabled. Both false and null take the revert path
            // below.
            if (enabled == true)
            {
                if (systemValue != value.ToString())
                {
                    Log.Info($"ApplySecurityHardeningSettings - SetHklmKey {subkey}\\{key}:{value}.");
                    Singleton<RegistryService>.Inst.SetHklmKey(subkey, key, value, true);
                }
            }
            else
            {
                // Example: UacAutomaticDeny has value 0 and default 3. When it is not enabled and
                // the key reads "0", 3 is written back.
                if (defaultValue != null)
                {
                    if (systemValue != defaultValue.ToString())
                    {
                        Log.Info($"ApplySecurityHardeningSettings - SetHklmKey {subkey}\\{key}:{defaultValue}.");
                        Singleton<RegistryService>.Inst.SetHklmKey(subkey, key, defaultValue, true);
                    }
                }
                else
                {
                    // The key is deleted only if it still holds the hardening value. A value set
                    // to anything else is left as it is.
                    if (systemValue == value.ToString())
                    {
                        Log.Info($"ApplySecurityHardeningSettings - DeleteHklmKey {subkey}\\{key}.");
                        Singleton<RegistryService>.Inst.DeleteHklmKey(subkey, key, true);
                    }
                }
            }
        }

        /// <summary>
        /// Applies each hardening entry on its own. A null settings object skips all of them,
        /// leaving registry values from earlier runs untouched.
        /// </summary>
        private void ApplySecurityHardeningSettings(OrganizationDeviceSettingsSecurityHardening settings)
        {
            Log.Info($"ApplySecurityHardeningSettings - start...");
            if (settings == null)
            {
                Log.Info("SecurityHardening is null");
                return;
            }

            // Wraps each entry in its own try/catch so that one failed registry access is logged
            // and the rest still run. The lambda takes subkey, key, value and default, and passes
            // them to ProcessSecurityHardeningSettings in that method's order.
            Action<string, bool?, string, string, int, int?> Process =
                (name, enabled, subkey, key, value, defaultValue) =>
                {
                    try
                    {
                        ProcessSecurityHardeningSettings(name, enabled, value, defaultValue, key, subkey);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "ApplySecurityHardeningSettings - " + name);
                    }
                };

            //1) включить или выключить настройку Lsa Protection [1]
            Process("LsaProtection", settings.LsaProtection, @"SYSTEM\CurrentControlSet\Control\Lsa", "RunAsPPL", 1, null);

            //2) включить или выключить настройку UAC Automatically Defy change, в некоторых случаях ломает AutoCad и Microsoft  Defender
            Process("UacAutomaticDeny"                      , settings.UacAutomaticDeny                     , @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "ConsentPromptBehaviorUser"                   , 0, 3);
            // Every row that follows passes its name, its flag, its registry subkey, its value
            // name, the value to enforce when enabled, and the value to restore when disabled. A
            // null in the last column means delete the key on disable.
            Process("AdditionalAuth"                        , settings.AdditionalAuth                       , @"SOFTWARE\Policies\Microsoft\FVE", "UseAdvancedStartup"                   , 1, null);
            Process("DontExecuteAutorun"                    , settings.DontExecuteAutorun                   , @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer", "NoAutorun"                   , 1, null);
            Process("SetLanNtlmV2"                          , settings.SetLanNtlmV2                         , @"SYSTEM\CurrentControlSet\Control\Lsa", "LmCompatibilityLevel"                   , 5, null);
            Process("DisableAnonymousShares"                , settings.DisableAnonymousShares               , @"SYSTEM\CurrentControlSet\Control\Lsa", "RestrictAnonymous"             , 1, 0);
            Process("DisableNetworkBridge"                  , settings.DisableNetworkBridge                 , @"SOFTWARE\Policies\Microsoft\Windows\Network Connections", "NC_AllowNetBridge_NLA"                   , 0, null);
            Process("EnableAdminPassManagement"             , settings.EnableAdminPassManagement            , @"SOFTWARE\Policies\Microsoft Services\AdmPwd", "AdmPwdEnabled"                   , 1, null);
            Process("DisableLocalPasswordStorage"           , settings.DisableLocalPasswordStorage          , @"SYSTEM\CurrentControlSet\Control\Lsa", "DisableDomainCreds"   , 1, 0);
            Process("MsNetworkClientSignCommunications"     , settings.MsNetworkClientSignCommunications    , @"SYSTEM\CurrentControlSet\Services\LanmanWorkstation\Parameters"     , "RequireSecuritySignature", 1, 0);
            Process("UacLocalAccountRestrictions"           , settings.UacLocalAccountRestrictions          , @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System"     , "LocalAccountTokenFilterPolicy"    , 0, null);
            Process("ProhibitInternetConnectionSharing"     , settings.ProhibitInternetConnectionSharing    , @"SOFTWARE\Policies\Microsoft\Windows\Network Connections"     , "NC_ShowSharedAccessUI"   , 0, null);
            Process("DisableInvalidSignatureInstallations"  , settings.DisableInvalidSignatureInstallations , @"SOFTWARE\Policies\Microsoft\Internet Explorer\Download"     , "RunInvalidSignatures"    , 0, null);
            Process("DisableContinueRunningOnChromeClosed"  , settings.DisableContinueRunningOnChromeClosed , @"SOFTWARE\Policies\Google\Chrome"     , "BackgroundModeEnabled"   , 0, null);
            Process("DisableChromePasswordManager"          , settings.DisableChromePasswordManager         , @"SOFTWARE\Policies\Google\Chrome"     , "PasswordManagerEnabled"  , 0, null);
            Process("DisableInstallElevanted"               , settings.DisableInstallElevanted              , @"SOFTWARE\Policies\Microsoft\Windows\Installer"     , "AlwaysInstallElevated"   , 0, null);
            Process("DisableJsAdobeDc"                      , settings.DisableJsAdobeDc                     , @"SOFTWARE\Policies\Adobe\Adobe Acrobat\DC\FeatureLockDown"     , "bDisableJavaScript"      , 1, null);
            Process("DomainUserElevateNetworkLocation"      , settings.DomainUserElevateNetworkLocation     , @"SOFTWARE\Policies\Microsoft\Windows\Network Connections"      , "NC_StdDomainUserSetLocation", 1, null);
            Process("BlockChromeThirdPartyCookies"          , settings.BlockChromeThirdPartyCookies         , @"SOFTWARE\Policies\Google\Chrome"     , "BlockThirdPartyCookies"  , 1, null);
            Process("ControlledFolderAccess"                , settings.ControlledFolderAccess               , @"Software\Policies\Microsoft\Windows Defender\Windows Defender Exploit Guard\Controlled Folder Access"      , "EnableControlledFolderAccess", 1, null);
            Process("DisableFlashAdobeReaderDc"             , settings.DisableFlashAdobeReaderDc            , @"SOFTWARE\Policies\Adobe\Acrobat Reader\DC\FeatureLockDown"     , "bEnableFlash", 0, null);
            Process("DisableJsAdobeReaderDc"                , settings.DisableJsAdobeReaderDc               , @"SOFTWARE\Policies\Adobe\Acrobat Reader\DC\FeatureLockDown"     , "bDisableJavaScript"      , 1, null);
            Process("RemoteDesktopSecurityTls"              , settings.RemoteDesktopSecurityTls             , @"SYSTEM\CurrentControlSet\Control\Terminal Server\WinStations\RDP-Tcp"     , "SecurityLayer"           ,2                          , 1);
            // Value and default are both 1, so the key is written to 1 whether the flag is on or
            // off.
            Process("BlankPasswordsToConsoleLogon"          , settings.BlankPasswordsToConsoleLogon         , @"SYSTEM\CurrentControlSet\Control\Lsa"                                    , "LimitBlankPasswordUse"   , 1                             , 1);
            Process("InteractiveLogonFirst"                 , settings.InteractiveLogonFirst                , @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System"                     , "InteractiveLogonFirst"   , 1, null);
            Process("DisableDeviceInstallSoftwareRequestErrorReport"        , settings.DisableDeviceInstallSoftwareRequestErrorReport       , @"SOFTWARE\Policies\Microsoft\Windows\DeviceInstall\Settings"               , "DisableSendRequestAdditionalSoftware" , 1, null);
            // With value 0 and default 1, turning the flag off writes 1 back rather than deleting
            // the key.
            Process("PreventIcmpRedirectsFromOerriding"     , settings.PreventIcmpRedirectsFromOerriding            , @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters", "EnableICMPRedirect" , 0, 1);
            Process("BlockOutdatedActivexForIe"             , settings.BlockOutdatedActivexForIe            , @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Ext", "VersionCheckEnabled" , 1, null);
            Process("DisableBasicAuthForWinRmClient"        , settings.DisableBasicAuthForWinRmClient       , @"SOFTWARE\Policies\Microsoft\Windows\WinRM\Client", "AllowBasic" , 0, null);
            Process("DisableBasicAuthForWinRmService"       , settings.DisableBasicAuthForWinRmService      , @"SOFTWARE\Policies\Microsoft\Windows\WinRM\Service", "AllowBasic" , 0, null);
            Process("DisableAutoplayForNonVolumeDevices"    , settings.DisableAutoplayForNonVolumeDevices   , @"SOFTWARE\Policies\Microsoft\Windows\Explorer", "NoAutoplayfornonVolume" , 1, null);
            Process("DisableAutoplayForAllVolumeDevices"    , settings.DisableAutoplayForAllVolumeDevices   , @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer", "NoDriveTypeAutoRun" , 255, null);
            Process("DisableEnumerateAdministratorOnElevation", settings.DisableEnumerateAdministratorOnElevation   , @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\CredUI", "EnumerateAdministrators" , 0, null);
            Process("DisableIpSourceRouting"                , settings.DisableIpSourceRouting               , @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters", "DisableIPSourceRouting" , 2, null);
            Process("DisableMergeMsDefenderRules"           , settings.DisableMergeMsDefenderRules          , @"SOFTWARE\Policies\Microsoft\WindowsFirewall\PublicProfile", "AllowLocalPolicyMerge" , 0, null);
            Process("DisableMergeMsDefenderConnection"      , settings.DisableMergeMsDefenderConnection     , @"SOFTWARE\Policies\Microsoft\WindowsFirewall\PublicProfile", "AllowLocalIPsecPolicyMerge" , 0, null);
            // With value 4 and default 2, the flag off writes 2 back whenever the key does not
            // already read "2".
            Process("DisableSmbV1ClientDriver"              , settings.DisableSmbV1ClientDriver             , @"SYSTEM\CurrentControlSet\Services\mrxsmb10", "Start" , 4, 2);
            Process("DisableSolicitedRemoteAssistance"      , settings.DisableSolicitedRemoteAssistance     , @"SOFTWARE\Policies\Microsoft\Windows NT\Terminal Services", "fAllowToGetHelp" , 0, null);
            Process("HideOptionChangeUpdates"               , settings.HideOptionChangeUpdates              , @"SOFTWARE\policies\Microsoft\office\16.0\common\officeupdate", "hideenabledisableupdates" , 1, null);
            Process("MsOfficeEnableAutoUpdates"             , settings.MsOfficeEnableAutoUpdates            , @"SOFTWARE\policies\Microsoft\office\16.0\common\officeupdate", "enableautomaticupdates" , 1, null);
            Process("SetIpV6SourceRoutingHighestProtection" , settings.SetIpV6SourceRoutingHighestProtection, @"SYSTEM\CurrentControlSet\Services\Tcpip6\Parameters", "DisableIPSourceRouting" , 2, null);
            // Logged even when some entries failed, because each failure is caught inside the
            // wrapper.
            Log.Info($"ApplySecurityHardeningSettings - end.");
        }

        /// <summary>
        /// Возвращает настойки организации. В случае ошибки - кидает исключение.
        /// </summary>
        public OrganizationDeviceSettings GetOrgSettings()
        {
            // Fast path without the lock. A cached object is returned as is, even while a reset is
            // running.
            if (_orgSettings != null)
            {
                return _orgSettings;
            }

            lock (lockObj)
            {
                // Checked again under the lock, so that a thread that waited does not fetch a
                // second time after another thread has filled the cache.
                if (_orgSettings != null)
                {
                    return _orgSettings;
                }

                var accessModel = Singleton<SystemApiService>.Inst.GetAgentAccessModel();

                // Any exception from the API call passes to the caller and the cache stays null. A
                // null response is cached as null, so the next call fetches again.
                _orgSettings = Singleton<SystemApiService>.Inst
                    .GetFromApi<OrganizationDeviceSettings>(accessModel, "/api/v2/setting/GetOrgDeviceSettings");

                return _orgSettings;
            }
        }

        /// <summary>
        /// Lock-free lazy cache. The accessModel argument is used only on the first fetch after a
        /// reset; later calls return the cached object whatever model they pass.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings GetIndividualDeviceSetting(AgentAccessModel accessModel)
        {
            return _individualDeviceSettings ??
                (_individualDeviceSettings = Singleton<SystemApiService>.Inst.GetFromApi<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceSettings>(accessModel,
                "/api/v2/setting/GetSingleDeviceSettings"));
        }
    }
}
