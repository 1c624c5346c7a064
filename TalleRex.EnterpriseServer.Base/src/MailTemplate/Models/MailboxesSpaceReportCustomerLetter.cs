/*
 * Letter model that adds only an organization name to StatementModel.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class MailboxesSpaceReportCustomerLetter : StatementModel
{
    public string OrganizationName { get; set; }
}
