/*
 * Returns a read-only list of connector recommendations for one organization.
 */
using TalleRex.EnterpriseServer.Code.Connectors.Models;

namespace TalleRex.EnterpriseServer.Code.Connectors;

public interface IConnectorRecommendationService
{
    IReadOnlyList<ConnectorRecommendation> GetRecommendations(int orgItemId);
}
