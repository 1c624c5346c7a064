/*
 * Builds a runtime connector connection from an id and lists enabled connections, either across
 * all organizations or for one. It also resolves connector implementations by string key, either
 * directly or through a Try method that returns success as a bool.
 */
using TalleRex.Connectors.Base;
using TalleRex.Connectors.Base.Models;

namespace TalleRex.EnterpriseServer.Code.Connectors;

public interface IConnectorExecutionService
{
    ConnectorConnection BuildRuntimeConnection(int connectionId);

    IReadOnlyList<ConnectorConnection> GetEnabledConnections();

    IReadOnlyList<ConnectorConnection> GetEnabledConnections(int orgItemId);

    ISaaSConnector ResolveConnector(string connectorKey);

    bool TryResolveConnector(string connectorKey, out ISaaSConnector connector);
}
