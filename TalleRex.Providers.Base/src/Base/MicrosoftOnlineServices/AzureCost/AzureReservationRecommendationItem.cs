/*
 * Carries one reservation purchase recommendation: scope, SKU, term and location, the suggested
 * quantity, costs with and without reserved instances, net savings, currency, look-back period and
 * an optional first usage date.
 */
using System;
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;

[Serializable]
public class AzureReservationRecommendationItem
{
    public string Scope { get; set; }
    public string SkuName { get; set; }
    public string Term { get; set; }
    public decimal RecommendedQuantity { get; set; }
    public decimal NetSavings { get; set; }
    public decimal CostWithNoReservedInstances { get; set; }
    public decimal TotalCostWithReservedInstances { get; set; }
    public string LookBackPeriod { get; set; }
    public string Currency { get; set; }
    public string Location { get; set; }
    public DateTime? FirstUsageDate { get; set; }
}
