/*
 * Flat row type for an opportunities report, holding nullable text fields and one non-nullable
 * close date.
 */
namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.OpportunitiesReport;

public class OpportunitiesReport
{
    public string? Company { get; set; }
    public string? Name { get; set; }
    public string? Notes { get; set; }
    public string? PrimarySalesRep { get; set; }
    public string? Source { get; set; }
    public string? Status { get; set; }
    public string? Stage { get; set; }
    /// <summary>
    /// Not nullable, so a row where it is never set carries DateTimeOffset.MinValue rather than
    /// null.
    /// </summary>
    public DateTimeOffset CloseDate { get; set; }
    public string? Type { get; set; }
    public string? Probability { get; set; }           //Win Probability
}
