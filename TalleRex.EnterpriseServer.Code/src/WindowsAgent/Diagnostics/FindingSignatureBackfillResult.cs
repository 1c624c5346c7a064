namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// What a backfill run did, for the console to report.
/// </summary>
public sealed record FindingSignatureBackfillResult(int Visited, int Written, int Rows, int Failed);
