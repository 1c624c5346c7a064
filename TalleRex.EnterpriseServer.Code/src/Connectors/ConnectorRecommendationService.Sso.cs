using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Code.Connectors.Models;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Connectors;

public sealed partial class ConnectorRecommendationService
{
    /// <summary>
    /// One SsoUnhealthy recommendation for each connection whose stored single sign-on check found a
    /// problem to act on (Warning, Expired or Failed, the states the health check alerts on).
    /// </summary>
    private static void AddSsoRecommendations(
        EnterpriseServerContext db,
        HashSet<int> connectionIds,
        Dictionary<int, ConnectorConnectionEntity> connectionById,
        List<ConnectorRecommendation> results)
    {
        var unhealthy = db.ConnectorSsoState
            .Where(s => connectionIds.Contains(s.ConnectionId)
                && (s.Health == ConnectorSsoHealth.Warning || s.Health == ConnectorSsoHealth.Expired || s.Health == ConnectorSsoHealth.Failed))
            .ToList();

        foreach (var state in unhealthy)
        {
            if (!connectionById.TryGetValue(state.ConnectionId, out var connection))
            {
                continue;
            }

            string certificate = state.CertificateExpiresAt is { } expiresAt
                ? (state.Health == ConnectorSsoHealth.Expired
                    ? $"The signing certificate expired {expiresAt:d}."
                    : $"The signing certificate expires {expiresAt:d}.")
                : null;
            string findings = string.IsNullOrWhiteSpace(state.Findings) ? null : state.Findings.Replace("\n", " ");

            results.Add(new ConnectorRecommendation
            {
                Type = ConnectorRecommendationType.SsoUnhealthy,
                ConnectionId = connection.Id,
                ConnectorKey = connection.ConnectorKey,
                ConnectionName = connection.DisplayName,
                LicenseName = state.DisplayName ?? string.Empty,
                Detail = string.Join(" ", new[] { certificate, findings }.Where(s => s != null)) is { Length: > 0 } detail
                    ? detail
                    : $"Single sign-on on '{connection.DisplayName}' needs attention."
            });
        }
    }
}
