/*
 * Reports how an access-group step ended, as a kind plus a message.
 */
namespace TalleRex.EnterpriseServer.Code.Connectors;

/// <summary>
/// Outcome of an access-group / platform-group step during connector onboarding.
/// </summary>
public sealed record ConnectorAccessGroupOutcome(ConnectorAccessGroupOutcomeKind Kind, string Message)
{
    public static readonly ConnectorAccessGroupOutcome NotConfigured = new(ConnectorAccessGroupOutcomeKind.NotConfigured, string.Empty);

    /// <summary>
    /// Only the Failed kind counts as failure, so NotConfigured does not.
    /// </summary>
    public bool IsFailure => Kind == ConnectorAccessGroupOutcomeKind.Failed;
}
