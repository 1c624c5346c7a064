/*
 * A sealed data holder for a score, a response rate, rated and total review counts, and an error
 * message.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public sealed class ConnectWiseSmileBackData
{
    public double Score { get; set; }

    public double ResponseRate { get; set; }

    public int RatedReviewsCount { get; set; }

    public int TotalReviewsCount { get; set; }

    public string ErrorMessage { get; set; }
}
