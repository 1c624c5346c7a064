namespace TalleRex.Connectors.Base;

/// <summary>
/// The connectors the program registered (one per key, registered as <see cref="ISaaSConnector"/>
/// services by each connector's Add...Connector extension). Keys match without case.
/// </summary>
public class ConnectorRegistry
{
    private readonly Dictionary<string, ISaaSConnector> _connectors = new(StringComparer.OrdinalIgnoreCase);

    public ConnectorRegistry(IEnumerable<ISaaSConnector> connectors)
    {
        foreach (ISaaSConnector connector in connectors)
            _connectors[connector.Key] = connector;
    }

    /// <summary>The connector of the key; an unknown key is an error.</summary>
    public ISaaSConnector Get(string connectorKey)
    {
        if (connectorKey != null && _connectors.TryGetValue(connectorKey, out ISaaSConnector connector))
            return connector;
        throw new KeyNotFoundException($"No connector is registered for '{connectorKey}'.");
    }

    public bool TryGet(string connectorKey, out ISaaSConnector connector)
    {
        connector = null;
        return connectorKey != null && _connectors.TryGetValue(connectorKey, out connector);
    }

    /// <summary>The registered connectors, by display name.</summary>
    public IEnumerable<ConnectorDescriptor> Describe() =>
        _connectors.Values
            .OrderBy(c => c.DisplayName, StringComparer.OrdinalIgnoreCase)
            .Select(c => new ConnectorDescriptor { ConnectorKey = c.Key, DisplayName = c.DisplayName, Capabilities = c.Capabilities });
}
