/*
 * Counts positive, neutral and negative items for one day. Date starts as an empty string, never
 * null.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public sealed class DailySentimentCount
{
    public string Date { get; set; } = string.Empty; // "MM/dd"

    public int PositiveCount { get; set; }

    public int NeutralCount { get; set; }

    public int NegativeCount { get; set; }
}
