/*
 * Reports whether Outlook is installed, which version and bitness it has and whether it is
 * running, and closes, kills or starts it. The version comes from the executable path in the App
 * Paths registry keys, with a COM Outlook object as fallback, and GetOutlookBitness builds its
 * Office registry path from that version. CloseOrKillOutlook tries closing the explorer window
 * before ending processes, and ReopenOutlook runs both steps before starting Outlook again.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using TalleRex.Desktop.Agent.Common.Services;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    public class OutlookService : Singleton<OutlookService>
    {
        public const string OfficeGeneralRegistryPath = "Software\\Microsoft\\Office";

        private OutlookService()
        {
        }

        public bool IsOutlookInstalled()
        {
            this.Log.Info("Check if outlook is installed.");
            // Only checks that a COM class is registered under this ProgID; Outlook is not
            // started.
            return Type.GetTypeFromProgID("Outlook.Application") != null;
        }

        public string GetInstalledOutlookVersion()
        {
            this.Log.Info("Get Installed Outlook Version...");
            try
            {
                var outlookVersion = (string)null;
                try
                {
                        var keyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE";
                        var keyName2 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE";
                        // The key's default value holds the executable path; a missing key gives
                        // null through ?. and a missing value gives the empty-string default, so
                        // both fall through to the next lookup.
                        var path = Registry.LocalMachine.OpenSubKey(keyName)?.GetValue(string.Empty, string.Empty).ToString();

                        if (string.IsNullOrEmpty(path))
                        {
                            path = Registry.LocalMachine.OpenSubKey(keyName2)
                                ?.GetValue(string.Empty, string.Empty).ToString();
                        }

                        if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
                        {
                            // The version comes from the file's version resource rather than from
                            // Outlook itself.
                            outlookVersion = FileVersionInfo.GetVersionInfo(path).FileVersion;
                        }
                }
                catch (Exception exception)
                {
                    // Registry or file errors are only logged, so the COM fallback below still
                    // runs.
                    this.Log.Error(exception, "GetInstalledOutlookVersion - skip error of getting outlook version from registry.");
                }

                if (string.IsNullOrEmpty(outlookVersion))
                {
                    // Creating the automation object can start an Outlook process when none is
                    // running.
                    var outlookApp = new Microsoft.Office.Interop.Outlook.Application();
                    outlookVersion = outlookApp.Version;
                }

                this.Log.Info("AppVersion: " + outlookVersion);
                return outlookVersion;
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, "GetInstalledOutlookVersion");
                // Every failure, including one from the COM fallback, reaches callers as a
                // NotSupportedException wrapping the original.
                throw new NotSupportedException(ex.Message, ex);
            }
        }

        public string GetOutlookBitness()
        {
            this.Log.Info("Getting outlook bitness...");
            try
            {
                var outlookVersion = this.GetInstalledOutlookVersion();
                this.Log.Info("App version: " + outlookVersion);
                var appVersionShort = outlookVersion.Split('.');
                // Keeps major and minor only, e.g. "16.0.4266.1001" gives "16.0"; a version with
                // no dot makes the index throw, which the catch below turns into null.
                var version = appVersionShort[0] + "." + appVersionShort[1];
                var subkey1 = "Software\\Microsoft\\Office\\" + version + "\\Outlook";
                var subkey2 = "Software\\Wow6432Node\\Microsoft\\Office\\" + version + "\\Outlook";
                // The Wow6432Node path is read first, and the plain path only when that gives
                // null.
                var bitness = RegistryService.Inst.GetHklmKeyX64(subkey2, "Bitness")?.ToString()
                    ?? RegistryService.Inst.GetHklmKeyX64(subkey1, "Bitness")?.ToString();
                this.Log.Info("Bitness: " + bitness);
                return bitness;
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, ex.Message);
                // Null means either an error or no Bitness value under either path.
                return null;
            }
        }

        public void StartOutlook()
        {
            this.Log.Info("Starting otlook...");
            // No path is given, and failures are not caught here, so they reach the caller, e.g.
            // ReopenOutlook.
            Process.Start("OUTLOOK.EXE");
            this.Log.Info("Outlook started.");
        }

        public bool IsOutlookRunning()
        {
            try
            {
                this.Log.Info("Check if outlook is running.");
                // Throws when no Outlook object is registered as running, and that exception is
                // the "not running" signal below.
                Marshal.GetActiveObject("Outlook.Application");
                this.Log.Info("Outlook is running.");
                return true;
            }
            catch (Exception ex)
            {
                this.Log.Info("Outlook is not running.");
                this.Log.Error(ex, ex.Message);
                return false;
            }
        }

        public bool CloseOrKillOutlook()
        {
            // Short-circuits: the process kill runs only when CloseOutlook reports false.
            return Singleton<OutlookService>.Inst.CloseOutlook() ||
                   Singleton<OutlookService>.Inst.KillOutlookProcess();
        }

        public bool CloseOutlook()
        {
            this.Log.Info("Closing outlook...");
            try
            {
                var objectForIunknown = Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application;
                // Reports success only when exactly one explorer window is open, since closing it
                // closes the client; the first one is closed regardless.
                var result = objectForIunknown?.Explorers.Count == 1;
                // Explorers is indexed from 1; with no explorer open this throws and the method
                // returns false.
                objectForIunknown?.Explorers[1].Close();
                return result;
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, ex.Message);
                return false;
            }
        }

        public bool KillOutlookProcess()
        {
            this.Log.Info("Kill outlook process...");
            var result = false;
            try
            {
                var processesByName = System.Diagnostics.Process.GetProcessesByName("OUTLOOK");
                foreach (var process in processesByName)
                {
                    // The result turns true after the first kill; an exception stops the loop but
                    // keeps any earlier true.
                    process.Kill();
                    result = true;
                    this.Log.Info("Outlook process killed.");
                }
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, ex.Message);
            }

            return result;
        }

        public void ReopenOutlook()
        {
            // Both results are ignored, so the kill always follows the close attempt, then a fresh
            // start.
            this.CloseOutlook();
            this.KillOutlookProcess();
            this.StartOutlook();
        }
    }
}
