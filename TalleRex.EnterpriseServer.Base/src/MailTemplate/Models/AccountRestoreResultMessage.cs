/*
 * Carries the fields of an account restore result message: which account, which organization, who
 * restored it, the status and details, and a link to the account.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class AccountRestoreResultMessage : StatementModel
{
    public string RestoredAccountDisplayName { get; set; }
    public string OrganizationName { get; set; }
	public string RestoredByUserDisplayName { get; set; }
	public string RestoredStatus { get; set; }
	public string RestoredResultDetails { get; set; }
    public string LinkToRestoredAccountDetails { get; set; }
}
