/*
 * Manages Windows Update on the local machine through HKLM policy values, the LocalMachine
 * certificate stores, the Windows services that updates rely on, and the Windows Update Agent COM
 * API. The WSUS and settings writers turn server-side settings into policy values through
 * RegistryService, and GetWindowsUpdateSettings reads the same values back into a device info
 * object. Search, download and install run as separate COM calls: DownloadUpdates produces the
 * collection that InstallUpdates consumes. A health check probes the services and the COM API,
 * performs at most one remediation until a healthy check clears the flag, and keeps its result in
 * DeviceSettings so GetPersistedHealthInfo and IsHealthCheckDue can read it later. The certificate
 * serial, the health status, the last error, the check time and the remediation flag are all
 * shared through DeviceSettings.
 */
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading.Tasks;
using WUApiLib;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// One shared instance holds all the logic, and no instance fields are kept, so any state that
    /// must outlive a call is stored in DeviceSettings or the registry.
    /// </summary>
    public class WindowsUpdateService : Singleton<WindowsUpdateService>
    {
        /// <summary>
        /// Names of values under the WindowsUpdate policy keys; the class writes each through
        /// RegistryService with the paths declared below.
        /// </summary>
        private const string UseWuServerKeyName = "UseWUServer";
        private const string WuServerKeyName = "WUServer";
        private const string WuStatusServerKeyName = "WUStatusServer";
        private const string TargetGroupKeyName = "TargetGroup";
        private const string TalleRexCertInstalledKeyName = "TalleRexCertInstalled";
        private const string AcceptTrustedPublisherCertsKeyName = "AcceptTrustedPublisherCerts";
        private const string TargetGroupEnabledKeyName = "TargetGroupEnabled";
        /// <summary>
        /// Values written to UseWUServer: 1 when a WSUS server is configured and 0 when WSUS is
        /// turned off.
        /// </summary>
        private const int UseWuServerDisabled = 0;
        private const int UseWuServerEnabled = 1;
        /// <summary>
        /// AU subkey of WindowsUpdateRegistryPath; NoAutoUpdate, AUOptions, the schedule values and
        /// UseWUServer are written here, while the server, target-group and active-hours values go
        /// to the parent key.
        /// </summary>
        public const string AutoUpdateRegistryPath = @"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate\AU";
        public const string WindowsUpdateRegistryPath = @"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate";
        private const string BitsServiceName = "BITS";
        /// <summary>
        /// Minimum age of the stored last-check time before IsHealthCheckDue returns true again.
        /// </summary>
        private const int HealthCheckIntervalHours = 6;

        /// <summary>
        /// Services that are stopped on reset, started by EnsureUpdateServicesRunning and reported
        /// by the health check; the health check's switch handles only these two names, so a name
        /// added here would be started but not reported.
        /// </summary>
        private static readonly string[] MustRunServices = new[] { "wuauserv", "CryptSvc" };
        /// <summary>
        /// Each name is passed to regsvr32 /s during ResetUpdateComponents, and a failure on one
        /// name is logged without stopping the others.
        /// </summary>
        private static readonly string[] DllsToReRegister = new[] { "wuapi.dll", "wuaueng.dll", "wuaueng1.dll", "wucltui.dll", "wups.dll", "wups2.dll", "wuweb.dll", "qmgr.dll", "qmgrprxy.dll", "wucltux.dll", "muweb.dll", "wuwebv.dll", "atl.dll", "urlmon.dll", "mshtml.dll", "shdocvw.dll", "browseui.dll", "jscript.dll", "vbscript.dll", "scrrun.dll", "msxml.dll", "msxml3.dll", "msxml6.dll", "actxprxy.dll", "softpub.dll", "wintrust.dll", "dssenh.dll", "rsaenh.dll", "cryptdlg.dll", "oleaut32.dll", "ole32.dll", "shell32.dll" };

        /// <summary>
        /// The constructor is private, so code outside this class cannot create an instance with
        /// new.
        /// </summary>
        private WindowsUpdateService()
        {
        }

        /// <summary>
        /// Looks up certificates in a LocalMachine store by serial number and returns the matches,
        /// which may be an empty collection.
        /// </summary>
        private X509Certificate2Collection GetCertificateBySerialNumber(StoreName store, string serialNumber)
        {
            Log.Info($"GetCertificateBySerialNumber ({store}, {serialNumber}) started");
            const X509FindType x509FindType = X509FindType.FindBySerialNumber;
            var x509Store = new X509Store(store, StoreLocation.LocalMachine);
            // OpenExistingOnly throws when the named store does not exist instead of creating it.
            x509Store.Open(OpenFlags.OpenExistingOnly);
            try
            {
                // validOnly is true, so only matching certificates that also pass chain validation
                // are returned; a matching certificate that fails validation is not found and so
                // is never deleted.
                return x509Store.Certificates.Find(x509FindType, serialNumber, true);
            }
            finally
            { 
                x509Store.Close();
            }
        }

        /// <summary>
        /// Removes the given certificates from a LocalMachine store, opening the store for writing
        /// only when there is something to remove.
        /// </summary>
        private void DeleteCertificates(StoreName store, X509Certificate2Collection certs)
        {
            Log.Info($"DeleteCertificates ({store}, {certs.Count}) started");

            // An empty collection returns before the store is opened, so nothing is written when
            // the search found no match.
            if (certs.Count == 0)
            {
                return;
            }
            
            var x509Store = new X509Store(store, StoreLocation.LocalMachine);
            x509Store.Open(OpenFlags.ReadWrite);
            try
            {
                
                // The finally block below closes the store even when RemoveRange throws; the
                // exception still propagates to the caller.
                x509Store.RemoveRange(certs);
            }
            finally
            {
                x509Store.Close();
            }
        }
        /// <summary>
        /// Deletes certificates with one serial number from both the Root and TrustedPublisher
        /// stores, which is where AddCertificates installs them.
        /// </summary>
        private void DeleteCertificatesBySerialNumber(string serialNumber)
        {
            Log.Info($"DeleteCertificatesBySerialNumber ({serialNumber}) started");

            // A null or empty serial means no certificate was ever saved, so there is nothing to
            // search for.
            if (string.IsNullOrEmpty(serialNumber))
            {
                return;
            }

            // Both searches run before any deletion, so removing from Root cannot change what is
            // found in TrustedPublisher.
            var certsFromRootStore = GetCertificateBySerialNumber(StoreName.Root, serialNumber);
            var certsFromTrustedPublisherStore = GetCertificateBySerialNumber(StoreName.TrustedPublisher, serialNumber);

            DeleteCertificates(StoreName.Root, certsFromRootStore);
            // When TrustedPublisher has no match, the Root matches are passed instead;
            // DeleteCertificates returns without writing when that collection is empty as well.
            DeleteCertificates(StoreName.TrustedPublisher, certsFromTrustedPublisherStore.Count > 0 ? certsFromTrustedPublisherStore : certsFromRootStore);
        }

        /// <summary>
        /// Adds one certificate to the LocalMachine store and closes the store in the finally block
        /// even if the add throws.
        /// </summary>
        private void AddCertificate(StoreName store, X509Certificate2 cert)
        {
            Log.Info($"AddCertificate ({store}, {cert.SerialNumber}) started");
            var x509Store = new X509Store(store, StoreLocation.LocalMachine);
            x509Store.Open(OpenFlags.ReadWrite);
            try
            {
                x509Store.Add(cert);
            }
            finally
            {
                x509Store.Close();
            }
        }
        /// <summary>
        /// Installs the same DER or PEM bytes into Root and TrustedPublisher, so
        /// DeleteCertificatesBySerialNumber later finds the certificate in both.
        /// </summary>
        private void AddCertificates(byte[] data)
        {
            Log.Info($"AddCertificates ({data.Length}) started");
            // A separate X509Certificate2 is built for each store from the same byte array.
            AddCertificate(StoreName.Root, new X509Certificate2(data));
            AddCertificate(StoreName.TrustedPublisher, new X509Certificate2(data));
        }

        /// <summary>
        /// Removes the target-group configuration and its certificate, and is used both when WSUS
        /// is turned off and when no target group is given.
        /// </summary>
        private void ClearTargetGroup()
        {
            Log.Info($"ClearTargetGroup () started");

            // TargetGroup is deleted while TargetGroupEnabled is kept and set to 0.
            Singleton<RegistryService>.Inst.DeleteHklmKey(WindowsUpdateRegistryPath, TargetGroupKeyName);
            Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, TargetGroupEnabledKeyName, 0, RegistryValueKind.Unknown);
            // The certificates are deleted using the saved serial before that serial is cleared
            // below; reversing these steps would lose the serial and leave the certificates in
            // place.
            DeleteCertificatesBySerialNumber(DeviceSettingsHelper.Get<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WsusServerCertSerialNumber));
            Singleton<RegistryService>.Inst.DeleteHklmKey(WindowsUpdateRegistryPath, TalleRexCertInstalledKeyName);
            DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WsusServerCertSerialNumber, null);
        }

        /// <summary>
        /// Applies the WSUS configuration. It writes the server URL, the optional target group and
        /// the certificate, with the certificate matched by serial number against the one stored in
        /// DeviceSettings. Any exception is logged and swallowed, so values already written stay in
        /// place.
        /// </summary>
        public void SetWsusServer(bool wsusServerEnabled, string wsusServer, string wsusServerTargetGroup, string wsusServerCertSerialNumber)
        {
            Log.Info($"Setting WSUS Server... WsusServerEnabled: {wsusServerEnabled}, wsusServer: {wsusServer}, WsusServerTargetGroup: {wsusServerTargetGroup}, WsusServerCertSerialNumber: {wsusServerCertSerialNumber}");
            try
            {
                // The enabled flag is stored before any registry write, so it is kept even if a
                // later step throws.
                DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WsusServerEnabled, wsusServerEnabled);
                if (wsusServerEnabled)
                {
                    Log.Info($"WSUS Server enabled.");
                    // UseWUServer goes under the AU subkey while the server addresses go to the
                    // parent key.
                    Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, UseWuServerKeyName, UseWuServerEnabled, RegistryValueKind.Unknown);
                    // WUServer and WUStatusServer both receive the same URL.
                    Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, WuServerKeyName, wsusServer, RegistryValueKind.Unknown);
                    Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, WuStatusServerKeyName, wsusServer, RegistryValueKind.Unknown);

                    // A target group and its certificate are handled only when a group name is
                    // supplied; an empty name clears them both through ClearTargetGroup.
                    if (!string.IsNullOrEmpty(wsusServerTargetGroup))
                    {
                        Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, TargetGroupKeyName, wsusServerTargetGroup, RegistryValueKind.Unknown);
                        Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, TargetGroupEnabledKeyName, 1, RegistryValueKind.Unknown);
                        var savedCertSerialNumber = DeviceSettingsHelper.Get<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WsusServerCertSerialNumber);

                        Log.Info("SavedCertSerialNumber = " + savedCertSerialNumber);
                        // The certificate changes only when the serial differs from the saved one,
                        // so repeating a call with the same serial skips the API download. For
                        // example, a saved serial of null and an incoming serial of "AB12" delete
                        // nothing (empty serial) and then fetch and install the new certificate.
                        if (wsusServerCertSerialNumber != savedCertSerialNumber)
                        {
                            // The old certificates are removed before the new certificate is
                            // fetched, so a failed fetch leaves neither certificate installed.
                            DeleteCertificatesBySerialNumber(DeviceSettingsHelper.Get<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WsusServerCertSerialNumber));
                            if (!string.IsNullOrEmpty(wsusServerCertSerialNumber))
                            {
                                // The certificate is fetched from the server as Base64 text
                                // through SystemApiService; its serial is not checked against
                                // wsusServerCertSerialNumber.
                                var certBase64 = Singleton<SystemApiService>.Inst.GetFromApi<string>(Singleton<SystemApiService>.Inst.GetAgentAccessModel(), "/api/v2/setting/GetWsusCertificate", false, true);
                                Log.Info("Cert: " + Log.Ellipsis(certBase64, 10));
                                // The new serial is saved only after both stores accept the
                                // certificate, so if the decode or the add throws, the old serial
                                // stays saved and the next call with the new serial tries again.
                                AddCertificates(Convert.FromBase64String(certBase64));
                                DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WsusServerCertSerialNumber, wsusServerCertSerialNumber);
                            }
                        }

                        // These flags follow the requested serial rather than the outcome of the
                        // install above.
                        if (!string.IsNullOrEmpty(wsusServerCertSerialNumber))
                        {
                            Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, TalleRexCertInstalledKeyName, 1, RegistryValueKind.Unknown);
                            Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, AcceptTrustedPublisherCertsKeyName, 1, RegistryValueKind.Unknown);
                        }
                        else
                        {
                            Singleton<RegistryService>.Inst.DeleteHklmKey(WindowsUpdateRegistryPath, TalleRexCertInstalledKeyName);
                        }
                    }
                    else
                    {
                        // An enabled WSUS server with no target group clears any group, flag and
                        // certificate left from an earlier configuration.
                        ClearTargetGroup();
                    }
                }
                else
                {
                    Log.Info($"WSUS Server disabled.");
                    // Only UseWUServer is turned off; the WUServer and WUStatusServer values stay
                    // in the registry.
                    Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, UseWuServerKeyName, UseWuServerDisabled, RegistryValueKind.Unknown);
                    ClearTargetGroup();
                }

                Log.Info($"WSUS Server setted successfully.");
            }
            catch (Exception exception)
            {
                // Errors are only logged, and the caller gets no sign of failure.
                Log.Error(exception, exception.Message);
            }
        }

        /// <summary>
        /// Writes the Windows Update policy values from server settings. A null settings object
        /// changes nothing, and NoAutoUpdate turns off automatic updates and returns early. Any
        /// other settings write the full set of AU values and then call each sub-setting writer.
        /// </summary>
        public void SetWindowsUpdateSettings(TalleRex.EnterpriseServer.Base.WindowsAgent.Base.WindowsUpdateSettings settings)
        {
            Log.Info($"SetWindowsUpdateSettings...");
            try
            {
                // Null means the server sent no settings, so the existing registry values are kept
                // as they are.
                if (settings == null)
                {
                    Log.Info("Windows update settings. Don't changed.");
                    return;
                }

                // With NoAutoUpdate set, AUOptions is deleted and the method returns, so the
                // schedule, reboot, active-hours and class-source values keep whatever they held
                // before.
                if (settings.NoAutoUpdate)
                {
                    Log.Info("Windows update settings. Set never check for updates");
                    Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "NoAutoUpdate", 1, RegistryValueKind.DWord);
                    Singleton<RegistryService>.Inst.DeleteHklmKey(AutoUpdateRegistryPath, "AUOptions");
                    return;
                }

                Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "NoAutoUpdate", 0, RegistryValueKind.DWord);
                // A missing AuOptions is written as 3.
                Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "AUOptions", (settings.AuOptions.HasValue ? (int)settings.AuOptions.Value : 3), RegistryValueKind.DWord);

                // The install day and time are written only for the automatic download-and-install
                // option; for any other option, including a null AuOptions, both are written as 0.
                Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "ScheduledInstallDay", settings.ScheduledInstallDay.HasValue && settings.AuOptions == WindowsUpdateOptions.AutomaticallyDownloadAndInstall ? (int)settings.ScheduledInstallDay.Value : 0, RegistryValueKind.DWord);
                Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "ScheduledInstallTime", settings.ScheduledInstallTime.HasValue && settings.AuOptions == WindowsUpdateOptions.AutomaticallyDownloadAndInstall ? settings.ScheduledInstallTime.Value : 0, RegistryValueKind.DWord);

                // For the automatic download-and-install option with a value present, the flag is
                // 1 or 0 from that value. In every other case it is 1, so a value of false
                // combined with another AUOptions still writes 1.
                Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "NoAutoRebootWithLoggedOnUsers", settings.NoAutoRebootWithLoggedOnUsers.HasValue == true && settings.AuOptions == WindowsUpdateOptions.AutomaticallyDownloadAndInstall ? (settings.NoAutoRebootWithLoggedOnUsers.Value == true ? 1 : 0) : 1, RegistryValueKind.DWord);
                // IncludeRecommendedUpdates is 1 only when the nullable flag is true; null and
                // false both write 0.
                Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "IncludeRecommendedUpdates", (settings.IncludeRecommendedUpdates == true ? 1 : 0), true, RegistryValueKind.DWord);

                // Each of these writers has its own try/catch, so a failure in one is logged and
                // the others still run.
                this.SetWindowsUpdateSettingsAlwaysAutoRebootAtSheduleTime(settings);
                this.SetWindowsUpdateSettingsAllowMUUpdateService(settings);
                this.SetWindowsUpdateSettingsSetActiveHours(settings);
                this.SetWindowsUpdateSettingsSetAutoRestartRequiredNotificationDismissal(settings);
                this.SetClassPolicySoruce(settings);

                Log.Info($"SetWindowsUpdateSettings - success.");
            }
            catch (Exception exception)
            {
                Log.Error(exception, exception.Message);
            }
        }

        /// <summary>
        /// Writes the update-class policy source values from the ClassPolicySource flags. A null
        /// value leaves all five registry values as they are.
        /// </summary>
        private void SetClassPolicySoruce(TalleRex.EnterpriseServer.Base.WindowsAgent.Base.WindowsUpdateSettings settings)
        {
            Log.Info($"ClassPolicySource: {settings.ClassPolicySource}");
            if (settings.ClassPolicySource != null)
            {
                // The Enabled bit decides between writing all four per-class values and deleting
                // them along with UseUpdateClassPolicySource.
                if ((settings.ClassPolicySource & WindowsUpdateClassPolicySource.Enabled) == WindowsUpdateClassPolicySource.Enabled)
                {
                    Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "UseUpdateClassPolicySource", 1, RegistryValueKind.DWord);

                    // Each class flag becomes 1 or 0. For example, Enabled|Feature|Quality writes
                    // UseUpdateClassPolicySource=1, Feature=1, Quality=1, Driver=0 and Other=0.
                    var feature = (settings.ClassPolicySource & WindowsUpdateClassPolicySource.SetPolicyDrivenUpdateSourceForFeatureUpdates) == WindowsUpdateClassPolicySource.SetPolicyDrivenUpdateSourceForFeatureUpdates;
                    var quality = (settings.ClassPolicySource & WindowsUpdateClassPolicySource.SetPolicyDrivenUpdateSourceForQualityUpdates) == WindowsUpdateClassPolicySource.SetPolicyDrivenUpdateSourceForQualityUpdates;
                    var driver = (settings.ClassPolicySource & WindowsUpdateClassPolicySource.SetPolicyDrivenUpdateSourceForDriverUpdates) == WindowsUpdateClassPolicySource.SetPolicyDrivenUpdateSourceForDriverUpdates;
                    var other = (settings.ClassPolicySource & WindowsUpdateClassPolicySource.SetPolicyDrivenUpdateSourceForOtherUpdates) == WindowsUpdateClassPolicySource.SetPolicyDrivenUpdateSourceForOtherUpdates;

                    Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, "SetPolicyDrivenUpdateSourceForFeatureUpdates", (feature ? 1 : 0), RegistryValueKind.DWord);
                    Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, "SetPolicyDrivenUpdateSourceForQualityUpdates", (quality ? 1 : 0), RegistryValueKind.DWord);
                    Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, "SetPolicyDrivenUpdateSourceForDriverUpdates", (driver ? 1 : 0), RegistryValueKind.DWord);
                    Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, "SetPolicyDrivenUpdateSourceForOtherUpdates", (other ? 1 : 0), RegistryValueKind.DWord);
                }
                else
                {
                    // Without the Enabled bit, all five values are deleted even when other class
                    // bits are set.
                    Singleton<RegistryService>.Inst.DeleteHklmKey(AutoUpdateRegistryPath, "UseUpdateClassPolicySource");
                    Singleton<RegistryService>.Inst.DeleteHklmKey(WindowsUpdateRegistryPath, "SetPolicyDrivenUpdateSourceForFeatureUpdates");
                    Singleton<RegistryService>.Inst.DeleteHklmKey(WindowsUpdateRegistryPath, "SetPolicyDrivenUpdateSourceForQualityUpdates");
                    Singleton<RegistryService>.Inst.DeleteHklmKey(WindowsUpdateRegistryPath, "SetPolicyDrivenUpdateSourceForDriverUpdates");
                    Singleton<RegistryService>.Inst.DeleteHklmKey(WindowsUpdateRegistryPath, "SetPolicyDrivenUpdateSourceForOtherUpdates");
                }
            }
        }

        /// <summary>
        /// The Windows Update Agent is a COM server of Windows. Off Windows its objects cannot be
        /// created, and Mono ends the whole process (rather than throwing) when asked to create a
        /// COM object by CLSID, so each call that creates one fails here first, with the exception
        /// COM interop raises where it is missing.
        /// </summary>
        private static void EnsureUpdateAgent()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                throw new PlatformNotSupportedException("The Windows Update Agent (COM) exists only on Windows.");
        }

        /// <summary>
        /// Runs an online search with the same criteria the other methods use and returns true when
        /// at least one update matches.
        /// </summary>
        public bool IsUpdatesAvailable()
        {
            Log.Info($"Checking available updates...");
            // EnsureUpdateAgent throws before any COM object is created when not running on
            // Windows.
            EnsureUpdateAgent();
            // Creates the COM object for this CLSID and casts it to UpdateSession; each call
            // creates a new session.
            var session = (UpdateSession)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE")));

            Log.Info($"Create update searcher.");
            var updateSearcher = session.CreateUpdateSearcher();
            // Only this search sets Online to true; the other searches in this class keep the
            // searcher default.
            updateSearcher.Online = true;

            Log.Info($"Searching...");
            // The criteria select updates that are not installed, not present and not hidden, so
            // an update hidden by HideUpdate is left out of every search in this class.
            var searchResult = updateSearcher.Search("IsInstalled=0 AND IsPresent=0 AND IsHidden=0");

            Log.Info($"Count of available updates {searchResult.Updates.Count}");
            return searchResult.Updates.Count > 0;
        }

        /// <summary>
        /// Hides the first not-installed, non-hidden update whose title matches, ignoring case, so
        /// later searches in this class skip it.
        /// </summary>
        public void HideUpdate(string updateTitle)
        {
            Log.Info($"HideUpdate: searching for '{updateTitle}'...");
            EnsureUpdateAgent();
            var session = (UpdateSession)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE")));
            var updateSearcher = session.CreateUpdateSearcher();

            // The set searched is the same one DownloadUpdates would download, so hiding an update
            // here removes it from the next download run.
            var searchResult = updateSearcher.Search("IsInstalled=0 AND IsPresent=0 AND IsHidden=0");
            for (int i = 0; i < searchResult.Updates.Count; i++)
            {
                if (string.Equals(searchResult.Updates[i].Title, updateTitle, StringComparison.OrdinalIgnoreCase))
                {
                    // Setting IsHidden on the COM update object is what hides it; only the first
                    // match is hidden, even if several share the title.
                    searchResult.Updates[i].IsHidden = true;
                    Log.Info($"HideUpdate: hidden '{updateTitle}'");
                    return;
                }
            }
            // A missing title is logged as a warning and does not throw.
            Log.Warn($"HideUpdate: update not found — '{updateTitle}'");
        }

        /// <summary>
        /// Enables the Windows Update service through the AutomaticUpdates COM object, and only
        /// when it reports as not enabled.
        /// </summary>
        public void EnableUpdateServices()
        {
            Log.Info($"Enabling update services...");
            EnsureUpdateAgent();
            var updateServices = (AutomaticUpdates)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("BFE18E9C-6D87-4450-B37C-E02F0B373803")));

            if (updateServices.ServiceEnabled == false)
            {
                Log.Info($"Not all updates services where enabled. Enabling Now...");

                updateServices.EnableService();

                Log.Info($"Service enable success");
            }
        }

        /// <summary>
        /// Starts a Windows Update scan by running usoclient StartScan, after trying to bring the
        /// services up first.
        /// </summary>
        public bool TriggerUpdateScan()
        {
            try
            {
                Log.Info("TriggerUpdateScan: Starting usoclient StartScan...");
                // Unhealthy services are only logged; the scan is attempted anyway.
                if (!EnsureUpdateServicesRunning())
                {
                    Log.Warn("TriggerUpdateScan: WU services not healthy — attempting scan anyway.");
                }
                // The process output is captured as a string and logged below, trimmed of
                // surrounding white space.
                var resultSupportUsoClient = Singleton<ProcessService>.Inst.StartProcess(
                    "usoclient",
                    "StartScan",
                    System.Diagnostics.ProcessWindowStyle.Hidden, true, false, true);
                Log.Info($"TriggerUpdateScan: usoclient StartScan completed. Output: {resultSupportUsoClient?.Trim()}");
                // True means the process was started and returned without throwing; it does not
                // show that the scan found or applied anything.
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "TriggerUpdateScan: Failed to trigger Windows Update scan.");
                return false;
            }
        }

        /// <summary>
        /// Search for not installed updates and download them.
        /// Returns only updates that are actually downloaded (IsDownloaded == true).
        /// </summary>
        public UpdateCollection DownloadUpdates()
        {
            // Searches, accepts any pending EULAs, downloads, and returns only the updates whose
            // IsDownloaded flag is set afterwards. Its result is meant to be passed to
            // InstallUpdates.
            Log.Info($"DownloadUpdates method started...");

            EnsureUpdateAgent();
            var session = (UpdateSession)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE")));

            Log.Info($"Create update searcher.");
            var updateSearcher = session.CreateUpdateSearcher();

            Log.Info($"Searching...");
            var searchResult = updateSearcher.Search("IsInstalled=0 AND IsPresent=0 AND IsHidden=0");

            // A separate COM collection (this CLSID cast to UpdateCollection) collects the search
            // results so they can be copied into the downloader.
            var searchResultUpdates = (UpdateCollection)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("13639463-00DB-4646-803D-528026140D88")));

            Log.Info($"Available updates count {searchResult.Updates.Count}");

            for (int i = 0; i < searchResult.Updates.Count; i++)
            {
                var update = searchResult.Updates[i];
                Log.Info($"Update name: {update.Title}");

                // EULAs are accepted here because the updates are later installed without user
                // interaction.
                if (update.EulaAccepted == false)
                {
                    Log.Info($"Accept Eula.");
                    update.AcceptEula();
                }

                Log.Info($"Add update to updates collection.");
                searchResultUpdates.Add(update);
            }

            // With no matching updates, the empty collection built above is returned and no
            // downloader is created.
            if (searchResult.Updates.Count > 0)
            {
                // A third collection is filled and assigned to the downloader; its order matches
                // searchResultUpdates, which the filtering loop below relies on.
                var updatesToDownload = (UpdateCollection)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("13639463-00DB-4646-803D-528026140D88")));
                var updateDownloader = session.CreateUpdateDownloader();

                for (int i = 0; i < searchResultUpdates.Count; i++)
                {
                    updatesToDownload.Add(searchResultUpdates[i]);
                }
                updateDownloader.Updates = updatesToDownload;

                Log.Info($"Downloading Updates... This may take several minutes.");
                // Download blocks until the download finishes and is not wrapped, so COM
                // exceptions reach the caller; TryRemediateComError can map their HRESULT to a
                // remediation.
                updateDownloader.Download();

                // Only include updates that were actually downloaded
                var downloadedUpdates = (UpdateCollection)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("13639463-00DB-4646-803D-528026140D88")));
                // Index i reads updatesToDownload even though the loop is bounded by
                // searchResultUpdates.Count; both collections hold the same updates in the same
                // order. For example, three updates with two downloaded return a collection of
                // two.
                for (int i = 0; i < searchResultUpdates.Count; i++)
                {
                    if (updatesToDownload[i].IsDownloaded)
                    {
                        downloadedUpdates.Add(updatesToDownload[i]);
                    }
                }

                Log.Info($"Download Finished");
                return downloadedUpdates;
            }

            return searchResultUpdates;
        }

        /// <summary>
        /// Installs downloaded updates and reports progress per update.
        /// Returns an <see cref="UpdateInstallationResult"/> with aggregate and per-update results.
        /// OverallSuccess is true only when ALL updates return orcSucceeded.
        /// </summary>
        public UpdateInstallationResult InstallUpdates(UpdateCollection downloadedUpdates)
        {
            Log.Info($"Installing updates now...");

            // The result starts empty; every return path below fills only some of its fields.
            var result = new UpdateInstallationResult();

            EnsureUpdateAgent();
            var session = (UpdateSession)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE")));

            // The as-cast makes a failed interface cast return null, which is handled below
            // instead of throwing.
            var updateInstaller = session.CreateUpdateInstaller() as IUpdateInstaller;

            if (updateInstaller == null)
            {
                Log.Error($"Install agent equals null.");
                result.LastError = "UpdateInstaller creation returned null";
                return result;
            }

            // Updates are assigned before the empty check, so an empty collection is attached but
            // Install is never called.
            updateInstaller.Updates = downloadedUpdates;

            Log.Info($"Downloaded updates count: {downloadedUpdates.Count}");

            // An empty collection counts as success with zero updates, which is what
            // DownloadUpdates returns when nothing is pending.
            if (downloadedUpdates.Count == 0)
            {
                Log.Info($"No updates to install — system is up to date.");
                result.OverallSuccess = true;
                return result;
            }

            // Install blocks until every update in the collection has been processed.
            var installationResult = updateInstaller.Install();

            // OverallSuccess follows the aggregate result code, while the counts below come from
            // each update's own result.
            result.OverallSuccess = installationResult.ResultCode == OperationResultCode.orcSucceeded;
            result.RebootRequired = installationResult.RebootRequired;

            // GetUpdateResult(i) is indexed to match downloadedUpdates[i], so the titles and
            // results line up.
            for (int i = 0; i < downloadedUpdates.Count; i++)
            {
                try
                {
                    var ur = installationResult.GetUpdateResult(i);
                    var title = downloadedUpdates[i].Title;
                    var hResult = ur.HResult;

                    if (ur.ResultCode == OperationResultCode.orcSucceeded)
                    {
                        result.SucceededCount++;
                        Log.Info($"Update SUCCEEDED: {title}");
                    }
                    else
                    {
                        result.FailedCount++;
                        // HResult is cast to uint so a negative code prints as eight hex digits;
                        // for example, -2147024891 prints as 0x80070005.
                        result.FailedUpdates.Add($"{title} (0x{(uint)hResult:X8})");
                        Log.Error($"Update FAILED: {title} | ResultCode={ur.ResultCode} | HResult=0x{(uint)hResult:X8}");
                    }
                }
                catch (Exception ex)
                {
                    // An update whose result cannot be read is logged and counted neither as
                    // succeeded nor as failed, so the two counts can add up to less than the
                    // collection size.
                    Log.Warn(ex, $"Could not read result for update index {i}");
                }
            }

            if (result.OverallSuccess)
            {
                Log.Info($"Updates installed successfully ({result.SucceededCount} succeeded).");
                if (result.RebootRequired)
                {
                    Log.Info($"Reboot is required for one or more updates.");
                }
            }
            else
            {
                Log.Error($"Updates install completed with failures: {result.SucceededCount} succeeded, {result.FailedCount} failed.");
                if (result.FailedUpdates.Any())
                {
                    // LastError lists at most the first five failures, joined with "; ".
                    result.LastError = string.Join("; ", result.FailedUpdates.Take(5));
                }
            }

            return result;
        }

        /// <summary>
        /// Resets Windows Update components in a fixed order: stop services, rename the cache
        /// folders, re-register DLLs, reset Winsock, restart the services, then ask the client to
        /// detect updates.
        /// </summary>
        public bool ResetUpdateComponents()
        {
            Log.Info($"ResetUpdateComponents: starting Windows Update component reset...");
            try
            {
                // The services are stopped before the folders are renamed, because a folder with
                // files still open can fail to move.
                foreach (var serviceName in MustRunServices)
                {
                    StopServiceSafe(serviceName);
                }
                // BITS is stopped separately because it is not in MustRunServices.
                StopServiceSafe(BitsServiceName);

                var windowsDir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                // Renaming rather than deleting keeps the old folders as .bak copies; a missing
                // folder is skipped.
                RenameFolderSafe(Path.Combine(windowsDir, "SoftwareDistribution"));
                RenameFolderSafe(Path.Combine(windowsDir, "System32", "catroot2"));

                // Each DLL registration runs in its own try block, so one failure is logged and
                // the rest still run.
                foreach (var dll in DllsToReRegister)
                {
                    try
                    {
                        Singleton<ProcessService>.Inst.StartProcess("regsvr32.exe", "/s " + dll, System.Diagnostics.ProcessWindowStyle.Hidden, true, false, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex, $"ResetUpdateComponents: regsvr32 failed for {dll}");
                    }
                }

                try
                {
                    Singleton<ProcessService>.Inst.StartProcess("netsh", "winsock reset", System.Diagnostics.ProcessWindowStyle.Hidden, true, false, true);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex, "ResetUpdateComponents: netsh winsock reset failed");
                }

                // Sets disabled services to manual and starts them again; its boolean result is
                // ignored here.
                EnsureUpdateServicesRunning();

                try
                {
                    Singleton<ProcessService>.Inst.StartProcess("wuauclt.exe", "/resetauthorization /detectnow", System.Diagnostics.ProcessWindowStyle.Hidden, true, false, true);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex, "ResetUpdateComponents: wuauclt detectnow failed");
                }

                Log.Info($"ResetUpdateComponents: completed successfully.");
                // True is returned even when individual steps failed, because each step logs and
                // absorbs its own error; false comes only from an exception outside those inner
                // handlers.
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "ResetUpdateComponents failed.");
                return false;
            }
        }

        /// <summary>
        /// Makes sure every service in MustRunServices can run: a disabled service is set to manual
        /// and a stopped one is started. BITS is checked through EnsureBitsStartable. Returns false
        /// if any step fails, but always checks every service.
        /// </summary>
        public bool EnsureUpdateServicesRunning()
        {
            // Stays true only while every service and BITS check succeeds; one failure turns it
            // false without stopping the remaining checks.
            var allHealthy = true;
            foreach (var serviceName in MustRunServices)
            {
                try
                {
                    using (var svc = new ServiceController(serviceName))
                    {
                        // A disabled service cannot be started, so its start type is first changed
                        // to demand (manual) with sc.exe.
                        if (svc.StartType == ServiceStartMode.Disabled)
                        {
                            Log.Warn($"Service '{serviceName}' is Disabled — setting start type to Manual.");
                            Singleton<ProcessService>.Inst.StartProcess(
                                "sc.exe", $"config {serviceName} start= demand",
                                System.Diagnostics.ProcessWindowStyle.Hidden, true, false, true);
                            // Refresh is needed because ServiceController caches status, and the
                            // start type was changed by another process.
                            svc.Refresh();
                        }

                        if (svc.Status != ServiceControllerStatus.Running)
                        {
                            Log.Warn($"Service '{serviceName}' is {svc.Status} — starting...");
                            svc.Start();
                            // WaitForStatus throws after 30 seconds if the service has not reached
                            // Running; the catch below then marks the result as unhealthy.
                            svc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                            Log.Info($"Service '{serviceName}' started successfully.");
                        }
                        else
                        {
                            Log.Info($"Service '{serviceName}' is already running.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"Failed to ensure service '{serviceName}' is running.");
                    allHealthy = false;
                }
            }

            // BITS is handled separately
            if (!EnsureBitsStartable())
            {
                // A BITS failure makes the whole result false, just like a failed wuauserv or
                // CryptSvc.
                allHealthy = false;
            }

            return allHealthy;
        }

        /// <summary>
        /// Sets BITS to manual start when it is disabled and starts it when it is stopped,
        /// verifying that it can run. BITS stops on its own when idle.
        /// </summary>
        private bool EnsureBitsStartable()
        {
            try
            {
                using (var svc = new ServiceController(BitsServiceName))
                {
                    // Same disabled-to-manual step as in EnsureUpdateServicesRunning, followed by
                    // Refresh so the status read below is current.
                    if (svc.StartType == ServiceStartMode.Disabled)
                    {
                        Log.Warn($"BITS is Disabled — setting start type to Manual.");
                        Singleton<ProcessService>.Inst.StartProcess(
                            "sc.exe", $"config BITS start= demand",
                            System.Diagnostics.ProcessWindowStyle.Hidden, true, false, true);
                        svc.Refresh();
                    }

                    // Anything other than Running, including a pending state, leads to a Start
                    // call; Start on a service that is already starting throws, which the catch
                    // turns into false.
                    if (svc.Status != ServiceControllerStatus.Running)
                    {
                        Log.Info($"BITS is stopped — verifying it can start...");
                        svc.Start();
                        svc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                        Log.Info($"BITS started successfully (verification complete — it will stop on its own when idle).");
                    }
                    else
                    {
                        Log.Info($"BITS is already running (transfer may be active).");
                    }
                    // Reached only when no exception was thrown, meaning BITS is either running or
                    // was started within 30 seconds.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"BITS cannot be started — Windows Update downloads will fail.");
                // Any failure in the query, the sc.exe call, Start or the wait returns false.
                return false;
            }
        }

        /// <summary>
        /// Picks a remediation for a Windows Update COM error based on its HRESULT.
        /// </summary>
        public bool TryRemediateComError(COMException ex)
        {
            // The signed HResult is cast to uint so it can be matched against the hex case labels.
            var code = (uint)ex.HResult;

            switch (code)
            {
                // Update services not running or unreachable
                case 0x800706BA: // RPC server unavailable
                // Returns the result of restarting the services, so true means all services are
                // now healthy.
                case 0x80240022:
                    Log.Warn($"WU COM error 0x{code:X8} — restarting update services...");
                    return EnsureUpdateServicesRunning();

                // Damaged update components
                case 0x80070002: // ERROR_FILE_NOT_FOUND
                // These codes lead to a full component reset, which nearly always returns true
                // (see ResetUpdateComponents).
                case 0x80244010:
                case 0x80248007:
                    Log.Warn($"WU COM error 0x{code:X8} — resetting update components...");
                    return ResetUpdateComponents();

                // Another operation in progress
                case 0x80240016:
                case 0x8024001E:
                    Log.Info($"WU COM error 0x{code:X8} — another operation in progress, caller should retry.");
                    // True here does not mean anything was fixed; it tells the caller that a retry
                    // is worthwhile.
                    return true;

                // Access denied / elevation
                case 0x80070005: // ERROR_ACCESS_DENIED
                    Log.Error($"WU COM error 0x{code:X8} — Access denied. Agent may need elevated permissions.");
                    // False marks a condition this method cannot fix; the network case below and
                    // every unlisted code also return false.
                    return false;

                // Network-level
                case 0x8024402C:
                    Log.Warn($"WU COM error 0x{code:X8} — Network connectivity issue with update server.");
                    return false;

                default:
                    Log.Error($"Unhandled WU COM error 0x{code:X8}: {ex.Message}");
                    return false;
            }
        }

        /// <summary>
        /// Checks Windows Update health and, when a fault is found, attempts remediation at most
        /// once. The WuHealthRemediationAttempted flag is set before remediation and cleared only
        /// by a fully healthy check, so repeated faults keep reporting Error without remediating
        /// again. Every path stores the status, last error and check time in DeviceSettings for
        /// GetPersistedHealthInfo and IsHealthCheckDue.
        /// </summary>
        public WindowsUpdateHealthInfo CheckAndRemediateHealth()
        {
            // The parent agent knows whether an update install is running.
            var isUpdateInProgress = Singleton<WindowsService>.Inst.IsUpdateInProgress;
            Log.Info($"CheckAndRemediateHealth: starting Windows Update health check... (update in progress: {isUpdateInProgress})");

            // Disk space and last search date are reported in every outcome but never affect the
            // health decision.
            var health = new WindowsUpdateHealthInfo
            {
                CheckTimeUtc      = DateTime.UtcNow,
                FreeDiskSpaceMB   = GetSystemDriveFreeMB(),
                LastSearchSuccessDate = GetLastSearchSuccessDate()
            };

            // Check each service
            foreach (var serviceName in MustRunServices)
            {
                // A service that cannot be queried keeps its flag at its default value, and so
                // counts as a fault unless that default is true.
                try
                {
                    using (var svc = new ServiceController(serviceName))
                    {
                        var isRunning = svc.Status == ServiceControllerStatus.Running;
                        // Only the two names in MustRunServices have a case here, so a name added
                        // to that array would be checked but not recorded.
                        switch (serviceName)
                        {
                            case "wuauserv":  health.WuServiceRunning = isRunning; break;
                            case "CryptSvc":  health.CryptSvcRunning = isRunning; break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn(ex, $"CheckAndRemediateHealth: could not query service '{serviceName}'");
                }
            }

            // Check BITS
            try
            {
                using (var svc = new ServiceController(BitsServiceName))
                {
                    // BITS counts as healthy when its start type is not Disabled; it does not have
                    // to be running.
                    health.BitsServiceHealthy = svc.StartType != ServiceStartMode.Disabled;
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, $"CheckAndRemediateHealth: could not query BITS service");
                health.BitsServiceHealthy = false;
            }

            // Probe WU COM responsiveness
            health.WuApiResponsive = IsWuApiResponsive();

            // Check reboot pending
            health.RebootPendingForUpdates = Singleton<WindowsService>.Inst.RebootPending;

            // Determine overall health based on service running state, BITS availability, and WU API responsiveness
            var allServicesRunning = health.WuServiceRunning && health.BitsServiceHealthy && health.CryptSvcRunning && health.WuApiResponsive;

            // All four checks must pass; a reboot pending or low disk space does not make the
            // result unhealthy.
            if (allServicesRunning)
            {
                Log.Info($"CheckAndRemediateHealth: all checks passed — healthy.");
                health.Status = "Healthy";
                // A healthy result clears the remediation flag, so a later fault can be remediated
                // again.
                DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthRemediationAttempted, false);
                DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthLastError, null);
                DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthStatus, "Healthy");
                DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthLastCheckUtc, DateTime.UtcNow.ToString("O"));

                return health;
            }

            // A Windows Update install is in progress — restarting or resetting the update
            // services would break it, so only the current state is reported.
            if (isUpdateInProgress)
            {
                // This branch does not set the remediation flag, so remediation can still run once
                // the install has finished.
                Log.Info($"CheckAndRemediateHealth: faults detected but update install in progress — skipping remediation, reporting current state.");
                health.Status    = "Error";
                // The suffix marks this error as deferred rather than final. For example,
                // "wuauserv not running (remediation deferred — update install in progress)".
                health.LastError = BuildFaultDescription(health) +
                    " (remediation deferred — update install in progress)";

                DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst,
                    DeviceSettingKeys.WuHealthStatus, health.Status);
                DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst,
                    DeviceSettingKeys.WuHealthLastError, health.LastError);
                DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst,
                    DeviceSettingKeys.WuHealthLastCheckUtc, DateTime.UtcNow.ToString("O"));

                return health;
            }

            // Remediation runs only once until the next healthy check.
            if (DeviceSettingsHelper.Get<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthRemediationAttempted))
            {
                // The flag is still set from an earlier run, so the faults are reported without
                // remediating again until a healthy check clears it.
                Log.Warn($"CheckAndRemediateHealth: faults still present after previous remediation — keeping Error state.");
                health.Status               = "Error";
                health.RemediationAttempted = true;
                health.LastError            = BuildFaultDescription(health);

                DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthStatus, "Error");
                DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthLastError, health.LastError);
                DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthLastCheckUtc, DateTime.UtcNow.ToString("O"));

                return health;
            }

            Log.Info($"CheckAndRemediateHealth: faults detected — attempting one-time remediation...");
            health.RemediationAttempted = true;
            // The flag is saved before remediation starts, so a crash or hang during remediation
            // still counts as the one attempt.
            DeviceSettingsHelper.Set<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthRemediationAttempted, true);

            // Services are started first; the heavier component reset runs only when the COM probe
            // failed.
            EnsureUpdateServicesRunning();
            if (!health.WuApiResponsive)
            {
                ResetUpdateComponents();
            }
            // Re-check post-remediation state
            health.WuServiceRunning  = IsServiceRunning("wuauserv");
            // After remediation, every check is read again through the same helpers used by
            // GetPersistedHealthInfo, and the COM API is probed again.
            health.BitsServiceHealthy = IsBitsHealthy();
            health.CryptSvcRunning   = IsServiceRunning("CryptSvc");
            health.WuApiResponsive   = IsWuApiResponsive();
            // Any fault still present gives Error with a description; otherwise the status becomes
            // Remediated, which is not the same as Healthy, so the remediation flag stays set
            // until a later check finds everything healthy.
            if (!health.WuServiceRunning || !health.BitsServiceHealthy || !health.CryptSvcRunning || !health.WuApiResponsive)
            {
                health.Status    = "Error";
                health.LastError = BuildFaultDescription(health);
                Log.Error($"CheckAndRemediateHealth: remediation did not resolve all faults — {health.LastError}");
            }
            else
            {
                health.Status    = "Remediated";
                Log.Info($"CheckAndRemediateHealth: remediation succeeded — all checks now pass.");
            }

            // LastError is stored even when null after a successful remediation, which clears any
            // earlier error.
            DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthStatus, health.Status);
            DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthLastError, health.LastError);
            DeviceSettingsHelper.Set<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthLastCheckUtc, DateTime.UtcNow.ToString("O"));

            return health;
        }

        /// <summary>
        /// Combines the stored health status with live values read now; the COM API is not probed,
        /// so WuApiResponsive keeps its default.
        /// </summary>
        public WindowsUpdateHealthInfo GetPersistedHealthInfo()
        {
            // A status that was never stored is reported as "Unknown".
            var health = new WindowsUpdateHealthInfo
            {
                Status                                        = DeviceSettingsHelper.Get<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthStatus) ?? "Unknown",
                LastError                                     = DeviceSettingsHelper.Get<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthLastError),
                RemediationAttempted                          = DeviceSettingsHelper.Get<bool>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthRemediationAttempted),
            };

            // The stored time was written with the "O" round-trip format, and RoundtripKind keeps
            // its UTC kind when parsed back; a missing or unparsable value leaves CheckTimeUtc at
            // its default.
            if (DateTime.TryParse(DeviceSettingsHelper.Get<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthLastCheckUtc), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var parsed))
            {
                health.CheckTimeUtc = parsed;
            }

            // Also do a quick live service check for the info panel
            health.WuServiceRunning   = IsServiceRunning("wuauserv");
            health.BitsServiceHealthy = IsBitsHealthy();
            health.CryptSvcRunning    = IsServiceRunning("CryptSvc");
            // The reboot flag, disk space and last search date are read live here, the same way
            // the full check reads them.
            health.RebootPendingForUpdates = Singleton<WindowsService>.Inst.RebootPending;
            health.FreeDiskSpaceMB    = GetSystemDriveFreeMB();
            health.LastSearchSuccessDate = GetLastSearchSuccessDate();

            return health;
        }

        /// <summary>
        /// Returns true when no health check time is stored, when the stored time cannot be parsed,
        /// or when at least HealthCheckIntervalHours have passed.
        /// </summary>
        public bool IsHealthCheckDue()
        {
            var lastCheckUtc = DeviceSettingsHelper.Get<string>(Singleton<DeviceSettings>.Inst, DeviceSettingKeys.WuHealthLastCheckUtc);
            // The first run, with nothing stored yet, always counts as due.
            if (string.IsNullOrEmpty(lastCheckUtc))
                return true;

            if (DateTime.TryParse(lastCheckUtc, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var lastCheck))
            {
                var elapsed = DateTime.UtcNow - lastCheck;
                // For example, a check stored at 10:00 UTC is not due at 15:59 (5.98 hours) and
                // becomes due at 16:00 (6.0 hours).
                return elapsed.TotalHours >= HealthCheckIntervalHours;
            }

            // An unparsable time counts as due, so the next check writes a valid time again.
            return true;
        }

        /// <summary>
        /// Reads the Windows Update policy values written by SetWindowsUpdateSettings and its
        /// helpers, and returns null if any read or conversion throws.
        /// </summary>
        public DeviceInfo_WindowsUpdateSettings GetWindowsUpdateSettings()
        {
            Log.Info($"Getting of windows update settings - start");
            DeviceInfo_WindowsUpdateSettings result = null;

            try
            {
                // Each value is converted from its raw registry object, so a missing value becomes
                // null rather than a default, except AutoRestartRequiredNotificationDismissal,
                // which falls back to the enum default.
                result = new DeviceInfo_WindowsUpdateSettings()
                {
                    AutoUpdateEnabled = !this.FormatHklmKeyToBool(Singleton<RegistryService>.Inst.GetHklmKey(AutoUpdateRegistryPath, "NoAutoUpdate")),

                    AutoUpdateOptions = this.FormatHklmKeyToEnum<WindowsUpdateOptions>(Singleton<RegistryService>.Inst.GetHklmKey(AutoUpdateRegistryPath, "AUOptions")),

                    ScheduledInstallDay = this.FormatHklmKeyToEnum<WindowsUpdateDayOfWeen>(Singleton<RegistryService>.Inst.GetHklmKey(AutoUpdateRegistryPath, "ScheduledInstallDay")),

                    ScheduledInstallTime = this.FormatHklmKeyToInt(Singleton<RegistryService>.Inst.GetHklmKey(AutoUpdateRegistryPath, "ScheduledInstallTime")),

                    NoAutoRebootWithLoggedOnUsers = this.FormatHklmKeyToBool(Singleton<RegistryService>.Inst.GetHklmKey(AutoUpdateRegistryPath, "NoAutoRebootWithLoggedOnUsers")),

                    IncludeRecommendedUpdates = this.FormatHklmKeyToBool(Singleton<RegistryService>.Inst.GetHklmKey(AutoUpdateRegistryPath, "IncludeRecommendedUpdates")),

                    AllowMUUpdateService = this.FormatHklmKeyToBool(Singleton<RegistryService>.Inst.GetHklmKey(AutoUpdateRegistryPath, "AllowMUUpdateService")),

                    AlwaysAutoRebootAtScheduledTime = this.FormatHklmKeyToBool(Singleton<RegistryService>.Inst.GetHklmKey(AutoUpdateRegistryPath, "AlwaysAutoRebootAtScheduledTime")),

                    AlwaysAutoRebootAtScheduledTimeMinutes = this.FormatHklmKeyToInt(Singleton<RegistryService>.Inst.GetHklmKey(AutoUpdateRegistryPath, "AlwaysAutoRebootAtScheduledTimeMinutes")),

                    SetActiveHours = this.FormatHklmKeyToBool(Singleton<RegistryService>.Inst.GetHklmKey(WindowsUpdateRegistryPath, "SetActiveHours")),

                    ActiveHoursStart = this.FormatHklmKeyToInt(Singleton<RegistryService>.Inst.GetHklmKey(WindowsUpdateRegistryPath, "ActiveHoursStart")),

                    ActiveHoursEnd = this.FormatHklmKeyToInt(Singleton<RegistryService>.Inst.GetHklmKey(WindowsUpdateRegistryPath, "ActiveHoursEnd")),

                    SetAutoRestartRequiredNotificationDismissal = this.FormatHklmKeyToBool(Singleton<RegistryService>.Inst.GetHklmKey(WindowsUpdateRegistryPath, "SetAutoRestartRequiredNotificationDismissal")),

                    AutoRestartRequiredNotificationDismissal = this.FormatHklmKeyToEnum<AutoRestartRequiredNotificationDismissalEnum>(Singleton<RegistryService>.Inst.GetHklmKey(WindowsUpdateRegistryPath, "AutoRestartRequiredNotificationDismissal")) ?? default(AutoRestartRequiredNotificationDismissalEnum)
                };
            }
            catch (Exception exception)
            {
                Log.Error(exception, exception.Message);
            }
            finally
            {
                Log.Info($"Getting of windows update settings - End");
            }

            return result;
        }

        private void SetWindowsUpdateSettingsAlwaysAutoRebootAtSheduleTime(TalleRex.EnterpriseServer.Base.WindowsAgent.Base.WindowsUpdateSettings settings)
        {
            try
            {
                // Writes the reboot flag as 1 or 0 together with the minutes value, which is kept
                // inside 15 to 180.
                Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "AlwaysAutoRebootAtScheduledTime", (settings.AlwaysAutoRebootAtScheduledTime ? 1 : 0), RegistryValueKind.DWord);
                // Any value outside 15 to 180 is replaced with 15 rather than clamped to the
                // nearest limit. For example, 10 becomes 15, 200 becomes 15, and 60 stays 60.
                Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "AlwaysAutoRebootAtScheduledTimeMinutes", (settings.AlwaysAutoRebootAtScheduledTimeMinutes < 15 || settings.AlwaysAutoRebootAtScheduledTimeMinutes > 180) ? 15 : settings.AlwaysAutoRebootAtScheduledTimeMinutes, RegistryValueKind.DWord);
            }
            catch (Exception exception)
            {
                Log.Error(exception, $"Error on setup 'Always Auto Reboot At Scheduled Time' properties. Message:'{exception.Message}'");
            }
        }

        private void SetWindowsUpdateSettingsAllowMUUpdateService(TalleRex.EnterpriseServer.Base.WindowsAgent.Base.WindowsUpdateSettings settings)
        {
            try
            {
                // Writes AllowMUUpdateService as 1 or 0 under the AU subkey, where
                // GetWindowsUpdateSettings reads it back.
                Singleton<RegistryService>.Inst.SetHklmKey(AutoUpdateRegistryPath, "AllowMUUpdateService", (settings.AllowMUUpdateService ? 1 : 0), RegistryValueKind.DWord);
            }
            catch (Exception exception)
            {
                Log.Error(exception, $"Error on setup 'AllowMUUpdateService' property. Message:'{exception.Message}'");
            }
        }

        private void SetWindowsUpdateSettingsSetActiveHours(TalleRex.EnterpriseServer.Base.WindowsAgent.Base.WindowsUpdateSettings settings)
        {
            try
            {
                Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, "SetActiveHours", (settings.SetActiveHours ? 1 : 0), RegistryValueKind.DWord);
                // The start and end hours are written as given, with no range check, and are
                // stored even when SetActiveHours is false.
                Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, "ActiveHoursStart", settings.ActiveHoursStart, RegistryValueKind.DWord);
                Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, "ActiveHoursEnd", settings.ActiveHoursEnd, RegistryValueKind.DWord);
            }
            catch (Exception exception)
            {
                Log.Error(exception, $"Error on setup 'ActiveHours' properties. Message:'{exception.Message}'");
            }
        }

        private void SetWindowsUpdateSettingsSetAutoRestartRequiredNotificationDismissal(TalleRex.EnterpriseServer.Base.WindowsAgent.Base.WindowsUpdateSettings settings)
        {
            try
            {
                // The enable flag and the dismissal value are written in one try block, so if the
                // first write throws the second is skipped.
                Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, "SetAutoRestartRequiredNotificationDismissal", (settings.SetAutoRestartRequiredNotificationDismissal ? 1 : 0), RegistryValueKind.DWord);
                // Auto is written as 1. Every other value is written as its numeric
                // enum value.
                Singleton<RegistryService>.Inst.SetHklmKey(WindowsUpdateRegistryPath, "AutoRestartRequiredNotificationDismissal", (settings.AutoRestartRequiredNotificationDismissal == AutoRestartRequiredNotificationDismissalEnum.Auto ? 1 : (int)settings.AutoRestartRequiredNotificationDismissal), RegistryValueKind.DWord);
            }
            catch (Exception exception)
            {
                Log.Error(exception, $"Error on setup 'ActiveHours' properties. Message:'{exception.Message}'");
            }
        }

        /// <summary>
        /// Stops a service if it is running or starting and waits up to 30 seconds. On any failure
        /// it kills the service's processes with taskkill and ignores any error from that.
        /// </summary>
        private void StopServiceSafe(string serviceName)
        {
            try
            {
                using (var svc = new ServiceController(serviceName))
                {
                    // Services that are already stopped, stopping or paused are left untouched.
                    if (svc.Status == ServiceControllerStatus.Running || svc.Status == ServiceControllerStatus.StartPending)
                    {
                        Log.Info($"Stopping service '{serviceName}'...");
                        svc.Stop();
                        svc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                        Log.Info($"Service '{serviceName}' stopped.");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, $"Could not stop service '{serviceName}' cleanly — forcing via taskkill.");
                try
                {
                    // The /fi SERVICES filter selects the processes that host the named service,
                    // which can include other services sharing that process.
                    Singleton<ProcessService>.Inst.StartProcess(
                        "taskkill", $"/f /fi \"SERVICES eq {serviceName}\"",
                        System.Diagnostics.ProcessWindowStyle.Hidden, true, false, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Moves a folder aside under a timestamped name instead of deleting it, and skips folders
        /// that do not exist.
        /// </summary>
        private void RenameFolderSafe(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                Log.Info($"RenameFolderSafe: '{folderPath}' does not exist — skipping.");
                return;
            }

            // The suffix is the local time in yyyyMMddHHmmss form, so each reset makes a distinct
            // backup unless two run within the same second, in which case the move fails and is
            // logged.
            var backupPath = folderPath + ".bak." + DateTime.Now.ToString("yyyyMMddHHmmss");
            try
            {
                Log.Info($"Renaming '{folderPath}' -> '{backupPath}'");
                // A failed move, for example because files are still in use, is only logged.
                Directory.Move(folderPath, backupPath);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, $"RenameFolderSafe: could not rename '{folderPath}'");
            }
        }

        /// <summary>
        /// Asks the Windows Update Agent whether its installer is busy; any error, including
        /// running off Windows, returns false.
        /// </summary>
        public bool IsWindowsUpdateInstalling()
        {
            try
            {
                EnsureUpdateAgent();
                var session = (UpdateSession)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE")));
                var updateInstaller = session.CreateUpdateInstaller();
                if (updateInstaller != null && updateInstaller.IsBusy)
                {
                    Log.Info($"IsWindowsUpdateInstalling: IUpdateInstaller.IsBusy is true.");
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Warn(ex, $"IsWindowsUpdateInstalling: failed to query WU install state, assuming not installing.");
                return false;
            }
        }

        /// <summary>
        /// Returns false both for a stopped service and for one that cannot be queried, for example
        /// because it does not exist.
        /// </summary>
        private bool IsServiceRunning(string serviceName)
        {
            try
            {
                using (var svc = new ServiceController(serviceName))
                {
                    return svc.Status == ServiceControllerStatus.Running;
                }
            }
            catch
            {
                return false;
            }
        }

        private bool IsBitsHealthy()
        {
            try
            {
                using (var svc = new ServiceController(BitsServiceName))
                {
                    // Like the health check, this treats any start type other than Disabled as
                    // healthy.
                    return svc.StartType != ServiceStartMode.Disabled;
                }
            }
            catch
            {
                return false;
            }
        }

        private bool IsWuApiResponsive()
        {
            // Quick WU search call — if this hangs or throws, WU is not responsive.
            // Uses a Task with 60s timeout so a hung COM call doesn't block automation.
            try
            {
                // The COM work runs on a pool thread so that a hung call can be abandoned after
                // the timeout below.
                var task = Task.Run(() =>
                {
                    EnsureUpdateAgent();
                    var session = (UpdateSession)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE")));
                    var searcher = session.CreateUpdateSearcher();
                    searcher.GetTotalHistoryCount();
                    return true;
                });
                // On timeout, Wait returns false and the method returns false, but the task is not
                // cancelled and may keep running. An exception inside the task, including from
                // EnsureUpdateAgent, comes out of Wait wrapped in an AggregateException and is
                // caught below.
                return task.Wait(TimeSpan.FromSeconds(60)) && task.Result;
            }
            catch (Exception ex)
            {
                Log.Warn(ex, $"IsWuApiResponsive: WUApiLib COM is not responsive.");
                return false;
            }
        }

        /// <summary>
        /// Returns the free space on the drive holding the system directory, in whole megabytes.
        /// </summary>
        private long GetSystemDriveFreeMB()
        {
            try
            {
                var drive = new DriveInfo(Path.GetPathRoot(Environment.SystemDirectory));
                // Integer division drops any fraction; for example, 5,368,709,120 bytes gives
                // 5120.
                return drive.AvailableFreeSpace / (1024 * 1024);
            }
            catch
            {
                // A value of -1 means the drive could not be read and cannot be mistaken for a
                // real amount of free space.
                return -1;
            }
        }

        /// <summary>
        /// Builds a readable list of the failed checks; for example, wuauserv stopped and COM
        /// unresponsive gives "wuauserv not running, WUApiLib COM unresponsive".
        /// </summary>
        private string BuildFaultDescription(WindowsUpdateHealthInfo health)
        {
            var faults = new System.Collections.Generic.List<string>();
            if (!health.WuServiceRunning)   faults.Add("wuauserv not running");
            if (!health.BitsServiceHealthy)  faults.Add("BITS is Disabled or cannot start");
            if (!health.CryptSvcRunning)     faults.Add("CryptSvc not running");
            if (!health.WuApiResponsive)     faults.Add("WUApiLib COM unresponsive");
            
            // When no check failed, the result is an empty string rather than null.
            return string.Join(", ", faults);
        }

        /// <summary>
        /// Returns the last successful search time from the AutomaticUpdates results as UTC, or
        /// null when there is none or it cannot be read.
        /// </summary>
        private DateTime? GetLastSearchSuccessDate()
        {
            try
            {
                EnsureUpdateAgent();
                var automaticUpdates = (AutomaticUpdates)Activator.CreateInstance(
                    Type.GetTypeFromCLSID(new Guid("BFE18E9C-6D87-4450-B37C-E02F0B373803")));
                var results       = automaticUpdates.Results;
                // dynamic defers the comparison and the conversion below to run time, based on the
                // actual value returned by the COM property.
                dynamic lastSearchSuccess = results.LastSearchSuccessDate;
                // A value equal to DateTime.MinValue is treated as never searched and returns
                // null.
                if (lastSearchSuccess > DateTime.MinValue)
                {
                    return lastSearchSuccess.ToUniversalTime();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, $"GetLastSearchSuccessDate: could not query IAutomaticUpdates.Results");
            }
            return null;
        }

        #region [REG]

        /// <summary>
        /// A registry value counts as empty when it is null or its string form is empty.
        /// </summary>
        private bool CheckIfHklmKeyEmpty(object KeyValue)
        {
            return KeyValue == null || string.IsNullOrEmpty(KeyValue.ToString());
        }

        private bool? FormatHklmKeyToBool(Object KeyValue)
        {
            if (this.CheckIfHklmKeyEmpty(KeyValue))
            {
                return null;
            }
            // Only the string "1" is true, so 0, 2 or any other text gives false, while an empty
            // value gives null.
            return (KeyValue.ToString() == "1");
        }

        private int? FormatHklmKeyToInt(Object KeyValue)
        {
            if (this.CheckIfHklmKeyEmpty(KeyValue))
            {
                return null;
            }
            // A value that cannot be parsed is logged, and the 0 left by TryParse is returned
            // instead of null.
            if (!int.TryParse(KeyValue.ToString(), out int result))
            {
                Log.Error($"Cannot convert value '{result}' to int.");
            }
            return result;
        }

        /// <summary>
        /// Converts a raw registry value to a nullable enum; an empty value gives null.
        /// </summary>
        private T? FormatHklmKeyToEnum<T>(Object KeyValue) where T : struct
        {
            if (this.CheckIfHklmKeyEmpty(KeyValue))
            {
                return null;
            }
            // Enum.TryParse accepts either a member name or a number, so a DWORD read as "4"
            // becomes the member whose value is 4, and a number with no named member still parses.
            if (!Enum.TryParse(KeyValue.ToString(), out T result))
            {
                Log.Error($"Cannot convert value '{result.ToString()}' to enum '{typeof(T).Name}'.");
            }
            // On a failed parse the returned value is default(T), not null, so callers cannot tell
            // it apart from a stored value equal to the enum's zero member.
            return result;
        }

        #endregion
    }
}
