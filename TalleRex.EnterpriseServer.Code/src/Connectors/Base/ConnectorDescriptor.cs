using TalleRex.Connectors.Base.Models;

namespace TalleRex.Connectors.Base;

/// <summary>A registered connector as the connection pages list it.</summary>
public class ConnectorDescriptor
{
    public string ConnectorKey { get; set; }
    public string DisplayName { get; set; }
    public ConnectorCapabilities Capabilities { get; set; }
    /// <summary>The setting that holds the connection's external organization id; null when the connector has none.</summary>
    public ConnectorSettingDescriptor ExternalOrgIdField { get; set; }
}
