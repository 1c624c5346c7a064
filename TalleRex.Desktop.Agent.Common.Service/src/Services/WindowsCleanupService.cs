using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Windows Disk Cleanup (cleanmgr) with the categories the organization chose. Each category
    /// is a VolumeCaches handler; its StateFlags0064 value (2 = selected) forms the cleanmgr
    /// profile 64 that /sagerun:64 runs.
    /// </summary>
    public class WindowsCleanupService : Singleton<WindowsCleanupService>
    {
        private const string VolumeCachesPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches";
        private const string StateFlags = "StateFlags0064";
        private const int ProfileNumber = 64;

        private WindowsCleanupService()
        {
        }

        private static IEnumerable<KeyValuePair<string, bool>> Handlers(CleanupSettings s)
        {
            yield return new KeyValuePair<string, bool>("Temporary Setup Files", s.TemporarySetupFiles);
            yield return new KeyValuePair<string, bool>("Old ChkDsk Files", s.OldChkdskFiles);
            yield return new KeyValuePair<string, bool>("Setup Log Files", s.SetupLogFiles);
            yield return new KeyValuePair<string, bool>("Update Cleanup", s.WindowsUpdateCleanup);
            yield return new KeyValuePair<string, bool>("Windows Defender", s.MicrosoftDefenderAntivirus);
            yield return new KeyValuePair<string, bool>("Diagnostic Data Viewer database files", s.DiagnosticDataViewerDatabaseFiles);
            yield return new KeyValuePair<string, bool>("Downloaded Program Files", s.DownloadedProgramFiles);
            yield return new KeyValuePair<string, bool>("Internet Cache Files", s.TemporaryInternetFiles);
            yield return new KeyValuePair<string, bool>("System error memory dump files", s.SystemErrorMemoryDumpFiles);
            yield return new KeyValuePair<string, bool>("System error minidump files", s.SystemErrorMinidumpFiles);
            yield return new KeyValuePair<string, bool>("Windows Error Reporting Files", s.WindowsErrorReports);
            yield return new KeyValuePair<string, bool>("BranchCache", s.BranchCache);
            yield return new KeyValuePair<string, bool>("D3D Shader Cache", s.DirectXShaderCache);
            yield return new KeyValuePair<string, bool>("Delivery Optimization Files", s.DeliveryOptimizationFiles);
            yield return new KeyValuePair<string, bool>("Language Pack", s.LanguageResourcesFiles);
            yield return new KeyValuePair<string, bool>("Recycle Bin", s.RecycleBin);
            yield return new KeyValuePair<string, bool>("RetailDemo Offline Content", s.RetailDemoOfflineContent);
            yield return new KeyValuePair<string, bool>("Temporary Files", s.TemporaryFiles);
            yield return new KeyValuePair<string, bool>("Thumbnail Cache", s.Thumbnails);
            yield return new KeyValuePair<string, bool>("User file versions", s.UserFileHistory);
            yield return new KeyValuePair<string, bool>("Content Indexer Cleaner", s.CatalogFilesForContentIndexer);
            yield return new KeyValuePair<string, bool>("DownloadsFolder", s.Downloads);
            yield return new KeyValuePair<string, bool>("Offline Pages Files", s.OfflineFiles);
            yield return new KeyValuePair<string, bool>("Windows Upgrade Log Files", s.WindowsUpgradeLogFiles);
        }

        /// <summary>
        /// Writes the chosen categories into the cleanmgr profile; null settings clear it.
        /// </summary>
        public void SetCleanupSettings(CleanupSettings settings)
        {
            foreach (var handler in Handlers(settings ?? new CleanupSettings()))
            {
                using (var key = Registry.LocalMachine.OpenSubKey(VolumeCachesPath + "\\" + handler.Key, true))
                {
                    if (key == null)
                        continue;
                    if (handler.Value)
                        key.SetValue(StateFlags, 2, RegistryValueKind.DWord);
                    else
                        key.DeleteValue(StateFlags, false);
                }
            }
        }

        /// <summary>
        /// Sets the profile from the settings and runs Disk Cleanup with it.
        /// </summary>
        public void RunWindowsDiskCleanup(CleanupSettings settings)
        {
            SetCleanupSettings(settings);
            Log.Info("Running Windows disk cleanup...");
            Singleton<ProcessService>.Inst.StartProcess("cleanmgr.exe", "/sagerun:" + ProfileNumber, ProcessWindowStyle.Hidden, true, false, false);
        }
    }
}
