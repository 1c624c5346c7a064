namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// Everything the hosted minidump examination produced, kept apart from the
/// diagnosis record it becomes.
/// </summary>
public sealed class MinidumpTriageOutcome
{
    /// <summary>One analysis per examined dump.</summary>
    public List<MinidumpAnalysis> Analyses { get; } = new();

    /// <summary>Explanations of what the examination could not establish, or empty when there were none.</summary>
    public List<string> Gaps { get; } = new();
}
