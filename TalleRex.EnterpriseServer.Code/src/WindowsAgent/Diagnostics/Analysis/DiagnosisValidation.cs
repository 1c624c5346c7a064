using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// The outcome of validating a model's answer for the local diagnosis record.
/// </summary>
/// <remarks>
/// An answer that does not validate is recorded as
/// <see cref="DiagnosticAnalysisStatus.Partial"/> with its reason, rather than
/// being presented as a confident conclusion or silently discarded.
/// </remarks>
public sealed class DiagnosisValidation
{
    /// <summary>
    /// Null whenever the answer was rejected; Accepted is derived from this, so an accepted
    /// validation always carries a result.
    /// </summary>
    public DiagnosticAnalysisResult? Result { get; }

    /// <summary>
    /// Set by the caller on acceptance; a rejection always records Partial here.
    /// </summary>
    public DiagnosticAnalysisStatus Status { get; }

    /// <summary>Why the answer was rejected; <c>null</c> when it was accepted.</summary>
    public string? RejectionReason { get; }

    /// <summary>
    /// Acceptance is judged only by the presence of a result, not by the status.
    /// </summary>
    public bool Accepted => Result != null;

    private DiagnosisValidation(
        DiagnosticAnalysisResult? result,
        DiagnosticAnalysisStatus status,
        string? rejectionReason)
    {
        Result = result;
        Status = status;
        RejectionReason = rejectionReason;
    }

    /// <summary>Accepts a validated answer at the given confidence level.</summary>
    public static DiagnosisValidation Accept(
        DiagnosticAnalysisResult result,
        DiagnosticAnalysisStatus status)
        => new(result, status, null);

    /// <summary>Rejects the answer, keeping the reason for the operator.</summary>
    /// <remarks>
    /// The status is always <c>Partial</c>, never <c>Completed</c>: a diagnosis
    /// that failed validation is not a confident conclusion.
    /// </remarks>
    public static DiagnosisValidation Reject(string reason)
        => new(null, DiagnosticAnalysisStatus.Partial, reason);

    /// <summary>The accepted result serialised for the local diagnosis file.</summary>
    public string? ToJson() => Result != null ? JsonConvert.SerializeObject(Result) : null;
}
