/*
 * Installs winget through an in-process PowerShell session. InstallInternal checks OS support,
 * then InstallWinget runs three steps on one shared session: the Visual C++ redistributable, the
 * VCLibs package and winget itself. Each step first checks for its component and installs only
 * when it is missing, or for winget, when the local version differs from the newest release. A
 * failure in one step is logged and the next step still runs.
 */
using System;
using System.Linq;
using System.Text;
using System.Management.Automation;
using System.Globalization;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    public class WingetService : InstallServiceBase<WingetService>
    {
        #region Properties
        public override string ApplicationName { get { return "winget"; } }

        protected override bool IsEnabled
        {
            get { return true; }
        }
        #endregion Properties

        #region Protected Methods

        protected override void InstallInternal()
        {
        	  Log.Info(CultureInfo.InvariantCulture, "Installing winget...");
            // On an unsupported OS the method logs and returns without creating a PowerShell
            // session.
            if (!Singleton<ApplicationsUpdateService>.Inst.IsWingetSupportedByOS())
            {
            	  Log.Info("Winget is not supported by OS.");
                return;
            }
            try
            {
                InstallWinget();
                Log.Info(CultureInfo.InvariantCulture, "winget installed successfully.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Install winget error");
            }
        }

        #region Methods

        private void InstallWinget()
        {
            // All three steps share one session, so each later script is preceded by
            // Commands.Clear; without it, earlier scripts would stay in the pipeline and run
            // again.
            using (var ps = PowerShell.Create())
            {
                try
                {
                    InstallRedistributable(ps);
                }
                catch (Exception ex)
                {
                    Log.Error(CultureInfo.InvariantCulture, ex);
                }

                try
                {
                    InstallVCLibs(ps);
                }
                catch (Exception ex)
                {
                    Log.Error(CultureInfo.InvariantCulture, ex);
                }

                try
                {
                    InstallWinget(ps);
                }
                catch (Exception ex)
                {
                    Log.Error(CultureInfo.InvariantCulture, ex);
                }
            }
        }

        private void InstallWinget(PowerShell powershell)
        {
            powershell.Commands.Clear();
            var scriptBuilder = new StringBuilder();
            // This built-in version is the fallback when the release lookup fails. currentVersion
            // starts at 0.0.0 so that a failed local lookup never matches.
            var latestVersion = new Version("1.10.340");
            var currentVersion = new Version("0.0.0");
            try
            {
                scriptBuilder.AppendLine("$WinGeturl = 'https://api.github.com/repos/microsoft/winget-cli/releases/latest'");
                // The leading v is trimmed from the release tag, so a tag such as v1.2.3 parses as
                // Version 1.2.3.
                scriptBuilder.AppendLine("((Invoke-WebRequest $WinGeturl -UseBasicParsing | ConvertFrom-Json)[0].tag_name).TrimStart(\"v\")");
                powershell.AddScript(scriptBuilder.ToString());
                latestVersion = new Version(powershell.Invoke()[0].ToString());
            }
            catch
            {
            }
            try
            {
                // Commands are cleared first, so this Invoke runs only the local version script.
                // Index [0] therefore reads that script's output.
                powershell.Commands.Clear();
                scriptBuilder = new StringBuilder();
                // When several winget.exe copies exist, sorting by FileVersionRaw and taking the
                // last one picks the newest.
                scriptBuilder.AppendLine("$WingetInfo = (Get-Item \"C:\\Program Files\\WindowsApps\\Microsoft.DesktopAppInstaller_*_8wekyb3d8bbwe\\winget.exe\").VersionInfo | Sort-Object -Property FileVersionRaw");
                scriptBuilder.AppendLine("$WingetCmd = $WingetInfo[-1].FileName");
                scriptBuilder.AppendLine("(& $WingetCmd -v).Trim().TrimStart(\"v\")");
                powershell.AddScript(scriptBuilder.ToString());
                currentVersion = new Version(powershell.Invoke()[0].ToString());
            }
            catch
            {
            }
            // Only an exact match skips the install, so a local winget that is older or newer is
            // replaced by latestVersion.
            if (latestVersion.Equals(currentVersion))
                return;
            scriptBuilder = new StringBuilder();
            // The download URL is built from latestVersion, so when the lookup failed, the
            // fallback version is downloaded.
            scriptBuilder.AppendLine("$WinGetURL = \"https://github.com/microsoft/winget-cli/releases/download/v" + latestVersion + "/Microsoft.DesktopAppInstaller_8wekyb3d8bbwe.msixbundle\"");
            // A new GUID prefix gives each download its own temporary file name.
            scriptBuilder.AppendLine("$WingetInstaller = Join-Path $env:TEMP ([System.Guid]::NewGuid().ToString() + \"_Microsoft.DesktopAppInstaller_8wekyb3d8bbwe.msixbundle\")");
            scriptBuilder.AppendLine("Invoke-WebRequest -Uri $WinGetURL -OutFile $WingetInstaller -UseBasicParsing");
            // The bundle is provisioned for the machine. The newest winget.exe found afterwards
            // resets its sources, and then the download is deleted.
            scriptBuilder.AppendLine("Add-AppxProvisionedPackage -Online -PackagePath $WingetInstaller -SkipLicense | Out-Null");
            scriptBuilder.AppendLine("$WingetInfo = (Get-Item \"C:\\Program Files\\WindowsApps\\Microsoft.DesktopAppInstaller_*_8wekyb3d8bbwe\\winget.exe\").VersionInfo | Sort-Object -Property FileVersionRaw");
            scriptBuilder.AppendLine("$WingetCmd = $WingetInfo[-1].FileName");
            scriptBuilder.AppendLine("& $WingetCmd source reset --force");
            scriptBuilder.AppendLine("Remove-Item -Path $WingetInstaller -Force -ErrorAction SilentlyContinue");
            powershell.Commands.Clear();
            powershell.AddScript(scriptBuilder.ToString());
            powershell.Invoke();
        }

        private void InstallRedistributable(PowerShell powershell)
        {
            // This step runs first on a fresh session, so no Clear comes before this query. It
            // searches both the 64-bit and the 32-bit uninstall keys, and any matching entry ends
            // the step.
            powershell.AddScript("Get-Item HKLM:\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\*, HKLM:\\SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\* | Where-Object { $_.GetValue(\"DisplayName\") -like \"Microsoft Visual C++ 2015-2022 Redistributable*\" -and $_.GetValue(\"DisplayVersion\") -gt 14.40.0.0 }");
            var result = powershell.Invoke();
            if (result != null && result.Any())
                return;
            // The installer architecture follows the bitness of the OS.
            var arch = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            powershell.Commands.Clear();
            var scriptBuilder = new StringBuilder();
            scriptBuilder.AppendLine("$SourceURL = \"https://aka.ms/vs/17/release/VC_redist." + arch + ".exe\"");
            scriptBuilder.AppendLine("$Installer = Join-Path $env:TEMP ([System.Guid]::NewGuid().ToString() + \"_VC_redist." + arch + ".exe\")");
            scriptBuilder.AppendLine("Invoke-WebRequest $SourceURL -OutFile $Installer -UseBasicParsing");
            scriptBuilder.AppendLine("$Signature = Get-AuthenticodeSignature -FilePath $Installer");
            // If the Authenticode signature of the download is not Valid, the script deletes the
            // file and throws before Start-Process, and the error reaches the catch in
            // InstallWinget.
            scriptBuilder.AppendLine("if ($Signature.Status -ne 'Valid') { Remove-Item $Installer -ErrorAction Ignore; throw \"Installer signature is not valid: $Installer\" }");
            // -Wait holds the step until the quiet installer exits, and /norestart leaves any
            // restart for later.
            scriptBuilder.AppendLine("Start-Process -FilePath $Installer -Args \"/quiet /norestart\" -Wait");
            scriptBuilder.AppendLine("Remove-Item $Installer -ErrorAction Ignore");
            powershell.AddScript(scriptBuilder.ToString());
            powershell.Invoke();
        }

        private void InstallVCLibs(PowerShell powershell)
        {
            powershell.Commands.Clear();
            // Any installed package with this name, for any user, ends the step; otherwise the
            // appx is downloaded, provisioned and its temporary file removed.
            powershell.AddScript("Get-AppxPackage -Name 'Microsoft.VCLibs.140.00.UWPDesktop' -AllUsers");
            var result = powershell.Invoke();
            if (result != null && result.Any())
                return;
            powershell.Commands.Clear();
            var scriptBuilder = new StringBuilder();
            scriptBuilder.AppendLine("$VCLibsUrl = \"https://aka.ms/Microsoft.VCLibs.x64.14.00.Desktop.appx\"");
            scriptBuilder.AppendLine("$VCLibsFile = Join-Path $env:TEMP ([System.Guid]::NewGuid().ToString() + \"_Microsoft.VCLibs.x64.14.00.Desktop.appx\")");
            scriptBuilder.AppendLine("Invoke-WebRequest -Uri $VCLibsUrl -OutFile $VCLibsFile -UseBasicParsing");
            scriptBuilder.AppendLine("Add-AppxProvisionedPackage -Online -PackagePath $VCLibsFile -SkipLicense | Out-Null");
            scriptBuilder.AppendLine("Remove-Item -Path $VCLibsFile -Force");
            powershell.AddScript(scriptBuilder.ToString());
            powershell.Invoke();
        }

        #endregion Methods

        #endregion Protected Methods
    }
}
