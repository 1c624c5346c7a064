/*
 * Keeps installed applications up to date through winget, running as whatever account executes it.
 * Update first makes sure the Visual C++ runtime, VCLibs and winget itself are present and
 * current. Then, on one PowerShell instance, it stores the newest winget.exe in the session
 * variable $WingetInfo, parses the winget upgrade table into Software rows and drops rows blocked
 * in the registry. It upgrades each remaining package and re-lists to classify the result. Every
 * later script uses $WingetInfo, so it must be set on that same instance first. The
 * per-application outcomes are written as JSON to a history file named after the user.
 */
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Service;
using TalleRex.Desktop.Agent.Common.Service.Services;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Text;
using System.Text.RegularExpressions;

namespace TalleRex.Desktop.Agent.ApplicationsUpdater
{
    /// <summary>
    /// Holds no state of its own; state shared between steps lives in the PowerShell session that
    /// Update creates.
    /// </summary>
    internal class ApplicationsUpdater
    {
        /// <summary>
        /// The placeholder is filled with the account name taken from whoami, so each user has one
        /// history file, and every run overwrites it.
        /// </summary>
        private const string HISTRORY_FILE_NAME = @"SyteraWingetHistory-{0}.txt";
        protected ILogger Log => LogManager.GetLogger("ApplicationsUpdater");

        public void Update()
        {
            InstallWinget();
            try
            {
                using (var powershell = PowerShell.Create())
                {
                    powershell.Commands.AddScript("whoami");
                    var whoami = powershell.Invoke()[0].ToString();
                    Log.Info("Updating applications (" + whoami + ")");

                    var userName = whoami.Split(new char[] { '\\' }).Last();

                    powershell.Commands.Clear();
                    // Defines $WingetInfo in this runspace, sorted by file version so the newest
                    // install comes last. GetApplicationsToUpdate and UpdateApplications call
                    // $WingetInfo.FileName, so they depend on this having run on the same
                    // instance.
                    powershell.AddScript("$WingetInfo = (Get-Item \"$env:ProgramFiles\\WindowsApps\\Microsoft.DesktopAppInstaller_*_8wekyb3d8bbwe\\winget.exe\").VersionInfo | Sort-Object -Property FileVersionRaw");
                    powershell.Invoke();

                    // Retrieving a list of applications for upgrade
                    var applicationsToUpdate = GetApplicationsToUpdate(powershell, true);
                    // Filtering happens before the emptiness check, so a run where every candidate
                    // is blocked ends here and writes no history file.
                    applicationsToUpdate = ExcludeBlocked(applicationsToUpdate);
                    if (!applicationsToUpdate.Any())
                    {
                        Log.Info("Updatable applications were not found (" + whoami + ")");
                        return;
                    }

                    var updatedGuids = UpdateApplications(powershell, applicationsToUpdate);
                    if (updatedGuids.Any())
                    {
                        Log.Info("The following applications have been tried to update:");
                        Log.Info(JsonConvert.SerializeObject(updatedGuids));
                    }
                    // Written even when every upgrade threw and the array is empty; a failure
                    // while writing the file is caught and logged below.
                    WriteResult(whoami, userName, updatedGuids);
                }
            }
            catch (Exception ex)
            {
                Log.Error(CultureInfo.InvariantCulture, ex);
            }
        }

        private void WriteResult(string runAs, string userName, ApplicationUpdateInfo[] updateResult)
        {
            // StreamWriter truncates an existing file. If the Logs folder under the base directory
            // does not exist, the constructor throws and Update's catch logs it.
            using (var sw = new System.IO.StreamWriter(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", string.Format(HISTRORY_FILE_NAME, userName))))
            {
                sw.Write(Newtonsoft.Json.JsonConvert.SerializeObject(new UpdateInfo
                {
                    RunAs = runAs,
                    UpdateDate = DateTimeOffset.Now,
                    Applications = updateResult
                }));
            }
        }

        /// <summary>
        /// Runs the three prerequisites in this order on one shared instance. Each step has its own
        /// try, so a failure such as an invalid installer signature is logged and the next step
        /// still runs; Update continues afterwards regardless.
        /// </summary>
        private void InstallWinget()
        {
            using (var powershell = PowerShell.Create())
            {
                try
                {
                    InstallRedistributable(powershell);
                }
                catch (Exception ex)
                {
                    Log.Error(CultureInfo.InvariantCulture, ex);
                }
                try
                {
                    InstallVCLibs(powershell);
                }
                catch (Exception ex)
                {
                    Log.Error(CultureInfo.InvariantCulture, ex);
                }
                try
                {
                    InstallWinget(powershell);
                }
                catch (Exception ex)
                {
                    Log.Error(CultureInfo.InvariantCulture, ex);
                }
            }
        }
        /// <summary>
        /// Compares the latest winget release tag with the output of the installed winget -v, and
        /// provisions the release bundle when the two differ.
        /// </summary>
        private void InstallWinget(PowerShell powershell)
        {
            powershell.Commands.Clear();
            var script = new StringBuilder();
            // Used if the GitHub release query throws. If reading the installed version throws,
            // winGetVersion stays 0.0.0, which never equals a release version, so the install step
            // runs.
            Version availableVersion = new Version("1.10.340");
            Version winGetVersion = new Version("0.0.0");
            try
            {
                script.AppendLine("$WinGeturl = 'https://api.github.com/repos/microsoft/winget-cli/releases/latest'");
                // The tag looks like "v1.2.3"; the leading v is trimmed so Version can parse it.
                // Any failure, including a network error or an unparsable tag, is swallowed and
                // the fallback version stays.
                script.AppendLine("((Invoke-WebRequest $WinGeturl -UseBasicParsing | ConvertFrom-Json)[0].tag_name).TrimStart(\"v\")");

                powershell.AddScript(script.ToString());
                availableVersion = new Version(powershell.Invoke()[0].ToString());
            }
            catch { }

            // Getting WinGet version
            try
            {
                powershell.Commands.Clear();
                script = new StringBuilder();
                script.AppendLine("$WingetInfo = (Get-Item \"$env:ProgramFiles\\WindowsApps\\Microsoft.DesktopAppInstaller_*_8wekyb3d8bbwe\\winget.exe\").VersionInfo | Sort-Object -Property FileVersionRaw");
                script.AppendLine("$WingetCmd = $WingetInfo[-1].FileName");
                // Takes the last winget.exe, the one with the highest FileVersionRaw, and strips
                // the "v" from its version output.
                script.AppendLine("(& $WingetCmd -v).Trim().TrimStart(\"v\")");

                powershell.AddScript(script.ToString());
                winGetVersion = new Version(powershell.Invoke()[0].ToString());
            }
            catch { }

            // Only exact equality skips the install; an installed version either higher or lower
            // than the release tag leads to provisioning the release bundle.
            if (availableVersion.Equals(winGetVersion))
                return;

            script = new StringBuilder();
            // The URL is built from availableVersion, so when the query failed the fallback
            // release is installed. The script provisions the bundle for the system, resets
            // winget's sources and removes the download.
            script.AppendLine("$WinGetURL = \"https://github.com/microsoft/winget-cli/releases/download/v" + availableVersion?.ToString() + "/Microsoft.DesktopAppInstaller_8wekyb3d8bbwe.msixbundle\"");
            script.AppendLine("$WingetInstaller = \"$env:TEMP\\Microsoft.DesktopAppInstaller_8wekyb3d8bbwe.msixbundle\"");

            script.AppendLine("Invoke-WebRequest -Uri $WinGetURL -OutFile $WingetInstaller -UseBasicParsing");
            script.AppendLine("Add-AppxProvisionedPackage -Online -PackagePath $WingetInstaller -SkipLicense | Out-Null");

            script.AppendLine("$WingetInfo = (Get-Item \"$env:ProgramFiles\\WindowsApps\\Microsoft.DesktopAppInstaller_*_8wekyb3d8bbwe\\winget.exe\").VersionInfo | Sort-Object -Property FileVersionRaw");
            script.AppendLine("$WingetCmd = $WingetInfo[-1].FileName");
            script.AppendLine("& $WingetCmd source reset --force");

            script.AppendLine("Remove-Item -Path $WingetInstaller -Force -ErrorAction SilentlyContinue");

            powershell.Commands.Clear();
            powershell.AddScript(script.ToString());
            powershell.Invoke();

        }
        private void InstallRedistributable(PowerShell powershell)
        {
            powershell.AddScript("Get-Item HKLM:\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\*, HKLM:\\SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\* | Where-Object { $_.GetValue(\"DisplayName\") -like \"Microsoft Visual C++ 2015-2022 Redistributable*\" -and $_.GetValue(\"DisplayVersion\") -gt 14.40.0.0 }");
            var result = powershell.Invoke();
            if (result != null && result.Any())
                return;

            // The installer architecture follows the OS bitness: "x64" on 64-bit Windows,
            // otherwise "x86".
            var bit = Environment.Is64BitOperatingSystem ? "x64" : "x86";

            powershell.Commands.Clear();
            var script = new StringBuilder();
            script.AppendLine("$SourceURL = \"https://aka.ms/vs/17/release/VC_redist." + bit + ".exe\"");
            script.AppendLine("$Installer = \"$env:TEMP\\VC_redist." + bit + ".exe\"");
            script.AppendLine("Invoke-WebRequest $SourceURL -OutFile $Installer -UseBasicParsing");
            script.AppendLine("$Signature = Get-AuthenticodeSignature -FilePath $Installer");
            // The installer is started only when its Authenticode status is Valid; it runs quietly
            // without restarting, and the script waits for it to exit.
            script.AppendLine("if ($Signature.Status -eq 'Valid') { Start-Process -FilePath $Installer -Args \"/quiet /norestart\" -Wait }");
            script.AppendLine("Remove-Item $Installer -ErrorAction Ignore");
            // The file is removed before this throw, so a bad signature leaves no download behind,
            // and the exception reaches InstallWinget's catch as a logged error.
            script.AppendLine("if ($Signature.Status -ne 'Valid') { throw \"VC_redist installer signature status: $($Signature.Status)\" }");

            powershell.AddScript(script.ToString());
            powershell.Invoke();
        }

        private void InstallVCLibs(PowerShell powershell)
        {
            powershell.Commands.Clear();
            // -AllUsers covers packages registered for any account; if any package is returned,
            // provisioning is skipped.
            powershell.AddScript("Get-AppxPackage -Name 'Microsoft.VCLibs.140.00.UWPDesktop' -AllUsers");

            var result = powershell.Invoke();
            if (result != null && result.Any())
                return;
            powershell.Commands.Clear();
            var script = new StringBuilder();
            script.AppendLine("$VCLibsUrl = \"https://aka.ms/Microsoft.VCLibs.x64.14.00.Desktop.appx\"");
            script.AppendLine("$VCLibsFile = \"$env:TEMP\\Microsoft.VCLibs.x64.14.00.Desktop.appx\"");
            script.AppendLine("Invoke-WebRequest -Uri $VCLibsUrl -OutFile $VCLibsFile -UseBasicParsing");
            // A provisioned package is added to the system image, so it also applies to accounts
            // that sign in later.
            script.AppendLine("Add-AppxProvisionedPackage -Online -PackagePath $VCLibsFile -SkipLicense | Out-Null");
            script.AppendLine("Remove-Item -Path $VCLibsFile -Force");

            powershell.AddScript(script.ToString());
            powershell.Invoke();
        }

        private ApplicationUpdateInfo[] UpdateApplications(PowerShell powershell, Software[] applicationsToUpdate)
        {
            // Read once for the whole batch, so a change in the registry or in migration state
            // during the run takes effect only on the next run.
            var rebootAllowed = RebootAllowed();
            var updateInfo = new List<ApplicationUpdateInfo>();
            foreach (var application in applicationsToUpdate)
            {
                try
                {
                    Log.Info("Updating " + application.Name);
                    powershell.Commands.Clear();
                    // The id is passed through AddParameter rather than concatenated, so it
                    // reaches winget as a single argument. The two scripts differ only in
                    // --allow-reboot; -e requires an exact id match and -h runs silently.
                    if (!rebootAllowed)
                        powershell.AddScript("param($id) & $WingetInfo.FileName upgrade --id $id -e --accept-package-agreements --accept-source-agreements -s winget -h | Where-Object { $_ -notlike \"   *\" } | Out-String").AddParameter("id", application.Id);
                    else
                        powershell.AddScript("param($id) & $WingetInfo.FileName upgrade --id $id -e --accept-package-agreements --accept-source-agreements --allow-reboot -s winget -h | Where-Object { $_ -notlike \"   *\" } | Out-String").AddParameter("id", application.Id);
                    // The upgrade output is discarded; success is judged afterwards by listing the
                    // upgrades again.
                    powershell.Invoke();

                    // An exception here or during the upgrade is logged and that application gets
                    // no entry, so the returned array can be shorter than the input.
                    var update = GetUpdateInfo(powershell, application);
                    updateInfo.Add(update);
                    Log.Info(JsonConvert.SerializeObject(update));
                }
                catch (Exception ex)
                {
                    Log.Error(CultureInfo.InvariantCulture, ex);
                }
            }
            return updateInfo.ToArray();
        }

        private ApplicationUpdateInfo GetUpdateInfo(PowerShell powershell, Software application)
        {
            // Runs the full upgrade listing again, without logging, once per application. An
            // application no longer listed counts as Success; one still listed counts as Reboot
            // Required if a reboot is pending, and otherwise as Error.
            if (!GetApplicationsToUpdate(powershell, false).Any(a => a.Id.Equals(application.Id)))
                return new ApplicationUpdateInfo
                {
                    Name = application.Name,
                    RebootRequired = false,
                    Error = string.Empty,
                    ErrorCode = string.Empty,
                    Id = application.Id,
                    Status = "Success"
                };
            // The check is machine-wide, so any pending reboot, not only one caused by this
            // package, yields Reboot Required.
            if (RebootRequired(powershell))
                return new ApplicationUpdateInfo
                {
                    Name = application.Name,
                    RebootRequired = true,
                    Error = string.Empty,
                    ErrorCode = string.Empty,
                    Id = application.Id,
                    Status = "Reboot Required"
                };

            return new ApplicationUpdateInfo
            {
                Name = application.Name,
                RebootRequired = false,
                Error = GetError(application),
                ErrorCode = string.Empty,
                Id = application.Id,
                Status = "Error"
            };
        }

        private string GetError(Software application)
        {
            try
            {
                // Uses the local app data of the account running the process, so only diagnostic
                // logs written by that account are found.
                var reportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages\\Microsoft.DesktopAppInstaller_8wekyb3d8bbwe\\LocalState\\DiagOutputDir");
                if (!Directory.Exists(reportPath))
                    return string.Empty;
                // Matches files whose names begin with "WinGet-" followed by the package id; of
                // those, the most recently accessed one is read.
                var withFileName = new DirectoryInfo(reportPath).GetFiles("WinGet-" + application.Id + "*");
                if (!withFileName.Any())
                    return string.Empty;
                using (var sr = new StreamReader(withFileName.OrderByDescending(f => f.LastAccessTime).First().FullName))
                {
                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine();
                        // Returns at the first line starting with "MSI (s)" and reads no further;
                        // a file with no such line gives an empty string.
                        if (!string.IsNullOrEmpty(line) && line.StartsWith("MSI (s)"))
                        {
                            // Example: "MSI (s) (1C:2C) Product: Foo -- failed." yields "Product:
                            // Foo -- failed."; a line without "Product:" is returned whole.
                            var index = line.IndexOf("Product:", StringComparison.InvariantCultureIgnoreCase);
                            if (index < 0)
                                return line;
                            return line.Substring(index).Trim();
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.Error(CultureInfo.InvariantCulture, ex);
            }
            return string.Empty;
        }

        private bool RebootRequired(PowerShell powerShell)
        {
            try
            {
                var pendingReboot = new StringBuilder();
                pendingReboot.AppendLine("$PendingReboot = $false");
                pendingReboot.AppendLine("$ComputerName = $env:COMPUTERNAME");
                pendingReboot.AppendLine("$HKLM = [UInt32] \"0x80000002\"");
                // Reads the local registry through WMI. A RebootPending subkey under Component
                // Based Servicing, or a RebootRequired subkey under Windows Update\Auto Update,
                // marks a reboot as pending.
                pendingReboot.AppendLine("$WMI_Reg = [WMIClass] \"\\\\$ComputerName\\root\\default:StdRegProv\"");
                pendingReboot.AppendLine("if($WMI_Reg){");
                pendingReboot.AppendLine("if (($WMI_Reg.EnumKey($HKLM,\"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Component Based Servicing\\\")).sNames -contains 'RebootPending') {$PendingReboot = $true}");
                pendingReboot.AppendLine("if (($WMI_Reg.EnumKey($HKLM,\"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate\\Auto Update\\\")).sNames -contains 'RebootRequired') {$PendingReboot = $true}");
                pendingReboot.AppendLine("if (!$PendingReboot) {");
                // Only when neither key is found, and only if the ROOT\CCM\ClientSDK namespace
                // exists, its client utilities are also asked; -ErrorAction Ignore keeps a missing
                // namespace silent.
                pendingReboot.AppendLine("$SCCM_Namespace = Get-WmiObject -Namespace ROOT\\CCM\\ClientSDK -List -ComputerName $ComputerName -ErrorAction Ignore");
                pendingReboot.AppendLine("if ($SCCM_Namespace) {");
                pendingReboot.AppendLine("if (([WmiClass]\"\\\\$ComputerName\\ROOT\\CCM\\ClientSDK:CCM_ClientUtilities\").DetermineIfRebootPending().RebootPending -eq $true) {$PendingReboot = $true}");
                pendingReboot.AppendLine("}");
                pendingReboot.AppendLine("}");
                pendingReboot.AppendLine("}");
                pendingReboot.AppendLine("$PendingReboot");

                powerShell.Commands.Clear();
                powerShell.AddScript(pendingReboot.ToString());
                var result = powerShell.Invoke();
                if (result != null && result.Any())
                {
                    // The script prints "True" or "False"; if the text does not parse,
                    // rebootRequired stays false.
                    bool.TryParse(result[0].ToString(), out bool rebootRequired);
                    return rebootRequired;
                }

                // No output at all is treated as a pending reboot, while an exception is treated
                // as none.
                return true;
            }
            catch
            {
                return false;
            }
        }
        private bool RebootAllowed()
        {
            try
            {
                // A migration reported by either check always disables reboots, before the
                // registry setting is read.
                if (AzureAdMigrationService.IsMigrationShellActive() || MigrationRegistry.HasAnyActiveMigration())
                    return false;

                // Opens the native registry view, so on 64-bit Windows even a 32-bit process reads
                // the 64-bit SOFTWARE key rather than Wow6432Node.
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
                {
                    var talleRexKey = baseKey.OpenSubKey(@"SOFTWARE\TalleRex\DeviceSettings");
                    var value = talleRexKey?.GetValue("ApplicationsUpdateForceReboot");

                    if (value != null)
                    {
                        // Convert.ToBoolean gives true for a non-zero DWORD and parses the strings
                        // "True" and "False" without regard to case. Any other string throws, and
                        // the catch returns false. A missing key or value also gives false.
                        return Convert.ToBoolean(value);
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        private Software[] ExcludeBlocked(Software[] applicationsToUpdate)
        {
            // Unlike RebootAllowed, this has no try, so a registry error propagates to Update and
            // ends the run before any upgrade.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                var talleRexKey = baseKey.OpenSubKey(@"SOFTWARE\TalleRex\DeviceSettings");
                // Only a multi-string value converts to string[]; a value of any other type
                // becomes null and blocks nothing.
                var value = talleRexKey?.GetValue("ApplicationsWithBlockedUpdates") as string[];

                if (value == null)
                    return applicationsToUpdate;

                var targetUpdates = new List<Software>();

                Log.Info("Blocked Applications:\r\n" + string.Join("\r\n", value));
                foreach (var application in applicationsToUpdate)
                {
                    // A case-sensitive substring test on the display name: the entry "Foo" blocks
                    // both "Foo Editor" and "My Foo Tools", while "foo" blocks neither. An empty
                    // entry blocks every application.
                    if (!value.Any(b => application.Name.Contains(b)))
                        targetUpdates.Add(application);
                    else
                        Log.Info(application.Name + " is in block list");
                }

                return targetUpdates.ToArray();
            }

        }

        /// <summary>
        /// Runs winget upgrade and parses its fixed-width text table using column offsets taken
        /// from the header row. writeToLog is true only for the first listing in Update.
        /// </summary>
        private Software[] GetApplicationsToUpdate(PowerShell powershell, bool writeToLog)
        {
            powershell.Commands.Clear();
            // Lines beginning with three spaces are dropped, and Out-String joins the rest into
            // one string, so result[0] holds the whole table.
            powershell.AddScript("& $WingetInfo.FileName upgrade --source winget | Where-Object { $_ -notlike \"   *\" } | Out-String");
            var result = powershell.Invoke();

            // No updates are available
            if (result == null || !result.Any())
                return Array.Empty<Software>();

            var resultString = result[0].ToString();

            // No updates are available
            if (!resultString.Contains("-----"))
                return Array.Empty<Software>();

            if (writeToLog)
                Log.Info("winget upgrade result:\r\n" + resultString);

            // Splitting on Environment.NewLine ("\r\n" on Windows) leaves any lone "\n" inside a
            // line.
            var resultLines = resultString.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            // Looking for table columns
            int i = 0;
            // Advances to the row of dashes; the header row is the line just above it. The
            // Contains check above ensures that a run of dashes exists.
            for (; !resultLines[i].StartsWith("-----"); i++) { }
            // The split cuts before each non-space character that follows whitespace, so each
            // header keeps its trailing padding and its length equals the column width. The regex
            // match is limited to 500 ms.
            var headers = Regex.Split(resultLines[i - 1], @"(?<=\s)(?!\s)", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(500));

            // Looking for coordinates to get the correct result columns
            var nameIndex = headers[0].Replace("[一-龥]", "**").Length;
            // The offsets are cumulative widths. For the header "Name   Id   Version   Available",
            // the pieces have lengths 7, 5 and 10. That gives nameIndex 7, idIndex 12 and
            // versionIndex 22: Name is characters 0-6, Id 7-11, Version 12-21 and Available from
            // 22.
            var idIndex = nameIndex + headers[1].Replace("[一-龥]", "**").Length;
            var versionIndex = idIndex + headers[2].Replace("[一-龥]", "**").Length;

            var applications = new List<Software>();
            // Read the table starting from the row after the columns header
            for (int j = i + 1; j < resultLines.Length; j++)
            {
                // Remove three sample characters as columns end marker
                var line = resultLines[j].Replace("[…]", " ");
                // Only rows containing a word character, a dot and another word character, as in a
                // dotted id or version, are parsed; blank lines and lines without such a pattern
                // are skipped.
                if (Regex.Match(line, @"\w\.\w").Success)
                {
                    // charCorrection is how much longer the name slice gets under the same
                    // replacement applied to the headers. Every start offset moves left by that
                    // amount, while the Id and Version widths stay fixed; with no replacement it
                    // is 0.
                    var charCorrection = line.Substring(0, nameIndex).Replace("[一-龥]", "**").Length - line.Substring(0, nameIndex).Length;
                    // Substring throws on a row shorter than versionIndex; the exception leaves
                    // this method and is caught by Update or by the per-application catch in
                    // UpdateApplications.
                    applications.Add(new Software
                    {
                        Name = line.Substring(0, nameIndex - charCorrection).Trim(),
                        Id = NormalizeId(line.Substring(nameIndex - charCorrection, idIndex - nameIndex).Trim()),
                        Version = line.Substring(idIndex - charCorrection, versionIndex - idIndex).Trim(),
                        AvailableVersion = line.Substring(versionIndex - charCorrection).Trim(),
                    });
                }
            }

            return applications.ToArray();
        }

        private string NormalizeId(string id)
        {
            // Keeps what follows the first space, e.g. "Suite Vendor.App" → "Vendor.App"; an id
            // without a space is returned unchanged.
            var index = id.IndexOf(" ", StringComparison.InvariantCultureIgnoreCase);
            if (index < 0)
                return id;
            return id.Substring(index).Trim();
        }
    }

    /// <summary>
    /// The JSON record written by WriteResult: the time of the run, the whoami account and the
    /// outcome for each application.
    /// </summary>
    class UpdateInfo
    {
        public DateTimeOffset UpdateDate { get; set; }
        public string RunAs { get; set; }
        public ApplicationUpdateInfo[] Applications { get; set; }


    }

    /// <summary>
    /// Status is "Success", "Reboot Required" or "Error". Error holds the diagnostic-log line only
    /// for "Error", and ErrorCode is always empty in this code.
    /// </summary>
    class ApplicationUpdateInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool RebootRequired { get; set; }
        public string Status { get; set; }
        public string ErrorCode { get; set; }
        public string Error { get; set; }
    }
}
