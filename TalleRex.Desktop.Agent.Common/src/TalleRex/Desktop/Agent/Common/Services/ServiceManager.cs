namespace TalleRex.Desktop.Agent.Common.Services
{
    using System;
    using System.Linq;
    using Helpers;
    using log4net;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Layout;
    using log4net.Repository.Hierarchy;
    using Interfaces;
    using Microsoft.Win32;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.WinAgent;
    using Model;

    /// <summary>
    /// Thin facade that forwards each operation to a static helper, except SetupLog, which
    /// configures logging itself.
    /// </summary>
    public class ServiceManager : IServiceManager
    {
        public bool PasswordChangeNotify(string username, string password, string key) =>
            SettingsHelper.PasswordChangeNotify(username, password, key);

        public bool PasswordFilter(string username, string password, string key) =>
            SettingsHelper.PasswordFilter(username, password, key);

        public void InstallPasswodFilterDll() => SettingsHelper.InstallPasswodFilterDll();

        public bool IsPasswodFilterDllInstalled() => SettingsHelper.IsPasswodFilterDllInstalled();

        public void UninstallPasswodFilterDll() => SettingsHelper.UninstallPasswodFilterDll();

        public void SetHklmKey(string subkeyName, string key, object value, RegistryValueKind registryValueKind = RegistryValueKind.Unknown) =>
            RegistryHelper.SetHklmKey(subkeyName, key, value, registryValueKind);

        public void SetHkcuKey(string subkeyName, string key, object value) => RegistryHelper.SetHkcuKey(subkeyName, key, value);

        public object GetHklmKey(string subkeyName, string key) => RegistryHelper.GetHklmKey(subkeyName, key);

        public object GetHkcuKey(string subkeyName, string key) => RegistryHelper.GetHkcuKey(subkeyName, key);

        public void InstallChoco() => UpdateHelper.InstallChoco();

        public string GetLatestVersionOfApplication() => UpdateHelper.GetLatestVersion();

        public void UpdateAppliction() => UpdateHelper.UpdateApplication();

        public void RepairRegistry() => RegistryHelper.RepairRegistry();

        public void CreateShortcut(
            string targetPath,
            string shortcutFile,
            string iconLocation,
            string description,
            string arguments,
            string hotKey,
            string workingDirectory) => FileHelper.CreateShortcut(
                    targetPath,
                    shortcutFile,
                    iconLocation,
                    description,
                    arguments,
                    hotKey,
                    workingDirectory);

        public void DeleteFile(string filePath) => FileHelper.DeleteFile(filePath);

        public void CopyFile(string sourceFilePath, string destinationFilePath, bool overwrite) => FileHelper.CopyFile(sourceFilePath, destinationFilePath, overwrite);

        public void SetFirewallStatus(FirewallCommand command) => FirewallHelper.SetFirewallStatus(command);

        public void StartProcess(
            string fileName,
            string arguments,
            System.Diagnostics.ProcessWindowStyle windowStyle,
            string verb,
            bool useShellExecute) => ProcessHelper.StartProcess(fileName, arguments, windowStyle, verb, useShellExecute);

        public string StartAndWaitProcess(
            string fileName,
            string arguments,
            System.Diagnostics.ProcessWindowStyle windowStyle,
            bool createNoWindow,
            bool useShellExecute,
            bool redirectStandardOutput) =>
                        ProcessHelper.StartProcess(fileName, arguments, windowStyle, createNoWindow, useShellExecute, redirectStandardOutput);

        public void RestartExplorerProcess() => ProcessHelper.RestartExplorerProcess();

        public string GetScreenConnectClientId() => RegistryHelper.GetScreenConnectClientId();

        public void SetScreenConnectClientId(string id) => RegistryHelper.SetScreenConnectClientId(id);

        public string GetCachedInfo() => CacheService.Info;

        public void SetCachedInfo(string value) => CacheService.Info = value;

        public Guid? GetCachedDeviceGuid() => CacheService.DeviceGuid;

        public void SetCachedDeviceGuid(Guid value) => CacheService.DeviceGuid = value;

        public ApiKeyModel GetApiKeyInternal() => ApiKeyHelper.GetApiKeyInternal();

        public void SetApiKeyInternal(ApiKeyModel apiKey) => ApiKeyHelper.SetApiKeyInternal(apiKey);

        public bool IsAdSyncEnabled() => AdHelper.IsAdSyncEnabledInternal();

        public AdSyncSettings GetAdSyncSettings() => AdHelper.GetAdSyncSettingsInternal();

        public void SaveAdSyncSettings(AdSyncSettings settings) => AdHelper.SaveAdSyncSettingsInternal(settings);

        public OrganizationUser[] GetAdUsers() => AdHelper.GetAdUsersInternal();

        public void SyncAdUser(string upn, OrganizationUser userData) => AdHelper.SyncAdUserInternal(upn, userData);

        public void SyncAdUserPassword(string upn, string password) => AdHelper.SyncAdUserPasswordInternal(upn, password);

        /// <summary>
        /// Configures log4net in code: a size-rolled file plus an in-memory appender on the root
        /// logger at Info level.
        /// </summary>
        public void SetupLog()
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();

            var patternLayout = new PatternLayout
            {
                ConversionPattern = "%date [%thread] %-5level %logger - %message%newline"
            };
            // log4net layouts and appenders take effect only after ActivateOptions is called on
            // them.
            patternLayout.ActivateOptions();

            // The file rolls at 10 MB and keeps 5 backups, capping disk use at roughly 60 MB;
            // MinimalLock lets other processes open the file between writes.
            var roller = new RollingFileAppender
            {
                Name = "ServiceManager",
                AppendToFile = true,
                File = @"Logs\ServiceManager.log",
                Layout = patternLayout,
                MaxSizeRollBackups = 5,
                MaximumFileSize = "10Mb",
                RollingStyle = RollingFileAppender.RollingMode.Size,
                StaticLogFileName = true,
                LockingModel = new FileAppender.MinimalLock()
            };
            roller.ActivateOptions();
            // The check by name stops repeated calls from adding a second file appender and
            // writing every line twice.
            if (!hierarchy.Root.Appenders.ToArray().Any(a => a.Name == "ServiceManager"))
            {
                hierarchy.Root.AddAppender(roller);
            }

            // This appender is added on every call without the duplicate check applied to the file
            // appender.
            var memory = new MemoryAppender();
            memory.ActivateOptions();
            hierarchy.Root.AddAppender(memory);

            hierarchy.Root.Level = Level.Info;
            hierarchy.Configured = true;
        }

        public void SetHkeyUsersKey(string subkeyName, string key, object value, string userSid) => RegistryHelper.SetHkeyUsersKey(subkeyName, key, value, userSid);

        public void DeleteHkeyUsersKey(string keyName, string value, string userSid) => RegistryHelper.DeleteHkeyUsersKey(keyName, value, userSid);
    }
}
