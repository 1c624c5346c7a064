using System.Diagnostics;
using System.Text;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// Locates and runs Microsoft's CDB debugger, and reads the collector's dump
/// inventory to tell which minidumps were already attributed to a module.
/// </summary>
public static class MinidumpDebugger
{
    /// <summary>Installed locations of the default Windows SDK installation.</summary>
    private static readonly string[] DefaultCdbPaths = new[]
    {
        @"%ProgramFiles(x86)%\Windows Kits\10\Debuggers\x64\cdb.exe",
        @"%ProgramFiles%\Windows Kits\10\Debuggers\x64\cdb.exe",
    };

    /// <summary>Characters kept from cdb's standard error, so a stuck symbol lookup cannot grow the record.</summary>
    public const int MaxErrorChars = 16 * 1024;

    /// <summary>
    /// A configured path that does not exist yields null rather than falling back to the SDK
    /// defaults, so a misconfiguration is not masked by another installation.
    /// </summary>
    public static string? ResolveCdbPath(string? configured)
    {
        if (!string.IsNullOrWhiteSpace(configured))
        {
            return File.Exists(configured) ? configured : null;
        }

        // The x86 Program Files location is tried first; the first expanded path that exists wins.
        return DefaultCdbPaths
            .Select(Environment.ExpandEnvironmentVariables)
            .FirstOrDefault(File.Exists);
    }

    /// <summary>Names of archived files the collector independently attributed to a module, across every supplied inventory.</summary>
    /// <remarks>
    /// Reads each inventory line as the JSON object the collector wrote for it.
    /// A line that does not parse belongs to a different collector and is
    /// skipped rather than aborting the whole set.
    /// </remarks>
    public static HashSet<string> AttributedDumpNames(IEnumerable<string> inventoryTexts)
    {
        // File names are compared case-insensitively, matching how Windows treats them.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var text in inventoryTexts.Where(t => !string.IsNullOrWhiteSpace(t)))
        {
            // Lines are split on newline only; Trim removes a trailing carriage return from CRLF
            // text.
            foreach (var line in text.Split('\n'))
            {
                try
                {
                    var json = JObject.Parse(line.Trim());
                    var module = (string?)json["faultingImage"];
                    var path = (string?)json["path"];
                    if (!string.IsNullOrWhiteSpace(module) && !string.IsNullOrWhiteSpace(path))
                    {
                        // Keeps only the file name after the last backslash or slash; a path with
                        // neither is kept whole, since the index is -1 plus one.
                        names.Add(path[(path.LastIndexOfAny(['\\', '/']) + 1)..]);
                    }
                }
                catch (Exception)
                {
                    // Not an object — skipped deliberately, see method remarks.
                }
            }
        }
        return names;
    }

    /// <summary>Names of minidump files no inventory line independently attributed, across every supplied inventory.</summary>
    /// <remarks>
    /// A line that does not parse belongs to a different collector and is
    /// skipped rather than reported as a fault, matching
    /// <see cref="AttributedDumpNames"/>.
    /// </remarks>
    public static HashSet<string> UnattributedMinidumpNames(IEnumerable<string> inventoryTexts)
    {
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var text in inventoryTexts.Where(t => !string.IsNullOrWhiteSpace(t)))
        {
            foreach (var line in text.Split('\n'))
            {
                try
                {
                    var json = JObject.Parse(line.Trim());
                    var path = (string?)json["path"];
                    // A minidump counts as unattributed only when its kind is exactly "minidump"
                    // in that case and it names no faulting image.
                    if (string.Equals((string?)json["kind"], "minidump", StringComparison.Ordinal) &&
                        string.IsNullOrWhiteSpace((string?)json["faultingImage"]) &&
                        !string.IsNullOrWhiteSpace(path))
                    {
                        names.Add(path[(path.LastIndexOfAny(['\\', '/']) + 1)..]);
                    }
                }
                catch (Exception)
                {
                    // Not an object — skipped deliberately.
                }
            }
        }
        return names;
    }

    /// <summary>The reason a Standard bundle cannot name the module behind a dump.</summary>
    /// <remarks>
    /// A Standard collection carries no crash dumps, so the record names that
    /// reason instead of leaving the operator to infer it.
    /// </remarks>
    public static string FullCollectionWouldHelpGap(int unattributedCount)
        => unattributedCount.ToString(global::System.Globalization.CultureInfo.InvariantCulture) +
           (unattributedCount == 1 ? " minidump is" : " minidumps are") +
           " on the machine that Windows has not attributed to a driver." +
           " This was a Standard collection, which does not include dumps;" +
           " a Full collection would let the server open them and name the faulting driver.";

    /// <summary>Runs a process and captures its standard output up to a fixed size.</summary>
    public static async Task<ProcessRun> RunAsync(
        string fileName,
        IEnumerable<string> arguments,
        TimeSpan timeout,
        int maxChars,
        CancellationToken cancellationToken)
    {
        var startInfo = new ProcessStartInfo(fileName)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            RedirectStandardInput = true,
            CreateNoWindow = true,
        };
        foreach (var argument in arguments) startInfo.ArgumentList.Add(argument);

        var output = new StringBuilder();
        using var process = new Process { StartInfo = startInfo };
        // Output is capped near maxChars: a line that would cross the limit is truncated to fit,
        // and nothing is appended once the limit is reached. AppendLine's newline can push the
        // length slightly past the cap.
        process.OutputDataReceived += (_, e) =>
        {
            if (e.Data == null) return;
            lock (output)
                if (output.Length < maxChars)
                    output.AppendLine(e.Data.Length + output.Length > maxChars
                        ? e.Data[..Math.Max(0, maxChars - output.Length)]
                        : e.Data);
        };

        var errors = new StringBuilder();
        process.ErrorDataReceived += (_, e) =>
        {
            if (e.Data == null) return;
            lock (errors)
                if (errors.Length < MaxErrorChars)
                    errors.AppendLine(e.Data.Length + errors.Length > MaxErrorChars
                        ? e.Data[..Math.Max(0, MaxErrorChars - errors.Length)]
                        : e.Data);
        };

        process.Start();
        // Closing standard input gives cdb end-of-input, so it cannot sit waiting for commands.
        process.StandardInput.Close();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        // The linked source trips on either the caller's cancellation or the timeout, and the
        // catch below tells them apart.
        using var timer = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        timer.CancelAfter(timeout);
        try
        {
            await process.WaitForExitAsync(timer.Token);
        }
        catch (OperationCanceledException)
        {
            // A run that outlasts its timeout is killed and reported as timed
            // out with whatever it wrote so far.
            try { process.Kill(entireProcessTree: true); } catch (Exception) { }
            // A caller cancellation propagates as an exception; only a timeout returns a TimedOut
            // result.
            cancellationToken.ThrowIfCancellationRequested();
            lock (output)
                lock (errors)
                    return new ProcessRun(output.ToString(), TimedOut: true, ExitCode: null, ErrorOutput: errors.ToString());
        }

        // Both buffers are locked because output event handlers may still be running on other
        // threads.
        lock (output)
            lock (errors)
                return new ProcessRun(output.ToString(), TimedOut: false, process.ExitCode, ErrorOutput: errors.ToString());
    }
}
