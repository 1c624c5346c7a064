namespace TalleRex.EnterpriseServer.Code.Connectors;

/// <summary>
/// Naming convention for the vault secrets a connector owns.
/// </summary>
internal static class ConnectorVaultKeys
{
    /// <summary>The single vault secret name a connector's credentials live under.</summary>
    public static string For(string connectorKey, int connectionId) => $"Connector-{connectorKey}-{connectionId}";
}
