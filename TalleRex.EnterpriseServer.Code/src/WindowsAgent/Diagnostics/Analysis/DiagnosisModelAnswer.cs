namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>The outcome of asking the local model for a bundle diagnosis.</summary>
/// <remarks>
/// The failure reason is kept so the record can say why a diagnosis was missing
/// rather than leaving the operator to wonder whether the model ran at all.
/// </remarks>
public sealed class DiagnosisModelAnswer
{
    /// <summary>The model's answer text, or <c>null</c> when the call did not succeed.</summary>
    public string? Text { get; }

    public string? ModelName { get; }

    /// <summary>Why the call did not succeed; <c>null</c> when it did.</summary>
    public string? FailureReason { get; }

    /// <summary>
    /// Null when the model call did not report a count, including every failure.
    /// </summary>
    public int? InputTokens { get; }

    public int? OutputTokens { get; }

    public bool Succeeded => Text != null;

    private DiagnosisModelAnswer(
        string? text,
        string? modelName,
        string? failureReason,
        int? inputTokens,
        int? outputTokens)
    {
        Text = text;
        ModelName = modelName;
        FailureReason = failureReason;
        InputTokens = inputTokens;
        OutputTokens = outputTokens;
    }

    /// <summary>
    /// Success always clears the failure reason, so Succeeded and FailureReason never disagree.
    /// </summary>
    public static DiagnosisModelAnswer Success(string text, string modelName, int? inputTokens, int? outputTokens)
        => new(text, modelName, null, inputTokens, outputTokens);

    /// <summary>
    /// The model name is optional because a call can fail before any model was chosen; token counts
    /// are always null on failure.
    /// </summary>
    public static DiagnosisModelAnswer Failure(string reason, string? modelName = null)
        => new(null, modelName, reason, null, null);
}
