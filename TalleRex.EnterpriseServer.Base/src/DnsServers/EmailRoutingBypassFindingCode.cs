/*
 * Email routing bypass finding codes, explicitly numbered 1 to 7; 0 is unnamed.
 */
namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    public enum EmailRoutingBypassFindingCode
    {
        MxPointsAtExchangeOnline = 1,
        MxMismatch = 2,
        NoGatewayConnector = 3,
        GatewayIpsMissingFromConnector = 4,
        ConnectorNotRestrictedToGatewayIps = 5,
        EnhancedFilteringMismatch = 6,
        DirectSendEnabled = 7,
        // The names the routing bypass analyzer gives the same findings.
        GatewayConnectorMissing = NoGatewayConnector,
        GatewayConnectorIpsMissing = GatewayIpsMissingFromConnector,
        GatewayConnectorNotRestricted = ConnectorNotRestrictedToGatewayIps,
        GatewayEnhancedFilteringGap = EnhancedFilteringMismatch,
        DirectSendNotRestricted = DirectSendEnabled
    }
}
