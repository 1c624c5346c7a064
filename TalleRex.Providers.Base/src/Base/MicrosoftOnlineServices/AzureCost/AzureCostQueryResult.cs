/*
 * Holds the outcome of a cost query: the rows, their total and currency, the covered period, the
 * grouping dimension, and truncation and retail-rate flags.
 */
using System;
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;

[Serializable]
public class AzureCostQueryResult
{
    public AzureCostRow[] Rows { get; set; }
    public decimal TotalCost { get; set; }
    public string Currency { get; set; }
    public DateTime PeriodFrom { get; set; }
    public DateTime PeriodTo { get; set; }
    public string GroupDimension { get; set; }
    public bool Truncated { get; set; }
    public bool IsRetailRate { get; set; }
}
