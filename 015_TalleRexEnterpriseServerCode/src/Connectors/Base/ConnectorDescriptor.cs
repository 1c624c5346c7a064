using TalleRex.Connectors.Base.Models;

namespace TalleRex.Connectors.Base;

/// <summary>A registered connector as the connection pages list it.</summary>
public class ConnectorDescriptor
{
    public string Key { get; set; }
    public string DisplayName { get; set; }
    public ConnectorCapabilities Capabilities { get; set; }
}
