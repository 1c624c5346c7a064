/*
 * One cost figure with its currency, the group value and dimension it belongs to, and an optional
 * usage date.
 */
using System;
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;

[Serializable]
public class AzureCostRow
{
    public decimal Cost { get; set; }
    public string Currency { get; set; }
    public string GroupValue { get; set; }
    public string GroupDimension { get; set; }
    public DateTime? UsageDate { get; set; }
}
