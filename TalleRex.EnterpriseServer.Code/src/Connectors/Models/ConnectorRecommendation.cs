/*
 * A mutable record of one licence recommendation for a connector connection: the SKU, the
 * quantity, an optional recoverable monthly cost with its currency, and optional user and account
 * links.
 */
namespace TalleRex.EnterpriseServer.Code.Connectors.Models;

public sealed class ConnectorRecommendation
{
    public string ConnectorKey { get; set; } = string.Empty;

    public int ConnectionId { get; set; }

    public string ConnectionName { get; set; } = string.Empty;

    public ConnectorRecommendationType Type { get; set; }

    public string Sku { get; set; } = string.Empty;

    public string LicenseName { get; set; } = string.Empty;

    public int Quantity { get; set; }

    public decimal? MonthlyCostRecoverable { get; set; }

    public string Currency { get; set; } = "USD";

    public string Detail { get; set; } = string.Empty;

    public string? UserEmail { get; set; }

    public int? CynedexAccountId { get; set; }
}
