/*
 * Holds one spreadsheet row of the report: customer, organization, list and Exchange details, with
 * every column typed as a string.
 */
namespace TalleRex.EnterpriseServer.Code.EmptyDistributionListsReport;
public class EmptyDistributionListsReportDataExcel
{
    public string CustomerUsername { get; set; }
    public string CustomerName { get; set; }
    public string OrganizationName { get; set; }
    public string DisplayName { get; set; }
    public string PrimarySMTPAddress { get; set; }
    public string Managers { get; set; }
    public string AuthorizedSenders { get; set; }
    public string ExternalSendersBlocked { get; set; }
    public string ExchangeName { get; set; }
    public string ManagerAddedAsMember { get; set; }
}
