/*
 * Holds one organization's empty distribution lists from Exchange and Exchange Online, its package
 * owner, and whether and on which day of the week the report goes to the customer and to group
 * managers.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Code.EmptyDistributionListsReport;
public class EmptyDistributionListsReportData
{
    public UserInfo PackageOwner { get; set; }
    public Organization Organization { get; set; }
    /// <summary>
    /// Both lists start empty, so callers can add to them without a null check.
    /// </summary>
    public List<ExchangeEmptyDistributionListModel> ExchangeEmptyDistributionLists { get; set; } = new();
    public List<ExchangeOnlineEmptyDistributionListModel> ExchangeOnlineEmptyDistributionLists { get; set; } = new();
    public bool SendReportToCustomer { get; set; }
    public string SendReportToCustomerEmail { get; set; }
    public int SendReportToCustomerAtDayOfWeek { get; set; }
    public bool SendReportToGroupManager { get; set; }
    public int SendReportToGroupManagerAtDayOfWeek { get; set; }
}
