using System.Globalization;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// The captured output of one process run.
/// </summary>
public sealed record ProcessRun(string Output, bool TimedOut, int? ExitCode, string ErrorOutput = "");

/// <summary>
/// Turns an <c>!analyze -v</c> reading into the fields the record carries.
/// </summary>
/// <remarks>
/// What is parsed is what cdb wrote. The frames under STACK_TEXT are kept
/// beside the headline key-value fields instead of being folded into them.
/// </remarks>
public static class MinidumpAnalyzeParser
{
    /// <summary>How many stack frames are kept.</summary>
    public const int MaxFrames = 5;

    /// <summary>
    /// Matches uppercase cdb fields such as "IMAGE_NAME:  value"; a value must begin with a
    /// non-space character.
    /// </summary>
    private static readonly Regex KeyValue = new(
        @"^(?<key>[A-Z][A-Z0-9_]+):\s+(?<value>\S.*)$",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Matches a heading like "NAME (7e)": a name of at least four characters and up to eight hex
    /// digits.
    /// </summary>
    private static readonly Regex BugCheckHeading = new(
        @"^(?<name>[A-Z][A-Z0-9_]{3,}) \((?<code>[0-9a-fA-F]{1,8})\)\s*$",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    public static MinidumpAnalysis Parse(string fileName, string output)
    {
        var analysis = new MinidumpAnalysis { FileName = fileName };
        // Empty output yields an analysis carrying only the file name.
        if (string.IsNullOrWhiteSpace(output)) return analysis;

        var values = new Dictionary<string, string>(StringComparer.Ordinal);
        var inStackText = false;

        foreach (var raw in output.Replace("\r", string.Empty).Split('\n'))
        {
            var line = raw.TrimEnd();

            if (inStackText)
            {
                // A blank line or the next key-value field ends the STACK_TEXT block; that line is
                // then parsed as usual.
                if (line.Length == 0 || KeyValue.IsMatch(line))
                {
                    inStackText = false;
                }
                else
                {
                    // Frames read `BinAddress FrameOffset ModuleAndFunction`;
                    // the function is the part that names the code.
                    var separator = line.LastIndexOf(" : ", StringComparison.Ordinal);
                    var frame = separator >= 0 ? line[(separator + 3)..].Trim() : line.Trim();
                    // Frames beyond MaxFrames are read but dropped so the record stays bounded.
                    if (frame.Length > 0 && analysis.Stack.Count < MaxFrames) analysis.Stack.Add(frame);
                    continue;
                }
            }

            if (line.StartsWith("STACK_TEXT:", StringComparison.Ordinal))
            {
                inStackText = true;
                continue;
            }

            var heading = BugCheckHeading.Match(line);
            // Only the first heading counts; later ones fall through to key-value matching.
            if (heading.Success && analysis.BugCheckName == null)
            {
                analysis.BugCheckName = heading.Groups["name"].Value;
                analysis.BugCheckCode ??= Code(heading.Groups["code"].Value);
                continue;
            }

            var pair = KeyValue.Match(line);
            // The first value for a key wins, so repeated fields further down cannot overwrite it.
            if (pair.Success && !values.ContainsKey(pair.Groups["key"].Value))
            {
                values[pair.Groups["key"].Value] = pair.Groups["value"].Value.Trim();
            }
        }

        if (values.TryGetValue("BUGCHECK_CODE", out var codeLine))
        {
            // BUGCHECK_CODE overrides the heading code, but a zero or unparsable value keeps the
            // heading's. For example, "7e" becomes "0x7E".
            analysis.BugCheckCode = Code(codeLine.Split(' ')[0]) ?? analysis.BugCheckCode;
        }
        else if (values.TryGetValue("BUGCHECK_STR", out var str))
        {
            // The code is the leading token when it is written in hexadecimal.
            var token = str.Split('_')[0];
            if (token.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // Only fills a gap: a code already taken from the heading is kept.
                analysis.BugCheckCode ??= Code(token[2..]);
            }
        }
        analysis.ImageName = Get(values, "IMAGE_NAME");
        analysis.ModuleName = Get(values, "MODULE_NAME");
        analysis.FailureBucketId = Get(values, "FAILURE_BUCKET_ID");
        analysis.ProcessName = Get(values, "PROCESS_NAME");

        return analysis;
    }

    private static string? Get(IDictionary<string, string> values, string key)
        => values.TryGetValue(key, out var value) && value.Length > 0 ? value : null;

    /// <summary>A hexadecimal code normalised, with zero treated as no finding.</summary>
    private static string? Code(string hex)
    {
        hex = hex.Trim();
        if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) hex = hex[2..];
        // Zero and anything that does not parse as a 32-bit hex value yield null; for example,
        // "0000007e" becomes "0x7E".
        return uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value) && value != 0
            ? "0x" + value.ToString("X", CultureInfo.InvariantCulture)
            : null;
    }
}

/// <summary>
/// Turns a <c>.bugcheck; kv; lmf</c> reading into the fields the record
/// carries, without relying on <c>!analyze -v</c>.
/// </summary>
public static class MinidumpStackParser
{
    /// <summary>The cdb command whose output this parser reads.</summary>
    public const string Command = ".bugcheck; kv 20; lmf; q";

    /// <summary>The bugcheck a stack carries, as a 0x-prefixed code and its arguments.</summary>
    public static (string? Code, string[] Arguments) ReadBugcheck(string output)
    {
        string? code = null;
        var arguments = Array.Empty<string>();
        // Null output is treated as empty, so the result is (null, empty).
        foreach (var raw in (output ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
        {
            var line = raw.Trim();
            var bugcheck = BugcheckLine.Match(line);
            if (bugcheck.Success && code == null)
            {
                code = Normalise(bugcheck.Groups["code"].Value);
                continue;
            }

            var args = ArgumentsLine.Match(line);
            // Arguments are taken only from the first Arguments line after the bugcheck code;
            // earlier lines are ignored.
            if (args.Success && code != null && arguments.Length == 0)
            {
                arguments = args.Groups["args"].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            }
        }
        return (code, arguments);
    }

    /// <summary>The context the faulting processor left behind, for the bugchecks that carry one; null otherwise.</summary>
    public static string? ContextSwitch(string code, string[] arguments)
        => code switch
        {
            // SYSTEM_THREAD_EXCEPTION_NOT_HANDLED: the fourth argument is the context record.
            "0x7E" when arguments.Length >= 4 => ".cxr " + arguments[3],
            // SYSTEM_SERVICE_EXCEPTION: the third argument is the context record.
            "0x3B" when arguments.Length >= 3 => ".cxr " + arguments[2],
            // KERNEL_MODE_EXCEPTION_NOT_HANDLED, which names a trap frame rather than a context.
            "0x8E" when arguments.Length >= 3 => ".trap " + arguments[2],
            _ => null,
        };

    private static readonly Regex BugcheckLine = new(
        @"^Bugcheck code\s+(?<code>[0-9A-Fa-f]+)\s*$",
        RegexOptions.CultureInvariant);

    private static readonly Regex ArgumentsLine = new(
        @"^Arguments\s+(?<args>.+)$",
        RegexOptions.CultureInvariant);

    /// <summary>
    /// Matches a kv frame: a two-digit frame number, two addresses with backtick separators, and
    /// text after the last colon as the call site.
    /// </summary>
    private static readonly Regex FrameLine = new(
        @"^[0-9a-f]{2}\s+[0-9a-f`]+\s+[0-9a-f`]+\s+:.*:\s+(?<site>\S.*)$",
        RegexOptions.CultureInvariant);

    /// <summary>
    /// Matches an lmf line of start, end, module name and image path; the first entry per module
    /// wins.
    /// </summary>
    private static readonly Regex ModuleLine = new(
        @"^[0-9a-f`]+\s+[0-9a-f`]+\s+(?<module>\S+)\s+(?<image>\S+)\s*$",
        RegexOptions.CultureInvariant);

    /// <summary>Frames that name where the error was caught rather than what caught it: wrappers around the fault-reporting path, which no operator reads as the cause.</summary>
    private static readonly string[] DispatchFrames =
    {
        "nt!KeBugCheck", "nt!KiBugCheck", "nt!KiPageFault", "nt!KiGeneralProtectionFault",
        "nt!KiExceptionDispatch", "nt!KiDispatchException", "nt!RtlDispatchException",
        "nt!KiSystemServiceHandler", "nt!RtlpExecuteHandlerForException",
        "nt!KiDoubleFault", "nt!KiDivideErrorFault", "nt!KiIntegerDivideFault",
    };

    /// <summary>What the stack reads out of a <c>.bugcheck; kv; lmf</c> reading.</summary>
    public static MinidumpAnalysis Parse(string fileName, string output)
    {
        var analysis = new MinidumpAnalysis { FileName = fileName, FromStack = true };
        var (code, _) = ReadBugcheck(output);
        analysis.BugCheckCode = code;

        var sites = new List<string>();
        var modules = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var raw in (output ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
        {
            var line = raw.TrimEnd();
            var frame = FrameLine.Match(line);
            if (frame.Success)
            {
                sites.Add(frame.Groups["site"].Value.Trim());
                continue;
            }

            var module = ModuleLine.Match(line);
            if (module.Success && !modules.ContainsKey(module.Groups["module"].Value))
            {
                modules[module.Groups["module"].Value] = module.Groups["image"].Value;
            }
        }

        // -1 when every frame is in dispatch; the stack then keeps the leading frames, but no
        // module is named.
        var first = sites.FindIndex(f => !IsDispatchFrame(f));
        foreach (var frame in sites.Skip(Math.Max(first, 0)).Take(MinidumpAnalyzeParser.MaxFrames))
        {
            analysis.Stack.Add(frame);
        }

        if (first >= 0)
        {
            var site = sites[first];
            var bang = site.IndexOf('!');
            // "mod!Func+0x10" gives "mod"; a site without '!' gives the text before any '+'.
            var name = bang > 0 ? site[..bang] : site.Split('+')[0];
            analysis.ModuleName = name;
            analysis.ImageName = modules.TryGetValue(name, out var image) ? image : null;
        }
        return analysis;
    }

    /// <summary>True when the stack's first frame is part of the fault-reporting path itself.</summary>
    public static bool StartsInDispatch(string output)
    {
        var frame = (output ?? string.Empty).Replace("\r", string.Empty).Split('\n')
            .Select(l => FrameLine.Match(l.TrimEnd()))
            .FirstOrDefault(m => m.Success);
        // False when the output contains no frame line.
        return frame != null && IsDispatchFrame(frame.Groups["site"].Value);
    }

    private static bool IsDispatchFrame(string site)
        => DispatchFrames.Any(d => site.StartsWith(d, StringComparison.OrdinalIgnoreCase));

    private static string? Normalise(string hex)
    {
        if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value) || value == 0)
        {
            return null;
        }
        // A code with the 0x10000000 bit set is the "_M" variant of the same
        // bugcheck, so it is reported under the base code.
        if ((value & 0x1000_0000u) != 0) value &= 0x0FFF_FFFFu;
        return "0x" + value.ToString("X", CultureInfo.InvariantCulture);
    }
}
