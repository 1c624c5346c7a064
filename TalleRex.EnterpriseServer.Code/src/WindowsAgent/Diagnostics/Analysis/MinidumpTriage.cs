using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    using Log = TalleRex.Base.Log.Log;
    /// <summary>
    /// Runs the real Windows debugger over the recent crash dumps that Windows Error Reporting
    /// already wrote, when a device has one to read. Nothing on the server re-parses a minidump
    /// itself. The bundle stores <c>dump-inventory.jsonl</c> and the dumps, and this class
    /// interprets them.
    ///
    /// It does nothing when it can prove nothing. A dump with no WER record, a server with no
    /// debugger, or a dump the debugger could not read is skipped, and the analysis says why.
    /// The rest of the analysis still stands.
    ///
    /// The WER inventory is read first, from the bundle's dump index, and it decides which dumps
    /// are worth extracting.
    /// </summary>
    public class MinidumpTriage : IMinidumpTriage
    {
        /// <summary>
        /// At most this many dumps are extracted per bundle, so one triage runs the debugger at
        /// most three times for analysis, plus the follow-up runs.
        /// </summary>
        public const int MaxDumps = 3;

        /// <summary>
        /// 64 MiB per dump. The limit is passed to the extraction, which decides what a larger dump
        /// gets.
        /// </summary>
        public const long MaxDumpBytes = 67108864L;

        /// <summary>
        /// Output is capped at this many characters per debugger run. A verbose analysis past the
        /// cap reaches the parser cut short.
        /// </summary>
        public const int MaxOutputChars = 65536;

        private const string PublicSymbolServer = "https://msdl.microsoft.com/download/symbols";

        /// <summary>
        /// The debugger's ceiling. It is sized to allow a public symbol fetch. A dump that cannot
        /// be read within it is reported unanalysed rather than waited on further.
        /// </summary>
        public static readonly TimeSpan DebuggerTimeout = TimeSpan.FromSeconds(120);

        /// <summary>The ceiling for the shorter follow-up debugger runs.</summary>
        private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(60);

        private readonly IDeviceDiagnosticBundleService _bundles;
        private readonly Defer<IUserController> _userController;
        private readonly ITaskManager _taskManager;

        public MinidumpTriage(IDeviceDiagnosticBundleService bundles, Defer<IUserController> userController, ITaskManager taskManager)
        {
            _bundles = bundles;
            _userController = userController;
            _taskManager = taskManager;
        }

        public async Task<MinidumpTriageOutcome> TriageAsync(int bundleId, int? orgItemId, CancellationToken cancellationToken)
        {
            MinidumpTriageOutcome outcome = new MinidumpTriageOutcome();

            // A uniquely named child of the temp directory, removed whatever happens. The dumps hold
            // the failing process's memory and are never left on disk past the analysis.
            string scratch = Path.Combine(Path.GetTempPath(), "cynedex-dump-triage-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Only the WER inventory is fetched here. Its records decide which dump names
                // count as attributed, before any dump is copied out.
                IEnumerable<string> inventory = (await _bundles.GetBundleRawArtifactsAsync(bundleId, orgItemId,
                    new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dump-inventory.jsonl" }))
                    .RawArtifacts.Values.Select(r => r.Text);
                HashSet<string> nativeDumps = MinidumpDebugger.AttributedDumpNames(inventory);
                // The folder is created only after the inventory read succeeds. The finally block
                // deletes it either way, and deleting a folder that does not exist is skipped.
                Directory.CreateDirectory(scratch);

                IReadOnlyList<string> dumps = await _bundles.ExtractMinidumpsAsync(
                    bundleId, orgItemId, nativeDumps, scratch, MaxDumps, MaxDumpBytes, cancellationToken);

                if (dumps.Count == 0)
                {
                    // No dump with a WER record was found, so there is nothing to triage.
                    return outcome;
                }

                // A configured path is tried first. Null means neither it nor any default location
                // gave a usable debugger.
                string cdb = MinidumpDebugger.ResolveCdbPath(ConfiguredCdbPath());
                if (cdb == null)
                {
                    outcome.Gaps.Add(string.Format(CultureInfo.InvariantCulture,
                        "Dump triage unavailable: cdb (Debugging Tools for Windows) is not installed on the server, so {0} minidump(s) WER had not analysed were not read.", dumps.Count));
                    return outcome;
                }

                // The symbol path has the form "srv*cache*server". Symbols downloaded from the
                // public server are cached in a temp folder shared by every triage. That folder is
                // not under scratch, so it outlives this call and later runs skip the download.
                string symbols = "srv*" + Path.Combine(Path.GetTempPath(), "cynedex-diagnosis-symbols") + "*" + PublicSymbolServer;
                // The extension probe runs at most once per triage. It answers a question about
                // the server's debugger install, and that answer is the same for every dump.
                bool probed = false;

                foreach (string dump in dumps)
                {
                    // Cancellation is checked between dumps, so a cancelled triage never starts
                    // another debugger run of up to 120 s.
                    cancellationToken.ThrowIfCancellationRequested();
                    string name = Path.GetFileName(dump);
                    Stopwatch clock = Stopwatch.StartNew();
                    ProcessRun run = await MinidumpDebugger.RunAsync(cdb,
                        new[] { "-z", dump, "-y", symbols, "-c", AnalyzeCommand },
                        DebuggerTimeout, MaxOutputChars, cancellationToken);
                    clock.Stop();

                    // A timed-out run is not parsed. Its output stops partway, and a cut-off
                    // analysis could yield a wrong bugcheck.
                    if (run.TimedOut)
                    {
                        outcome.Gaps.Add("Minidump " + name + " could not be triaged: the debugger did not finish within " + DebuggerTimeout.TotalSeconds.ToString(CultureInfo.InvariantCulture) + " s.");
                        LogFailure(name, cdb, run, clock.Elapsed);
                        continue;
                    }

                    MinidumpAnalysis parsed = MinidumpAnalyzeParser.Parse(name, run.Output);
                    // A dump counts as analysed when any one of the three fields parsed. Only when
                    // all three are null is it treated as a failure.
                    if (parsed.BugCheckCode == null && parsed.ImageName == null && parsed.FailureBucketId == null)
                    {
                        // Whether !analyze printed nothing at all.
                        bool silent = AnalyzeWasSilent(run.Output);
                        string probe = null;
                        // The probe only helps when the extension produced nothing. An analysis
                        // that printed an error already explains itself.
                        if (!probed && silent)
                        {
                            probed = true;
                            probe = await ProbeExtensionsAsync(cdb, dump, symbols, cancellationToken);
                        }
                        LogFailure(name, cdb, run, clock.Elapsed, probe);

                        // When !analyze printed nothing, the stop code and faulting frame are read
                        // from the crash stack instead; otherwise the dump is reported unanalysed.
                        MinidumpAnalysis fromStack = silent ? await ReadStackAsync(cdb, dump, symbols, name, cancellationToken) : null;
                        // A stack read without a stop code gives nothing usable, so that dump
                        // falls through and is reported unanalysed.
                        if (fromStack?.BugCheckCode != null)
                        {
                            outcome.Analyses.Add(fromStack);
                            outcome.Gaps.Add("Minidump " + name + ": !analyze printed no output on the server, so the stop code and faulting frame were read from the crash stack directly; there is no failure bucket.");
                            continue;
                        }

                        outcome.Gaps.Add("Minidump " + name + " could not be triaged: the debugger produced no analysis" + DescribeFailure(run) + ".");
                        continue;
                    }

                    outcome.Analyses.Add(parsed);
                }
            }
            catch (OperationCanceledException)
            {
                throw; // the caller's cancellation, not ours to swallow
            }
            catch (Exception ex)
            {
                // A failure in the dump read must not cost the remaining analysis.
                Log.WriteError("Minidump triage failed for bundle " + bundleId, ex);
                // Everything added to Analyses before the failure is kept. Only the dumps after it
                // go unread.
                outcome.Gaps.Add("Dump triage failed: " + ex.Message);
            }
            finally
            {
                TryDelete(scratch);
            }

            return outcome;
        }

        /// <summary>The configured <c>cdb</c> path, when the operator set one.</summary>
        private string ConfiguredCdbPath()
        {
            try
            {
                // Settings are read on behalf of user id 1. Any failure to read them only means no
                // configured path, so the default lookup still runs.
                string value = _userController.Value.GetUserSettingsBehalfOfUser(
                    1, UserSettings.BOT_POLICY)?[UserSettings.BOT_POLICY_DIAGNOSTICS_CDB_PATH];
                // Surrounding quotes are removed so that a path pasted with quotes, which is
                // common for paths with spaces, still resolves.
                return string.IsNullOrWhiteSpace(value) ? null : value.Trim().Trim('"');
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void TryDelete(string directory)
        {
            try
            {
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, recursive: true);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError("Could not delete the dump triage folder " + directory, ex);
            }
        }

        /// <summary>
        /// The most useful words about a run's failure. The exit code comes first when it was not
        /// 0. Then comes the first real error message. If there is no such message, it says what
        /// was absent.
        /// </summary>
        internal static string DescribeFailure(ProcessRun run)
        {
            List<string> parts = new List<string>();

            // A null exit code, for example when none was recorded, is left out and not shown as
            // 0.
            if (run.ExitCode is int code && code != 0)
            {
                parts.Add("exit code " + code.ToString(CultureInfo.InvariantCulture));
            }

            // Stderr is searched before stdout, because a debugger error there is the more direct
            // cause.
            string message = FirstErrorLine(run.ErrorOutput) ?? FirstErrorLine(run.Output);
            if (message != null)
            {
                // Example: a 250-character message is cut to its first 200 characters followed by
                // "...".
                parts.Add("\"" + (message.Length > 200 ? message.Substring(0, 200) + "..." : message) + "\"");
            }
            else if (string.IsNullOrWhiteSpace(run.Output))
            {
                parts.Add("no output at all");
            }
            else if (AnalyzeWasSilent(run.Output))
            {
                parts.Add("!analyze printed no output - the debugger extension did not run");
            }

            // When nothing was found, this returns an empty string, so the caller's sentence
            // simply ends with "." and no empty parentheses appear.
            return parts.Count == 0 ? string.Empty : " (" + string.Join("; ", parts) + ")";
        }

        private static string FirstErrorLine(string text)
        {
            // Lines starting with WARNING are skipped even when they contain "error". Symbol
            // warnings are routine and would hide the real error.
            return (text ?? string.Empty)
                .Split('\n')
                .Select(l => l.Trim())
                .FirstOrDefault(l => l.Length > 0
                    && !l.StartsWith("WARNING", StringComparison.OrdinalIgnoreCase)
                    && (l.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0
                        || l.StartsWith("Could not", StringComparison.OrdinalIgnoreCase)
                        || l.StartsWith("Unable to", StringComparison.OrdinalIgnoreCase)
                        || l.StartsWith("No export", StringComparison.OrdinalIgnoreCase)
                        || l.IndexOf("failed", StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// Whether the debugger answered its initial command with nothing. It echoed the command
        /// and printed no analysis, failure or otherwise.
        /// </summary>
        internal static bool AnalyzeWasSilent(string output)
        {
            string normalized = (output ?? string.Empty).Replace("\r", string.Empty);
            int command = normalized.IndexOf("Reading initial command", StringComparison.OrdinalIgnoreCase);
            if (command < 0)
            {
                // If the output has no echoed command, the debugger never reached the command.
                // That is not silence, and DescribeFailure then reports it some other way.
                return false;
            }
            int end = normalized.IndexOf('\n', command);
            if (end < 0)
            {
                // The echo is the last line of output, so nothing answered it.
                return true;
            }
            // Everything after the command is the command's answer: an analysis, or an error.
            return normalized.Substring(end + 1).Split('\n').Select(l => l.Trim()).All(
                l => l.Length == 0 || l.Equals("quit:", StringComparison.OrdinalIgnoreCase) || l.StartsWith("NatVis script unloaded", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The command the debugger runs on each dump. It loads the extension, runs a verbose
        /// analysis and quits.
        /// </summary>
        internal const string AnalyzeCommand = ".load ext; !ext.analyze -v; q";

        /// <summary>
        /// How many lines from each end of a long debugger output a failure record keeps.
        /// </summary>
        internal const int FailureOutputLines = 30;

        /// <summary>
        /// Reads the stop code, crash stack and module list directly, for a dump that
        /// <c>!analyze</c> said nothing about. When the stack starts in the dispatcher and the
        /// bugcheck names a context to switch to, the stack is read again in that context.
        /// </summary>
        private async Task<MinidumpAnalysis> ReadStackAsync(string cdb, string dump, string symbols, string name, CancellationToken cancellationToken)
        {
            try
            {
                ProcessRun first = await MinidumpDebugger.RunAsync(cdb,
                    new[] { "-z", dump, "-y", symbols, "-c", ".bugcheck; kv 20; lmf; q" },
                    ProbeTimeout, MaxOutputChars, cancellationToken);
                if (first.TimedOut)
                {
                    return null;
                }

                (string code, string[] parameters) = MinidumpStackParser.ReadBugcheck(first.Output);
                string switchCommand = MinidumpStackParser.ContextSwitch(code, parameters);
                // The context switch is taken only when both hold. A switch command with a stack
                // not in the dispatcher would move the stack away from the faulting frame.
                if (switchCommand == null || !MinidumpStackParser.StartsInDispatch(first.Output))
                {
                    return MinidumpStackParser.Parse(name, first.Output);
                }

                ProcessRun switched = await MinidumpDebugger.RunAsync(cdb,
                    new[] { "-z", dump, "-y", symbols, "-c", switchCommand + "; .bugcheck; kv 20; lmf; q" },
                    ProbeTimeout, MaxOutputChars, cancellationToken);
                // If the switched run times out, the stack from the first run is still used, so
                // one slow run does not lose the stop code.
                return MinidumpStackParser.Parse(name, switched.TimedOut ? first.Output : switched.Output);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, "Reading the crash stack of {0} failed.", new[] { name });
                return null;
            }
        }

        /// <summary>
        /// After a silent run, this asks which extensions are loaded and whether one of them
        /// provides <c>analyze</c>. The answer goes into the failure record.
        /// </summary>
        private static async Task<string> ProbeExtensionsAsync(string cdb, string dump, string symbols, CancellationToken cancellationToken)
        {
            try
            {
                ProcessRun probe = await MinidumpDebugger.RunAsync(cdb,
                    new[] { "-z", dump, "-y", symbols, "-c", ".load ext; .chain; .extmatch /e ext analyze; q" },
                    ProbeTimeout, MaxOutputChars, cancellationToken);
                string output = probe.Output ?? string.Empty;
                int echo = output.IndexOf("Reading initial command", StringComparison.OrdinalIgnoreCase);
                // The output starts at the echoed command, which drops the debugger's startup
                // banner from the record.
                return (probe.TimedOut ? "(probe timed out) " : string.Empty)
                    + OutputExcerpt(echo >= 0 ? output.Substring(echo) : output)
                    + (string.IsNullOrWhiteSpace(probe.ErrorOutput) ? string.Empty : "\n[stderr]\n" + OutputExcerpt(probe.ErrorOutput));
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                return "(probe failed: " + ex.Message + ")";
            }
        }

        /// <summary>
        /// Writes what a debugger run actually produced to the task log.
        /// </summary>
        private void LogFailure(string dumpName, string cdb, ProcessRun run, TimeSpan elapsed, string probe = null)
        {
            try
            {
                _taskManager.WriteWarning(
                    "Minidump triage failed: {0}",
                    new[]
                    {
                        string.Format(CultureInfo.InvariantCulture,
                            "{0} - cdb {1}, {2}, after {3:0.0} s, {4:N0} chars of output.\n{5}{6}{7}",
                            dumpName,
                            cdb,
                            run.TimedOut ? "timed out" : "exit code " + (run.ExitCode?.ToString(CultureInfo.InvariantCulture) ?? "unknown"),
                            elapsed.TotalSeconds,
                            (run.Output ?? string.Empty).Length,
                            OutputExcerpt(run.Output),
                            string.IsNullOrWhiteSpace(run.ErrorOutput) ? "\n[stderr: empty]" : "\n[stderr]\n" + OutputExcerpt(run.ErrorOutput),
                            probe == null ? string.Empty : "\n[extension probe: .load ext; .chain; .extmatch /e ext analyze]\n" + probe)
                    });
            }
            catch (Exception ex)
            {
                Log.WriteError("Could not log a minidump triage failure", ex);
            }
        }

        /// <summary>
        /// A debugger run's output, cut down to what a failure record keeps. A long output keeps
        /// only its first and last lines.
        /// </summary>
        internal static string OutputExcerpt(string output)
        {
            string[] lines = (output ?? string.Empty).Replace("\r", string.Empty).Split('\n');
            // Up to 60 lines are kept whole. Beyond that, the first 30 and last 30 are kept.
            // Example: 100 lines keep 30 + 30 and report "40 lines omitted".
            return lines.Length <= 60
                ? string.Join("\n", lines).Trim()
                : string.Join("\n", lines.Take(FailureOutputLines)).TrimEnd() + "\n... (" + (lines.Length - 60).ToString(CultureInfo.InvariantCulture) + " lines omitted) ...\n" + string.Join("\n", lines.Skip(lines.Length - FailureOutputLines)).Trim();
        }
    }
}
