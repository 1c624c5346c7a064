/*
 * Installs Office 365 Click-to-Run in the edition chosen in device settings, using the downloaded
 * deployment tool. IsInstalled compares the product found in the Click-to-Run registry with the
 * configured edition, so changing the setting makes the normal install path switch editions.
 * InstallInternal first records or clears an old-Office status bit in device settings and skips
 * installing while an older Office is present. Otherwise it uninstalls the current copy, extracts
 * the tool, writes a configuration file, then runs download and configure steps. Public removal
 * only logs.
 */
using System;
using System.IO;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using DeviceSettings = TalleRex.Desktop.Agent.Common.Service.Setting.DeviceSettings;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    public class O365Service : InstallServiceBase<O365Service>
    {
        private const string O365Businessretail = "O365BusinessRetail";

        private const string O365Proplusretail = "O365ProPlusRetail";

        private O365Service()
        {
        }

        public override string ApplicationName => "Microsoft Office 365";

        /// <summary>
        /// A missing setting becomes the enum's default value through GetValueOrDefault.
        /// </summary>
        protected override bool IsEnabled => GetSettingO365Version().GetValueOrDefault() != O365Version.None;

        protected override bool RemoveIfNotEnabled => false;

        private bool OldVersionInstalled =>
            RegistryService.Inst.IsSoftwareInstalled("Microsoft Office", "365");

        /// <summary>
        /// A zero-valued installed edition means not installed. Otherwise the result is true only
        /// when the installed edition equals the setting. A null setting never matches, so it
        /// always yields false.
        /// </summary>
        public override bool IsInstalled()
        {
            var version = InstalledVersion();

            if (version == 0)
            {
                return false;
            }
            return version == GetSettingO365Version();
        }

        private static O365Version? GetSettingO365Version()
        {
            var versionString = DeviceSettings.Inst[DeviceSettingKeys.InstallO365];

            if (string.IsNullOrEmpty(versionString))
            {
                return null;
            }

            // Enum.Parse throws on text that is not a member name, and that exception reaches the
            // caller.
            return (O365Version)Enum.Parse(typeof(O365Version), versionString);
        }

        public O365Version InstalledVersion()
        {
            string productsToAdd = null;
            try
            {
                productsToAdd = RegistryService.Inst.GetHklmKeyX64(
                        @"SOFTWARE\Microsoft\Office\ClickToRun\Scenario\INSTALL", "ProductsToAdd")?.ToString();
            }
            catch (Exception ex)
            {
                Log.Info($"Failed to open Office registry key: {ex.Message}");
            }

            if (string.IsNullOrEmpty(productsToAdd))
            {
                return O365Version.None;
            }

            // The business product is checked first, so a list containing both IDs reports
            // Business.
            if (productsToAdd.Contains(O365Businessretail))
            {
                return O365Version.Business;
            }

            if (productsToAdd.Contains(O365Proplusretail))
            {
                return O365Version.ProfessionalPlus;
            }

            return O365Version.None;
        }

        protected override void InstallInternal()
        {
            Log.Info("Installing O365...");
            try
            {
                var flag = (SoftwareInstallationStatusFlag)DeviceSettingsHelper.Get<int>(DeviceSettings.Inst,
                    DeviceSettingKeys.SoftwareInstallationStatusFlag);

                if (OldVersionInstalled)
                {
                    Log.Warn("Old Office version is installed... Skipping...");
                    // The bit is written only when it is not already set, which avoids a settings
                    // write on every run.
                    if ((flag & SoftwareInstallationStatusFlag.OldOfficeVersionInstalled) !=
                        SoftwareInstallationStatusFlag.OldOfficeVersionInstalled)
                    {
                        DeviceSettingsHelper.Set(DeviceSettings.Inst, DeviceSettingKeys.SoftwareInstallationStatusFlag,
                            (int)flag | (int)SoftwareInstallationStatusFlag.OldOfficeVersionInstalled);
                    }

                    return;
                }
                else
                {
                    // XOR would toggle the bit, so it is applied only after the check confirms the
                    // bit is set, which makes it act as a clear.
                    if ((flag & SoftwareInstallationStatusFlag.OldOfficeVersionInstalled) ==
                        SoftwareInstallationStatusFlag.OldOfficeVersionInstalled)
                    {
                        DeviceSettingsHelper.Set(DeviceSettings.Inst, DeviceSettingKeys.SoftwareInstallationStatusFlag,
                            (int)flag ^ (int)SoftwareInstallationStatusFlag.OldOfficeVersionInstalled);
                    }
                }
                
                var o365Version = GetSettingO365Version();
                if (o365Version == null)
                {
                    return;
                }

                // Uninstalls the existing Office silently through the "DisplayLevel=False" suffix
                // before the new edition is configured. A None setting stops after this removal.
                RemoveInternal();

                if (o365Version == O365Version.None)
                {
                    return;
                }


                var setupPath = Singleton<SystemApiService>.Inst
                    .DownloadFile(Singleton<SystemSettingsService>.Inst.OrgSettings.SetupO365Url, "officedeploymenttool_9326.3600.exe");

                var tempO365Dir = Path.Combine(Path.GetTempPath(), "o365setup");

                // Clears any earlier extraction so the tool writes into an empty folder.
                Singleton<FileService>.Inst.DeleteDirectory(tempO365Dir);

                try
                {
                    Singleton<ProcessService>.Inst.StartSilentProcess(setupPath,
                        "/extract:" + tempO365Dir + " /quiet",
                        Path.GetDirectoryName(setupPath));


                    var configurationPath = Path.Combine(tempO365Dir, "configuration.xml");
                    // The edition matches the OS bitness, not the bitness of the process, and the
                    // product ID follows the configured edition.
                    File.WriteAllText(configurationPath, $@"<Configuration>
    <Add OfficeClientEdition=""{(Environment.Is64BitOperatingSystem ? "64" : "32")}"" Channel=""Monthly"">
        <Product ID=""{(o365Version == O365Version.Business ? O365Businessretail : O365Proplusretail)}"">
            <Language ID=""en-us""/>
        </Product>
    </Add>
</Configuration>");


                    var setupExePath = Path.Combine(tempO365Dir, "setup.exe");

                    // The download step must finish before the configure step. Both run from the
                    // temp folder, so the relative configuration.xml resolves there.
                    Singleton<ProcessService>.Inst.StartSilentProcess(setupExePath, "/download configuration.xml",
                        tempO365Dir);

                    Singleton<ProcessService>.Inst.StartSilentProcess(setupExePath, "/configure configuration.xml",
                        tempO365Dir);
                }
                finally
                {
                    Singleton<FileService>.Inst.DeleteFile(setupPath);
                    Singleton<FileService>.Inst.DeleteDirectory(tempO365Dir);
                }

                Log.Info("Software installed successfully.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"InstallClient error");
                throw;
            }
        }

        protected override void RemoveInternal()
        {
            RemoveInternal(ApplicationName, "DisplayLevel=False");
        }

        /// <summary>
        /// Only logs, so queued removals, including forced ones, never uninstall Office.
        /// </summary>
        public override void Remove()
        {
            Log.Info("Removal is not supported.");
        }
    }
}
