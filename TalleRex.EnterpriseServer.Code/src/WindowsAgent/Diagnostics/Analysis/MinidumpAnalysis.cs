namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// What one minidump's CDB reading established about the fault it recorded.
/// </summary>
/// <remarks>
/// The bugcheck code is kept verbatim rather than interpreted. The module and
/// stack are carried so dumps whose codes are absent or equal can still be
/// told apart.
/// </remarks>
public sealed class MinidumpAnalysis
{
    /// <summary>
    /// Empty rather than null so every analysis carries a name even when built by hand.
    /// </summary>
    public string FileName { get; set; } = string.Empty;

    /// <summary>The bugcheck code as 0x-prefixed hexadecimal, or null when the dump did not name one.</summary>
    public string? BugCheckCode { get; set; }

    /// <summary>The symbolic bugcheck name, e.g. <c>DRIVER_POWER_STATE_FAILURE</c>.</summary>
    public string? BugCheckName { get; set; }

    /// <summary>The faulting binary (ImageName), e.g. <c>iqvw64e.sys</c>.</summary>
    public string? ImageName { get; set; }

    /// <summary>The faulting module (ModuleName).</summary>
    public string? ModuleName { get; set; }

    /// <summary>
    /// Copied verbatim from !analyze -v; stack-based readings leave it null.
    /// </summary>
    public string? FailureBucketId { get; set; }

    public string? ProcessName { get; set; }

    /// <summary>True when the reading came from the stack command rather than <c>!analyze -v</c>.</summary>
    public bool FromStack { get; set; }

    /// <summary>Frames of the faulting stack, innermost first.</summary>
    public List<string> Stack { get; } = new();
}
