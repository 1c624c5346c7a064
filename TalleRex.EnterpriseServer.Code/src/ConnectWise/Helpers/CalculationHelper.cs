/*
 * Turns a list of ticket index records into SLA figures: the average of a per-ticket value chosen
 * by the caller, and the share of tickets whose SlaScore equals exactly 1, as a percentage or a
 * rounded whole number. Null or empty input gives 0.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;

public static class CalculationHelper
{
    public const int SlaCompliancePrecision = 1;

    public static double CalculateSlaScore(IList<TicketIndex>? tickets, Func<TicketIndex, double?> func)
    {
        var items = tickets?.Select(func).Where(x => x != null).Select(x => x!.Value).ToList();

        if (!(items?.Count > 0))
        {
            return 0d;
        }

        // Null results from the selector are dropped before counting, so values 1, 0.5 and null
        // average to (1 + 0.5) / 2 = 0.75.
        var avg = Math.Round(items.Sum() / items.Count, 2);

        return avg;
    }

    public static decimal CalculateSlaCompliancePercentage(IList<TicketIndex>? tickets)
    {
        if (tickets == null || !tickets.Any())
        {
            return 0;
        }

        var compliantTicketCount = tickets.Count(x => x.SlaScore == 1);
        var percentage = compliantTicketCount / (decimal)tickets.Count;

        return percentage * 100;
    }

    public static int CalculateSlaComplianceScore(IList<TicketIndex>? tickets)
    {
        var percentage = CalculateSlaCompliancePercentage(tickets);

        return Convert.ToInt32(Math.Round(percentage, 0));
    }
}
