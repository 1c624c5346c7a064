/*
 * A scheduled job that, for one configured Matomo service, finds the statistics site items under
 * the task's package and feeds each site's IIS W3C log for one day to an external Python import
 * script, one site at a time. DoWorkAsync reads the task parameters, loads and checks the service
 * settings, picks the log file name, then loops over the sites. BuildImportArgs assembles the
 * script's command line and RunPython runs it, returning its exit code and combined output.
 * Configuration problems end the run early with an error. A failure on one site is logged and
 * counted, and the loop moves on.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class MatomoImportLogsTask : SchedulerTask
    {
        /// <summary>
        /// Both controllers are reached through .Value at the point of use rather than in the
        /// constructor.
        /// </summary>
        private readonly Defer<IServerController> _serverController;
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;

        private const string ParamServiceId = "MATOMO_SERVICE_ID";
        private const string ParamHoursOffset = "LOG_HOURS_OFFSET";

        public MatomoImportLogsTask(
            Defer<IServerController> serverController,
            Defer<IPackageController> packageController,
            ITaskManager taskManager)
        {
            _serverController = serverController;
            _packageController = packageController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            // Nothing else is awaited, so all the work, including waiting on each Python process,
            // runs synchronously on the calling thread.
            await Task.CompletedTask;

            // The top task supplies both the parameter values and the PackageId whose items are
            // searched.
            var task = _taskManager.TopTask;

            // --- Read parameters from task definition ---
            var serviceIdParam = (string)task.GetParamValue(ParamServiceId);
            var hoursOffsetParam = (string)task.GetParamValue(ParamHoursOffset);

            // Blank, non-numeric, zero or negative values such as "abc" or "0" stop the run before
            // any settings are loaded.
            if (string.IsNullOrWhiteSpace(serviceIdParam) || !int.TryParse(serviceIdParam, out var serviceId) || serviceId <= 0)
            {
                _taskManager.WriteError(
                    "Parameter 'MATOMO_SERVICE_ID' is missing or invalid. Set it to the Matomo service ID.");
                return;
            }

            // A missing or unparseable offset falls back to -24 hours, which targets the previous
            // day's log.
            if (!int.TryParse(hoursOffsetParam, out var hoursOffset))
                hoursOffset = -24;

            // --- Load service settings ---
            var settings = _serverController.Value.GetServiceSettings(serviceId);
            if (settings == null)
            {
                _taskManager.WriteError($"Could not load settings for Matomo service ID {serviceId}.");
                return;
            }

            var matomoUrl = settings["MatomoUrl"]?.TrimEnd('/');
            var tokenAuth = settings["TokenAuth"];
            // These defaults replace only null settings. An empty string is kept as configured.
            var pythonPath = settings["PythonPath"] ?? @"C:\Python313\python.exe";
            var importLogScript = settings["ImportLogScript"] ?? @"C:\matomo-log-analytics\import_logs.py";
            var recorders = settings["Recorders"] ?? "2";
            // Bots and static files are included only when the setting is "true" in any letter
            // case.
            var enableBots = IsTrue(settings["EnableBots"]);
            // HTTP errors are included unless the setting is explicitly "false", so a missing
            // setting turns them on.
            var enableHttpErrors = !IsFalse(settings["EnableHttpErrors"]);
            var enableStatic = IsTrue(settings["EnableStatic"]);

            if (string.IsNullOrWhiteSpace(matomoUrl) || string.IsNullOrWhiteSpace(tokenAuth))
            {
                _taskManager.WriteError("MatomoUrl or TokenAuth is not configured for the Matomo service.");
                return;
            }

            // Both paths are checked up front so a bad install fails once, not once per site.
            if (!File.Exists(pythonPath))
            {
                _taskManager.WriteError($"Python executable not found: {pythonPath}");
                return;
            }

            if (!File.Exists(importLogScript))
            {
                _taskManager.WriteError($"import_logs.py not found: {importLogScript}");
                return;
            }

            // --- Compute target log file name (IIS W3C format: u_exYYMMDD.log) ---
            var targetDate = DateTime.UtcNow.AddHours(hoursOffset).Date;
            // .Date truncates to midnight UTC. With the default -24 at 03:00 UTC, the previous
            // calendar day is chosen and formatted as two-digit year, month and day.
            var logFileName = $"u_ex{targetDate:yyMMdd}.log";

            _taskManager.Write($"Matomo log import — serviceId={serviceId}, targetDate={targetDate:yyyy-MM-dd}, file={logFileName}");

            // --- Find all StatsSite items belonging to this Matomo service ---
            var allItems = _packageController.Value.GetPackageItemsByType(
                task.PackageId, typeof(StatsSite), recursive: true)
                .OfType<StatsSite>()
                .Where(s => s.ServiceId == serviceId)
                .ToList();

            // Only items found recursively under the package whose ServiceId matches the parameter
            // are kept. Finding none is reported as information, not as an error.
            if (allItems.Count == 0)
            {
                _taskManager.Write("No Matomo statistics sites found for this service — nothing to import.");
                return;
            }

            _taskManager.Write($"Found {allItems.Count} site(s) to process.");

            var successCount = 0;
            var errorCount = 0;

            foreach (var site in allItems)
            {
                // Cancellation is checked before each site, so a stop request takes effect between
                // imports, not during one.
                _taskManager.InterruptionPoint();

                if (string.IsNullOrWhiteSpace(site.LogDirectory))
                {
                    _taskManager.WriteWarning($"Site '{site.Name}': LogDirectory is empty — skipping.");
                    continue;
                }

                var logFilePath = Path.Combine(site.LogDirectory, logFileName);

                // Sites skipped here or above are counted as neither success nor error, so the
                // final totals can add up to less than the number of sites found.
                if (!File.Exists(logFilePath))
                {
                    _taskManager.WriteWarning($"Site '{site.Name}': Log file not found: {logFilePath}");
                    continue;
                }

                _taskManager.Write($"Site '{site.Name}' (idSite={site.SiteId}): importing {logFilePath}");

                var args = BuildImportArgs(
                    importLogScript, matomoUrl, tokenAuth,
                    site.SiteId, recorders,
                    enableBots, enableHttpErrors, enableStatic,
                    logFilePath);

                // This blocks for up to 30 minutes per site.
                var (exitCode, output) = RunPython(pythonPath, args);

                if (!string.IsNullOrWhiteSpace(output))
                    _taskManager.Write(output);

                // A timeout reports -1, so it is counted as an error.
                if (exitCode == 0)
                {
                    successCount++;
                    _taskManager.Write($"Site '{site.Name}': import completed successfully.");
                }
                else
                {
                    errorCount++;
                    _taskManager.WriteError($"Site '{site.Name}': import_logs.py exited with code {exitCode}.");
                }
            }

            _taskManager.Write($"Matomo log import complete — {successCount} success, {errorCount} error(s).");
        }

        // ---------------------------------------------------------------
        // Build the Python command-line arguments
        // ---------------------------------------------------------------
        private static List<string> BuildImportArgs(
            string script,
            string matomoUrl, string tokenAuth,
            string idSite, string recorders,
            bool enableBots, bool enableHttpErrors, bool enableStatic,
            string logFile)
        {
            // The script path must come first so Python runs it. The options follow, and the log
            // file goes last as the positional argument.
            var args = new List<string>();
            args.Add(script);
            args.Add($"--url={matomoUrl}");
            args.Add($"--token-auth={tokenAuth}");
            args.Add($"--idsite={idSite}");
            args.Add($"--recorders={recorders}");
            // The format is fixed to IIS to match the u_ex file names chosen in DoWorkAsync.
            args.Add("--log-format-name=iis");

            if (enableBots) args.Add("--enable-bots");
            if (enableHttpErrors) args.Add("--enable-http-errors");
            if (enableStatic) args.Add("--enable-static");

            args.Add(logFile);

            return args;
        }

        // ---------------------------------------------------------------
        // Run a Python process and return exit code + stdout/stderr output
        // ---------------------------------------------------------------
        private static (int exitCode, string output) RunPython(string pythonPath, IEnumerable<string> args)
        {
            // UseShellExecute must be false for stream redirection to work.
            var psi = new ProcessStartInfo
            {
                FileName = pythonPath,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // ArgumentList passes each element as a separate argument with any quoting it needs,
            // so paths containing spaces stay intact.
            foreach (var arg in args)
                psi.ArgumentList.Add(arg);

            using var process = new Process { StartInfo = psi };

            var stdOut = new StringBuilder();
            var stdErr = new StringBuilder();

            // A null Data value marks the end of a stream and is not appended.
            process.OutputDataReceived += (_, e) => { if (e.Data != null) stdOut.AppendLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { if (e.Data != null) stdErr.AppendLine(e.Data); };

            process.Start();
            // Both streams are read asynchronously after Start, so a full stdout or stderr buffer
            // cannot stall the child while this thread waits.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // 30-minute timeout
            if (!process.WaitForExit(30 * 60 * 1000))
            {
                // On timeout the process is killed, and any output already collected is discarded
                // in favour of a fixed message.
                process.Kill();
                return (-1, "import_logs.py timed out after 30 minutes.");
            }

            var output = stdOut.ToString();
            // Stderr text is appended after stdout. Trimming turns whitespace-only output into an
            // empty string, which the caller skips.
            if (stdErr.Length > 0)
                output += Environment.NewLine + stdErr;

            return (process.ExitCode, output.Trim());
        }

        /// <summary>
        /// A null value compares unequal, so a missing setting yields false in both helpers.
        /// </summary>
        private static bool IsTrue(string value)
            => string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);

        private static bool IsFalse(string value)
            => string.Equals(value, "false", StringComparison.OrdinalIgnoreCase);
    }
}
