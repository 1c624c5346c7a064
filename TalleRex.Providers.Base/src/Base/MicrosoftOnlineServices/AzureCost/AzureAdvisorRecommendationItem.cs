/*
 * Plain property bag for one Azure Advisor recommendation: category, impact, the affected field
 * and value, problem and solution text, and an optional yearly savings amount with its currency.
 */
using System;
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;

[Serializable]
public class AzureAdvisorRecommendationItem
{
    public string Id { get; set; }
    public string Category { get; set; }
    public string Impact { get; set; }
    public string ImpactedValue { get; set; }
    public string ImpactedField { get; set; }
    public string Problem { get; set; }
    public string Solution { get; set; }
    public decimal? AnnualSavingsAmount { get; set; }
    public string SavingsCurrency { get; set; }
    public DateTime? LastUpdated { get; set; }
}
