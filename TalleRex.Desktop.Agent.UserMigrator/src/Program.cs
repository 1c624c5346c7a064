/*
 * Runs a one-shot, per-user migration step at logon, logging progress to an early log file and to
 * the Application event log. It exits if another instance holds the global mutex or if no
 * migration context exists for the current user's SID. It also stops after reporting if any of
 * three precondition checks trips. When all pass, it refreshes a registry timestamp, terminates
 * explorer, shows the blocking splash form on its own STA thread and runs the migration on the
 * main thread, and a failure switches the splash to its failure screen and waits for the user. The
 * finally block then closes the splash, imports the personalization snapshot, reapplies the
 * wallpaper and restarts explorer, whichever return or exception ended the try.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using TalleRex.Desktop.Agent.Common;
using TalleRex.Desktop.Agent.Common.Service.Services;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace TalleRex.Desktop.Agent.UserMigrator
{
    class Program
    {
        /// <summary>
        /// Assigned on the splash UI thread and read from the main thread by TryShowErrorOnSplash
        /// and TryCloseSplash; null until ShowSplashScreen's thread has created the form.
        /// </summary>
        private static MigrationSplashForm _splashForm;
        private static Thread _uiThread;
        /// <summary>
        /// Fixed path in a Logs folder beside the executable, so messages can be recorded before
        /// NLog is configured or if it fails.
        /// </summary>
        private static readonly string EarlyLogPath = System.IO.Path.Combine(
            System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
            "Logs", "UserMigrator-early.log");

        /// <summary>
        /// Writes to the file and to the Application event log (event id 1000) in separate try
        /// blocks, so a failure of one does not prevent the other, and no exception reaches the
        /// caller.
        /// </summary>
        static void EarlyLog(string message) {
            try {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(EarlyLogPath));
                System.IO.File.AppendAllText(EarlyLogPath,
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}\r\n");
            } catch { }
            try {
                System.Diagnostics.EventLog.WriteEntry("Application",
                    "UserMigrator: " + message,
                    System.Diagnostics.EventLogEntryType.Information, 1000);
            } catch { }
        }

        [STAThread]
        static void Main(string[] args) {
            EarlyLog($"UserMigrator started (PID={Process.GetCurrentProcess().Id}, User={Environment.UserName}, Session={Process.GetCurrentProcess().SessionId})");

            // Single-instance guard — if another UserMigrator is already running, bail immediately
            bool isNew;
            // The Global namespace makes the mutex visible across sessions, so only one instance
            // runs on the machine; the using keeps ownership until the whole try/finally below has
            // finished, and a second instance returns before touching explorer.
            using (new System.Threading.Mutex(true, @"Global\TalleRexUserMigrator", out isNew)) {
                if (!isNew) {
                    EarlyLog("Another UserMigrator instance is already running — exiting.");
                    return;
                }

            try {
                // Initialize NLog logging for standalone process
                string logDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                var config = new LoggingConfiguration();
                var logLayout = @"${longdate}|${level:uppercase=true}|${message:withexception=true}";
                var fileTarget = new FileTarget("logfile") {
                    FileName = System.IO.Path.Combine(logDir, "Logs", "${date:format=yyyyMMdd}-UserMigrator.log"),
                    Layout = logLayout
                };
                var consoleTarget = new ConsoleTarget("logconsole") { Layout = logLayout };
                // The console receives Info and above, while the file also receives Debug, one
                // file per day named yyyyMMdd-UserMigrator.log.
                config.AddRule(LogLevel.Info, LogLevel.Fatal, consoleTarget);
                config.AddRule(LogLevel.Debug, LogLevel.Fatal, fileTarget);
                LogManager.Configuration = config;

                var logger = LogManager.GetCurrentClassLogger();
                logger.Info("UserMigrator started (RunOnce mode).");
                EarlyLog("NLog initialized, reading migration context...");

                // Get current user SID
                var currentSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value;
                EarlyLog($"Current user SID: {currentSid}");

                // Diagnostic: try to list all registry keys under SOFTWARE\TalleRex\Migration
                try {
                    var parentSubKey = "SOFTWARE\\TalleRex\\Migration";
                    using (var parentKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(parentSubKey, false)) {
                        EarlyLog($"Parent key '{parentSubKey}': {(parentKey != null ? "OPENED" : "NULL (access denied or missing)")}");
                        if (parentKey != null) {
                            var subkeys = parentKey.GetSubKeyNames();
                            EarlyLog($"Parent key subkeys: [{string.Join(", ", subkeys)}]");
                            // Try to read the specific SID subkey
                            var testSubKey = $"{parentSubKey}\\{currentSid}";
                            using (var testKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(testSubKey, false)) {
                                EarlyLog($"SID key '{currentSid}': {(testKey != null ? "OPENED" : "NULL (access denied or missing)")}");
                                if (testKey != null) {
                                    var testValues = testKey.GetValueNames();
                                    EarlyLog($"SID key values: [{string.Join(", ", testValues)}]");
                                    var testVal = testKey.GetValue("AzureAdMigrationContext") as string;
                                    EarlyLog($"Context JSON length: {testVal?.Length ?? -1}");
                                }
                            }
                        }
                    }
                } catch (Exception ex) {
                    EarlyLog($"Registry diagnostic FAILED: {ex.GetType().Name}: {ex.Message}");
                }
                // A null or empty SID skips the lookup entirely and is handled like a missing
                // context.
                var context = string.IsNullOrEmpty(currentSid) ? null : MigrationRegistry.GetContext(currentSid);
                if (context == null) {
                    logger.Info("No migration context found — exiting (RunOnce already consumed).");
                    EarlyLog("No migration context — exiting.");
                    // This return still runs the finally block, so the snapshot import, wallpaper
                    // refresh and explorer relaunch happen even when no migration runs.
                    return;
                }

                EarlyLog($"Migration context found: CurrentUserSid={context.CurrentUserSid}, NewUserName={context.NewUserName}, AadJoined={context.AadJoined}");

                // ── Circuit breakers — check preconditions before proceeding ──

                if (AzureAdMigrationService.IsAutopilotEnrollmentInProgress()) {
                    logger.Warn("Circuit breaker: Windows Autopilot enrollment is in progress — deferring migration.");
                    EarlyLog("CB: Autopilot enrollment in progress — exiting.");
                    AzureAdMigrationService.TryReportCircuitBreakerFailure(currentSid,
                        "CircuitBreaker: Windows Autopilot enrollment in progress");
                    return;
                }

                if (AzureAdMigrationService.IsBitLockerActive()) {
                    logger.Warn("Circuit breaker: BitLocker is active on C: — blocking migration.");
                    EarlyLog("CB: BitLocker active — exiting.");
                    AzureAdMigrationService.TryReportCircuitBreakerFailure(currentSid,
                        "CircuitBreaker: BitLocker is active on C:");
                    return;
                }

                if (!AzureAdMigrationService.IsWindowsEditionSupported()) {
                    logger.Warn("Circuit breaker: unsupported Windows edition — blocking migration.");
                    EarlyLog("CB: unsupported Windows edition — exiting.");
                    AzureAdMigrationService.TryReportCircuitBreakerFailure(currentSid,
                        "CircuitBreaker: Windows edition is not supported (requires Pro, Enterprise, or Education)");
                    return;
                }

                logger.Info("All circuit breakers passed — proceeding with migration.");
                EarlyLog("All circuit breakers passed.");

                // Refresh timestamp so it reflects the current time.
                MigrationRegistry.SetShellSetUtc(currentSid, DateTime.UtcNow);
                logger.Info("Refreshed AzureAdMigrationShellSetUtc to current time.");

                // Kill explorer.exe before showing splash screen.
                // Retry up to 4 times with 5s delay — explorer may not have started yet on boot.
                logger.Info("Killing explorer.exe...");
                EarlyLog("Killing explorer.exe...");
                // Must precede the splash so the full-screen form replaces a shell that is already
                // gone; see KillExplorer for the retry timing.
                KillExplorer();

                // Give Windows time to unwind Explorer's shell
                Thread.Sleep(1000);

                // Launch splash screen in a background STA thread
                logger.Info("Launching migration splash screen...");
                EarlyLog("Launching splash screen...");
                // Blocks for up to 10 seconds until the form has been shown, so the migration
                // normally starts with the screen already covered.
                ShowSplashScreen();

                // Run migration in this thread
                try {
                    EarlyLog("Calling TryCompleteMigrationInScheduler...");
                    AzureAdMigrationService.Inst.TryCompleteMigrationInScheduler();
                    EarlyLog("TryCompleteMigrationInScheduler completed.");
                } catch (Exception ex) {
                    LogManager.GetCurrentClassLogger().Fatal(ex, "UserMigrator unhandled exception during migration");
                    EarlyLog($"FATAL: {ex.ToString()}");
                    // Show error on splash with Exit Migration button
                    TryShowErrorOnSplash("Migration encountered an error. Restoring desktop...");
                }

            }
            catch (Exception ex) {
                // Outermost catch - ensure we always try to restore desktop
                EarlyLog($"FATAL (outer): {ex}");
                try { LogManager.GetCurrentClassLogger().Fatal(ex, "UserMigrator outer catch"); } catch { }
                // Also covers failures before the splash exists; TryShowErrorOnSplash does nothing
                // when there is no form, so the finally block runs at once.
                TryShowErrorOnSplash("Migration encountered an error. Restoring desktop...");
            }
            finally {
                // Close splash form
                EarlyLog("Entering finally block...");
                // Ends the splash message loop and waits up to 5 seconds for its thread, before
                // the desktop is restored.
                TryCloseSplash();

                // Import personalization snapshot if available
                var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                EarlyLog($"Importing personalization snapshot from '{userProfile}'...");
                AzureAdMigrationService.Inst.TryImportPersonalizationSnapshot(userProfile);

                // Directly refresh wallpaper to ensure it takes effect
                TryRefreshWallpaper();

                // Launch Explorer directly
                EarlyLog("Relaunching explorer.exe...");
                try {
                    Process.Start("explorer.exe");
                    EarlyLog("explorer.exe relaunched successfully.");
                } catch (Exception ex) {
                    EarlyLog($"Failed to relaunch explorer.exe: {ex.Message}");
                    try {
                        // Second attempt with an absolute path; a failure here is ignored and the
                        // process still exits normally.
                        Process.Start(@"C:\Windows\explorer.exe");
                    } catch { }
                }

                EarlyLog("UserMigrator exiting.");
            }
            }
        }

        /// <summary>
        /// Retries only while no explorer process exists, up to 4 attempts 5 s apart (at most 3
        /// sleeps, 15 s), then proceeds without killing anything. Once processes are found, each is
        /// killed and given up to 5 s to exit, and no further attempt is made. An exception while
        /// enumerating retries immediately, without the delay.
        /// </summary>
        static void KillExplorer() {
            const int maxAttempts = 4;
            const int retryDelayMs = 5000;

            for (int attempt = 1; attempt <= maxAttempts; attempt++) {
                try {
                    var processes = Process.GetProcessesByName("explorer");
                    if (processes.Length == 0) {
                        foreach (var p in processes) p.Dispose();
                        if (attempt < maxAttempts) {
                            EarlyLog($"KillExplorer - no explorer processes found (attempt {attempt}/{maxAttempts}), retrying in {retryDelayMs / 1000}s...");
                            Thread.Sleep(retryDelayMs);
                            continue;
                        }
                        EarlyLog($"KillExplorer - no explorer processes found after {maxAttempts} attempts, proceeding without kill.");
                        break;
                    }

                    EarlyLog($"KillExplorer - found {processes.Length} explorer process(es) on attempt {attempt}, killing...");
                    foreach (var p in processes) {
                        try {
                            p.Kill();
                            p.WaitForExit(5000);
                        } catch (Exception ex) {
                            // A failed kill is logged and the remaining processes are still
                            // attempted; the finally block disposes each process either way.
                            EarlyLog($"Failed to kill explorer PID {p.Id}: {ex.Message}");
                        } finally {
                            p.Dispose();
                        }
                    }
                } catch (Exception ex) {
                    EarlyLog($"KillExplorer error (attempt {attempt}): {ex.Message}");
                    continue;
                }
                // Reached after a kill pass, so the loop ends even if some kills failed.
                break;
            }
        }

        /// <summary>
        /// Runs the form on a dedicated STA background thread so the main thread stays free for the
        /// migration; as a background thread it cannot keep the process alive on its own.
        /// </summary>
        static void ShowSplashScreen() {
            var ready = new ManualResetEventSlim(false);

            _uiThread = new Thread(() => {
                try {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    _splashForm = new MigrationSplashForm();
                    _splashForm.Shown += (s, e) => ready.Set();
                    Application.Run(_splashForm);
                }
                catch (Exception ex) {
                    EarlyLog("Splash UI thread error: " + ex.Message);
                    // Signals on failure too, so the caller is not held for the full 10-second
                    // wait.
                    ready.Set();
                }
            });

            _uiThread.SetApartmentState(ApartmentState.STA);
            _uiThread.IsBackground = true;
            _uiThread.Name = "MigrationSplashUI";
            _uiThread.Start();

            // Wait for the form to be displayed before proceeding
            if (!ready.Wait(TimeSpan.FromSeconds(10))) {
                EarlyLog("Warning: splash screen did not appear within 10 seconds.");
            }
        }

        /// <summary>
        /// Clears the cached wallpaper images, reapplies the wallpaper named in the registry (or a
        /// TranscodedWallpaper fallback) through SystemParametersInfo, restores the style values,
        /// then asks user32 to reload per-user settings. Each step catches its own errors, so later
        /// steps still run.
        /// </summary>
        static void TryRefreshWallpaper() {
            try {
                EarlyLog("TryRefreshWallpaper - starting...");

                // Clean up wallpaper cache files
                var themePath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    @"Microsoft\Windows\Themes");
                var transcodedWallpaper = System.IO.Path.Combine(themePath, "TranscodedWallpaper");

                if (System.IO.Directory.Exists(themePath)) {
                    try {
                        // Deletes each CachedImage_* file in the local Themes folder individually;
                        // a locked file is skipped without stopping the loop.
                        var cachedImages = System.IO.Directory.GetFiles(themePath, "CachedImage_*");
                        foreach (var cachedImage in cachedImages) {
                            try {
                                System.IO.File.Delete(cachedImage);
                            } catch { }
                        }
                        EarlyLog("TryRefreshWallpaper - cleaned CachedImage files");
                    } catch { }
                }

                // Read current wallpaper and style from registry
                string wallpaperPath = null;
                string wallpaperStyle = null;
                string tileWallpaper = null;
                try {
                    using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop")) {
                        wallpaperPath = key?.GetValue("Wallpaper") as string;
                        wallpaperStyle = key?.GetValue("WallpaperStyle") as string;
                        tileWallpaper = key?.GetValue("TileWallpaper") as string;
                    }
                    EarlyLog($"TryRefreshWallpaper - registry Wallpaper='{wallpaperPath}', WallpaperStyle='{wallpaperStyle}', TileWallpaper='{tileWallpaper}'");
                } catch (Exception ex) {
                    EarlyLog($"TryRefreshWallpaper - failed to read Wallpaper registry: {ex.Message}");
                }

                // If the wallpaper file doesn't exist at registry path, try to find it
                if (!string.IsNullOrEmpty(wallpaperPath) && !System.IO.File.Exists(wallpaperPath)) {
                    EarlyLog($"TryRefreshWallpaper - wallpaper file not found at '{wallpaperPath}', looking for TranscodedWallpaper fallback...");
                    if (System.IO.File.Exists(transcodedWallpaper)) {
                        EarlyLog("TryRefreshWallpaper - using TranscodedWallpaper as fallback");
                        wallpaperPath = transcodedWallpaper;
                    } else {
                        // Check Roaming path for TranscodedWallpaper
                        var roamingTranscoded = System.IO.Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            @"Microsoft\Windows\Themes\TranscodedWallpaper");
                        if (System.IO.File.Exists(roamingTranscoded)) {
                            EarlyLog("TryRefreshWallpaper - using roaming TranscodedWallpaper as fallback");
                            wallpaperPath = roamingTranscoded;
                        }
                    }
                }

                // Delete TranscodedWallpaper if it is not the wallpaper being applied
                if (System.IO.File.Exists(transcodedWallpaper) && wallpaperPath != transcodedWallpaper) {
                    try {
                        System.IO.File.Delete(transcodedWallpaper);
                        EarlyLog("TryRefreshWallpaper - deleted TranscodedWallpaper");
                    } catch (Exception ex) {
                        EarlyLog($"TryRefreshWallpaper - failed to delete TranscodedWallpaper: {ex.Message}");
                    }
                }

                // Force wallpaper refresh using SystemParametersInfo
                if (!string.IsNullOrEmpty(wallpaperPath) && System.IO.File.Exists(wallpaperPath)) {
                    // SPI_SETDESKWALLPAPER with UPDATEINIFILE and SENDCHANGE stores the wallpaper
                    // in the user profile and broadcasts the change; SetLastError on the import
                    // makes GetLastWin32Error report this call's error.
                    bool result = SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, wallpaperPath,
                        SPIF_UPDATEINIFILE | SPIF_SENDCHANGE);
                    EarlyLog($"TryRefreshWallpaper - SystemParametersInfo result={result}, error={Marshal.GetLastWin32Error()}");

                    // Re-apply WallpaperStyle & TileWallpaper values as string
                    try {
                        using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true)) {
                            if (key != null) {
                                if (wallpaperStyle != null) key.SetValue("WallpaperStyle", wallpaperStyle);
                                if (tileWallpaper != null) key.SetValue("TileWallpaper", tileWallpaper);
                                EarlyLog($"TryRefreshWallpaper - restored WallpaperStyle='{wallpaperStyle}', TileWallpaper='{tileWallpaper}'");
                            }
                        }
                    } catch (Exception ex) {
                        EarlyLog($"TryRefreshWallpaper - failed to restore WallpaperStyle: {ex.Message}");
                    }
                } else {
                    EarlyLog($"TryRefreshWallpaper - wallpaper file not found at '{wallpaperPath}', skipping SystemParametersInfo");
                }

                // Notify wallpaper manager of theme change
                try {
                    var startInfo = new System.Diagnostics.ProcessStartInfo {
                        FileName = @"RUNDLL32.EXE",
                        Arguments = "user32.dll,UpdatePerUserSystemParameters 1, True",
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    using (var proc = System.Diagnostics.Process.Start(startInfo)) {
                        // Waits at most 5 seconds; reading ExitCode on a process still running
                        // throws, which the catch logs.
                        proc.WaitForExit(5000);
                        EarlyLog($"TryRefreshWallpaper - UpdatePerUserSystemParameters exit code: {proc.ExitCode}");
                    }
                } catch (Exception ex) {
                    EarlyLog($"TryRefreshWallpaper - RUNDLL32 failed: {ex.Message}");
                }

                EarlyLog("TryRefreshWallpaper - done.");
            } catch (Exception ex) {
                EarlyLog($"TryRefreshWallpaper error: {ex.Message}");
            }
        }

        /// <summary>
        /// Does nothing when the form was never created or is disposed. Subscribes to FormClosed
        /// before switching the form to its failure state, then blocks the calling thread for up to
        /// 10 minutes. The given message stays on screen for 5 seconds before the fixed failure
        /// text and button replace it.
        /// </summary>
        static void TryShowErrorOnSplash(string message) {
            try {
                if (_splashForm != null && !_splashForm.IsDisposed) {
                    EarlyLog($"TryShowErrorOnSplash - showing: '{message}'");
                    var exitEvent = new ManualResetEventSlim(false);
                    _splashForm.FormClosed += (s, e) => exitEvent.Set();
                    _splashForm.ShowFailureWithExitButton(message);
                    // Wait up to 10 minutes for user to click Exit Migration (or timeout)
                    exitEvent.Wait(TimeSpan.FromMinutes(10));
                    EarlyLog("TryShowErrorOnSplash - user dismissed or timeout.");
                }
            } catch (Exception ex) {
                EarlyLog($"TryShowErrorOnSplash error: {ex.Message}");
            }
        }

        /// <summary>
        /// ForceClose and the thread join are in separate try blocks, so the join is attempted even
        /// when closing fails; the join waits at most 5 seconds.
        /// </summary>
        static void TryCloseSplash() {
            try {
                if (_splashForm != null && !_splashForm.IsDisposed) {
                    _splashForm.ForceClose();
                }
            } catch (Exception ex) {
                EarlyLog($"TryCloseSplash error: {ex.Message}");
            }
            try {
                _uiThread?.Join(TimeSpan.FromSeconds(5));
            } catch { }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        static extern bool SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

        /// <summary>
        /// Win32 values for the set-wallpaper action, the flag that persists the setting and the
        /// flag that broadcasts the change.
        /// </summary>
        const int SPI_SETDESKWALLPAPER = 0x0014;
        const int SPIF_UPDATEINIFILE = 0x0001;
        const int SPIF_SENDCHANGE = 0x0002;
    }
}
