/*
 * Decides, for each application, whether to install or uninstall it on this device, based on
 * organization settings and on what is already present, and runs that work through a shared
 * install queue. InstallServiceBase<T> holds the flow. InstallOrRemoveIfNeed queues a check that
 * reads IsEnabled and IsInstalled. Install or Remove then queue the concrete InstallInternal or
 * RemoveInternal job under a name built from the type name. PerformInstallation downloads the
 * installer, optionally unzips it, runs it silently through msiexec or directly, and always cleans
 * up afterwards, with OnInstallationStarting and OnInstallationCompleted around the run.
 * InstallServiceDefaultBase<T> supplies the URL and arguments, so most concrete services only set
 * those values and the enable flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    public abstract class InstallServiceBase<T> : Singleton<T>, IInstallService where T : class
    {
        /// <summary>
        /// Name looked up in the installed-software registry by IsInstalled and passed to the
        /// uninstaller by RemoveInternal.
        /// </summary>
        public abstract string ApplicationName { get; }
        protected abstract bool IsEnabled { get; }
        protected abstract void InstallInternal();
        /// <summary>
        /// Null turns off the version comparison in IsInstalled, so any registry entry counts as
        /// installed.
        /// </summary>
        protected virtual Version LatestVersion => null;
        /// <summary>
        /// IsMsi and IsZip pick the download extension: zip wins over msi, and exe is the fallback.
        /// When both are set, IsMsi also picks "*.msi" as the file taken out of the archive.
        /// </summary>
        protected virtual bool IsMsi => false;
        protected virtual bool IsZip => false;
        /// <summary>
        /// When false, a disabled application is left in place and only the install branch of
        /// InstallOrRemoveIfNeedInternal is ever taken.
        /// </summary>
        protected virtual bool RemoveIfNotEnabled => true;

        /// <summary>
        /// Only queues the check, so the caller returns at once. The job name is the type name plus
        /// a suffix, for example "TsPrintService-InstallOrRemoveIfNeed".
        /// </summary>
        public void InstallOrRemoveIfNeed(bool force = false)
        {
            Singleton<InstallAsyncQueue>.Inst
                .Add(typeof(T).Name + "-InstallOrRemoveIfNeed", () =>
                {
                    InstallOrRemoveIfNeedInternal(force);
                });
        }

        /// <summary>
        /// force installs even when the application is already present. Otherwise it installs only
        /// if the application is missing and IsEnabled is still true when read again here.
        /// </summary>
        private void Install(bool force, bool isInstalled)
        {
            if (force)
            {
                Install();
                return;
            }

            if (!isInstalled)
            {
                if (IsEnabled)
                {
                    Install();
                }
                else
                {
                    Log.Warn("Settings changed - enabled: false.");
                }
            }
        }

        /// <summary>
        /// Mirrors Install: force always uninstalls, otherwise it uninstalls only if the
        /// application is present and IsEnabled still reads false.
        /// </summary>
        private void Remove(bool force, bool isInstalled)
        {
            if (force)
            {
                Remove();
                return;
            }

            if (isInstalled)
            {
                if (!IsEnabled)
                {
                    Remove();
                }
                else
                {
                    Log.Warn("Settings changed - enabled: true.");
                }
            }
        }

        /// <summary>
        /// Runs on the install queue and catches every exception, so a failed check is only logged.
        /// Install and Remove queue a further job, so the actual work runs after this method
        /// returns.
        /// </summary>
        protected virtual void InstallOrRemoveIfNeedInternal(bool force = false)
        {
            Log.Info($"InstallOrRemoveIfNeed (force {force})");

            try
            {
                // If OrgSettings is null the API was unreachable — skip rather than falsely
                // removing plugins that are currently installed and should remain.
                if (Singleton<SystemSettingsService>.Inst.OrgSettings == null)
                {
                    Log.Warn("InstallOrRemoveIfNeed: OrgSettings is null (API unreachable) — skipping to avoid accidental install/remove.");
                    return;
                }

                // Both values are read once, so the branch choice and the log line below agree
                // even if the settings change during the check.
                var enabled = IsEnabled;
                var installed = IsInstalled();

                Log.Info($"Enabled: {enabled}, installed {installed}");

                if (enabled)
                {
                    Install(force, installed);
                }
                else if (RemoveIfNotEnabled)
                {
                    Remove(force, installed);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "InstallOrRemoveIfNeed error");
            }
        }

        /// <summary>
        /// The registry check is the base answer. With a LatestVersion set, an older installed
        /// version counts as not installed, so the normal install path upgrades it. Example:
        /// registry version "1.2.0" and LatestVersion 1.3 gives false. An unparseable registry
        /// version keeps the registry answer of true.
        /// </summary>
        public virtual bool IsInstalled()
        {
            var result = RegistryService.Inst.IsSoftwareInstalled(ApplicationName, null, out var version);

            if (result && LatestVersion != null)
            {
                if (Version.TryParse(version, out var currentVersion))
                {
                    if (LatestVersion > currentVersion)
                    {
                        return false;
                    }
                }
            }
            return result;
        }

        protected virtual void RemoveInternal()
        {
            RemoveInternal(ApplicationName);
        }

        /// <summary>
        /// suffix is passed straight to the uninstaller. Failures are logged and swallowed, so an
        /// install that calls this first still goes ahead.
        /// </summary>
        protected virtual void RemoveInternal(string application, string suffix = null)
        {
            try
            {
                Log.Info($"Try to remove {application}...");
                Singleton<SystemProcessService>.Inst.Uninstall(application, suffix);
                Log.Info($"{application} removed successfully.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"{application} remove error");
            }
        }

        /// <summary>
        /// Removes any existing copy by name before installing, and skips that step when the name
        /// is null or empty. Unlike removal, install errors are rethrown after logging.
        /// </summary>
        protected virtual void InstallInternal(string application, string url, string args)
        {
            Log.Info($"Installing {application}...");
            try
            {
                if (!string.IsNullOrEmpty(application))
                {
                    RemoveInternal(application);
                }
                PerformInstallation(url, args);

                Log.Info($"{application} installed successfully.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"{application} install error");
                throw;
            }
        }

        /// <summary>
        /// Whatever this returns is handed unchanged to OnInstallationCompleted, which lets a
        /// subclass carry state across the installer run.
        /// </summary>
        protected virtual object OnInstallationStarting()
        {
            return null;
        }

        protected virtual void OnInstallationCompleted(object arg)
        {
        }

        /// <summary>
        /// actBeforeInstall receives the final installer path and runs just before the main
        /// installer, so a subclass can run the same file with other arguments first.
        /// </summary>
        protected virtual void PerformInstallation(string url, string args, Action<string> actBeforeInstall = null)
        {
            var isMsi = IsMsi;
            var isZip = IsZip;

            // The local file name comes from the type name, for example
            // "tsprintservice_setup.exe", or "mimecastforoutlookservice_setup.zip" when IsZip is
            // set.
            var filePath = Singleton<SystemApiService>.Inst
                .DownloadFile(url, typeof(T).Name.ToLower() + "_setup." + (isZip ? "zip" : isMsi ? "msi" : "exe"));

            // Lets version-tracking subclasses record the version of the installer that was just
            // downloaded, before it is run.
            SetLatestVersionByInstaller(filePath);

            string extractedPath = null;
            object arg = null;
            try
            {
                var installerPath = filePath;

                if (isZip)
                {
                    // The extraction folder is a fixed temp path per type. Deleting it in the
                    // finally block keeps the path free for the next run, because
                    // ExtractToDirectory fails when files already exist there.
                    extractedPath = Path.Combine(
                        Path.GetTempPath(),
                        typeof(T).Name.ToLower() + "_setup"
                    );

                    ZipFile.ExtractToDirectory(filePath, extractedPath);

                    // Only the first matching file anywhere directly inside the folder is used. If
                    // none matches, installerPath becomes null.
                    installerPath = Directory
                        .GetFiles(extractedPath, IsMsi ? "*.msi" : "*.exe").FirstOrDefault();
                }

                arg = OnInstallationStarting();

                actBeforeInstall?.Invoke(installerPath);
                if (isMsi)
                {
                    // msiexec gets only the file name and runs with the installer's folder as its
                    // working directory. Trim drops the trailing space when args is empty.
                    Singleton<ProcessService>.Inst.StartSilentProcess("msiexec",
                        $"/i \"{Path.GetFileName(installerPath)}\" {args}".Trim(),
                        Path.GetDirectoryName(installerPath));
                }
                else
                {
                    Singleton<ProcessService>.Inst.StartSilentProcess(installerPath, args,
                        Path.GetDirectoryName(installerPath));
                }
            }
            finally
            {
                // Runs even if extraction or the installer failed. In that case arg is still null
                // unless OnInstallationStarting had already returned.
                OnInstallationCompleted(arg);

                Singleton<FileService>.Inst.DeleteFile(filePath);
                if (!string.IsNullOrEmpty(extractedPath))
                {
                    Singleton<FileService>.Inst.DeleteDirectory(extractedPath);
                }
            }
        }



        /// <summary>
        /// Both public entry points only enqueue work. The override of RemoveInternal or
        /// InstallInternal decides what actually runs.
        /// </summary>
        public virtual void Remove()
        {
            Singleton<InstallAsyncQueue>.Inst
                .Add(typeof(T).Name + "-Remove", RemoveInternal);
        }

        public virtual void Install()
        {
            Singleton<InstallAsyncQueue>.Inst
                .Add(typeof(T).Name + "-Install", InstallInternal);
        }


        /// <summary>
        /// No-op by default. Overrides use the downloaded file to refresh LatestVersion.
        /// </summary>
        protected virtual void SetLatestVersionByInstaller(string installerPath)
        {
        }
    }

    /// <summary>
    /// Turns the abstract install into a single download-and-run of InstallerUrl with InstallerArg.
    /// Both are read at call time, so they reflect the current organization settings.
    /// </summary>
    public abstract class InstallServiceDefaultBase<T> : InstallServiceBase<T> where T : class
    {
        protected abstract string InstallerUrl { get; }

        protected abstract string InstallerArg { get; }

        protected override void InstallInternal()
        {
            InstallInternal(ApplicationName, InstallerUrl, InstallerArg);
        }
    }

    public class PhishAlertOutlookPluginService : InstallServiceDefaultBase<PhishAlertOutlookPluginService>
    {
        public override string ApplicationName => "Phish Alert";
        protected override string InstallerUrl => Singleton<SystemSettingsService>.Inst.OrgSettings.PhishAlertOutlookPluginUrl;

        /// <summary>
        /// The license key from settings is embedded inside doubled quotes within the component
        /// argument, so a key containing quotes would change how the installer parses the line.
        /// </summary>
        protected override string InstallerArg => $"/q /ComponentArgs \"KnowBe4 Phish Alert Button\":\"LICENSEKEY=\"\"{Singleton<SystemSettingsService>.Inst.OrgSettings.PhishAlertOutlookPluginLicenseKey}\"\"\"";

        /// <summary>
        /// An empty license key keeps the plugin disabled even when the feature flag is on.
        /// </summary>
        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.PhishAlertOutlookPluginEnabled && !string.IsNullOrEmpty(Singleton<SystemSettingsService>.Inst.OrgSettings.PhishAlertOutlookPluginLicenseKey);
        
        protected override bool RemoveIfNotEnabled => false;
    }

    public class MimecastForOutlookService : InstallServiceDefaultBase<MimecastForOutlookService>
    {
        public override string ApplicationName => "Mimecast for Outlook";

        /// <summary>
        /// Reading this URL checks the registry for the Outlook bitness. The check throws when
        /// Outlook is not found, so the install fails before anything is downloaded.
        /// </summary>
        protected override string InstallerUrl => OutlookBitnessIs64()
            ? Singleton<SystemSettingsService>.Inst.OrgSettings.MimecastForOutlookUrlX64
            : Singleton<SystemSettingsService>.Inst.OrgSettings.MimecastForOutlookUrl;

        protected override string InstallerArg => "/quiet";

        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.MimecastForOutlookEnabled;

        protected override bool RemoveIfNotEnabled => false;

        protected override bool IsMsi => true;
        protected override bool IsZip => true;


        /// <summary>
        /// Looks in the 64-bit registry view first, then the 32-bit one. For each version subkey
        /// under Office it returns the first non-empty Outlook Bitness value compared with "x64". A
        /// missing Office or Outlook key throws inside its try block, is logged, and the search
        /// moves on. A 32-bit OS returns false without any lookup.
        /// </summary>
        public bool OutlookBitnessIs64()
        {
            try
            {
                if (!Environment.Is64BitOperatingSystem)
                {
                    return false;
                }

                var baseKeys = new[]
                {
                    RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64),
                    RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                };

                foreach (var baseKey in baseKeys)
                {
                    try
                    {
                        using (var officeKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Office"))
                        {
                            foreach (var subKeyName in officeKey.GetSubKeyNames())
                            {
                                try
                                {
                                    using (var officeVersionKey = officeKey.OpenSubKey(subKeyName + @"\Outlook"))
                                    {
                                        var value = officeVersionKey.GetValue("Bitness")?.ToString();

                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            return value == "x64";
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Info($"Failed to get Outlook bitness for {subKeyName}: {ex.Message}");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Info($"Failed to get Outlook bitness for {baseKey.Name}: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info($"Failed to get Outlook bitness: {ex.Message}");
            }

            // Reached only when no view held a Bitness value. Every inner failure was logged, not
            // thrown.
            throw new Exception("Outlook is not installed!");
        }

        /// <summary>
        /// Asks the user session to close Outlook, waits five seconds, then kills whatever OUTLOOK
        /// processes remain so the installer can replace files. Returns whether Outlook was
        /// running, so that OnInstallationCompleted restarts it only in that case.
        /// </summary>
        protected override object OnInstallationStarting()
        {
            var isOutlookProcess = Process.GetProcessesByName("OUTLOOK").Length != 0;

            try
            {
                if (isOutlookProcess)
                {
                    Singleton<SystemProcessService>.Inst.InvokeInUserScope("CloseOutlook");

                    System.Threading.Thread.Sleep(5000);
                }

                // Force kill any remaining OUTLOOK processes
                var remainingProcesses = Process.GetProcessesByName("OUTLOOK");
                foreach (var process in remainingProcesses)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"Failed to kill OUTLOOK: {ex.Message}");
                    }
                }

                return isOutlookProcess;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "OnInstallationCompleted");
            }

            return false;
        }

        protected override void OnInstallationCompleted(object arg)
        {
            try
            {
                // arg is the boxed bool from OnInstallationStarting, or null when that hook never
                // returned, and null means no restart.
                if (arg != null &&
                    arg.GetType() == typeof(bool) &&
                    (bool)arg)
                {
                    Singleton<SystemProcessService>.Inst
                        .InvokeInUserScope("StartOutlook");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "OnInstallationCompleted");
            }
        }
    }

    public class MicrosoftTeamsService : InstallServiceDefaultBase<MicrosoftTeamsService>
    {
        /// <summary>
        /// A null name makes the base lookups unusable, so this class overrides IsInstalled and
        /// both Internal methods and removes by explicit names instead.
        /// </summary>
        public override string ApplicationName => null;
        protected override string InstallerUrl => Singleton<SystemSettingsService>.Inst.OrgSettings.MicrosoftTeamsNewUrl;
        protected override string InstallerArg => "-p";
        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.MicrosoftTeamsEnabled;
        protected override bool RemoveIfNotEnabled => false;

        /// <summary>
        /// Removes the two registry-listed Teams entries, then downloads the current installer and
        /// runs it with "-u" and then with "-x" as the main run.
        /// </summary>
        protected override void RemoveInternal()
        {
            Log.Info("RemoveInternal - start");
            try
            {
                RemoveInternal("Teams Machine-Wide");
                RemoveInternal("Microsoft Teams");

                PerformInstallation(InstallerUrl, "-x",
                    installerPath => Singleton<ProcessService>.Inst.StartSilentProcess(
                        installerPath, "-u",
                        Path.GetDirectoryName(installerPath)));
            }
            finally
            {
                Log.Info("InstallInternal - end");
            }
        }

        /// <summary>
        /// Same removals as RemoveInternal, then the downloaded installer runs with "-x" and "-u"
        /// before the main "-p" run.
        /// </summary>
        protected override void InstallInternal()
        {
            Log.Info("InstallInternal - start");
            try
            {
                RemoveInternal("Teams Machine-Wide");
                RemoveInternal("Microsoft Teams");

                PerformInstallation(InstallerUrl, InstallerArg,
                    installerPath =>
                    {
                        Singleton<ProcessService>.Inst.StartSilentProcess(installerPath, "-x",
                        Path.GetDirectoryName(installerPath));

                        Singleton<ProcessService>.Inst.StartSilentProcess(installerPath, "-u",
                        Path.GetDirectoryName(installerPath));
                    });
            }
            finally
            {
                Log.Info("InstallInternal - end");
            }
        }

        /// <summary>
        /// Collects file version data from ms-teams.exe in every MSTeams_* folder and returns the
        /// entry with the highest ProductVersion. No folder gives null. A version string that
        /// Version cannot parse throws, which the catch turns into null.
        /// </summary>
        public DeviceInfo_App GetInstalledApp()
        {
            Log.Info("GetInstalledApp - start");
            try
            {
                var msteamsDirs = GetInstalledDirs();
                var result = new List<DeviceInfo_App>();

                foreach (var pfToolsPath in msteamsDirs)
                {
                    Log.Info($"GetInstalledApp dir: {pfToolsPath}");

                    var executablePath = System.IO.Path.Combine(pfToolsPath, "ms-teams.exe");
                    if (System.IO.File.Exists(executablePath))
                    {
                        var fileInfo = FileVersionInfo.GetVersionInfo(executablePath);
                        result.Add(new DeviceInfo_App()
                        {
                            Name = fileInfo.ProductName,
                            Description = fileInfo.FileDescription,
                            Version = fileInfo.ProductVersion,
                            InstallDate = new FileInfo(executablePath).LastWriteTime.ToShortDateString(),
                            Vendor = fileInfo.CompanyName,
                            WinAgentSettingsKey = TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettingsKey.MicrosoftTeamsEnabled.Name
                        });
                    }
                }
                return result.OrderByDescending(x => new Version(x.Version)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetInstalledApp");
                return null;
            }
            finally
            {
                Log.Info("GetInstalledApp - end");
            }
        }

        /// <summary>
        /// Present means ms-teams.exe exists in any MSTeams_* folder. Any error counts as
        /// installed, so an unreadable folder never triggers an install.
        /// </summary>
        public override bool IsInstalled()
        {
            Log.Info("IsInstalled - start");
            try
            {
                var msteamsDirs = GetInstalledDirs();

                foreach (var pfToolsPath in msteamsDirs)
                {
                    Log.Info($"IsInstalled dir: {pfToolsPath}");

                    var executablePath = System.IO.Path.Combine(pfToolsPath, "ms-teams.exe");
                    if (System.IO.File.Exists(executablePath))
                    {
                        Log.Info($"File {executablePath} exists.");
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "IsInstalled");
                return true;
            }
            finally
            {
                Log.Info("IsInstalled - end");
            }
        }

        /// <summary>
        /// The native registry view gives the real Program Files path even from a 32-bit process.
        /// The special-folder value is used only when the registry value is missing. GetDirectories
        /// throws if WindowsApps does not exist, and both callers catch that.
        /// </summary>
        private static string[] GetInstalledDirs()
        {
            var s = RegistryKey
                .OpenBaseKey(RegistryHive.LocalMachine,
                    Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32)
                .OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion")
                ?.GetValue("ProgramFilesDir")?.ToString() ??
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            return Directory.GetDirectories(Path.Combine(s, "WindowsApps"), "MSTeams_*", SearchOption.TopDirectoryOnly);
        }
    }
}
