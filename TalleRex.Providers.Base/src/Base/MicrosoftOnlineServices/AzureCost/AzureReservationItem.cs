/*
 * Describes one Azure reservation: order and reservation ids, display and SKU names, term,
 * provisioning state, quantity, applied scope type, location and an optional expiry date.
 */
using System;
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;

[Serializable]
public class AzureReservationItem
{
    public string ReservationOrderId { get; set; }
    public string ReservationId { get; set; }
    public string DisplayName { get; set; }
    public string SkuName { get; set; }
    public string Term { get; set; }
    public string ProvisioningState { get; set; }
    public decimal Quantity { get; set; }
    public string AppliedScopeType { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public string Location { get; set; }
}
