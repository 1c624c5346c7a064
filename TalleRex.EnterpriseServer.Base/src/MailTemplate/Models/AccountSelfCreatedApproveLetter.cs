/*
 * Holds data for a self-created account's approval letter: the user record tagged with statement
 * name user, logo and provider title, and two approval links, with UserId marked IgnoreStatement.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;
public class AccountSelfCreatedApproveLetter : StatementModel
{
	[IgnoreStatement]
	public int UserId { get; set; }

	[Statement(PropertyName = "user")]
	public UserInfoInternal User { get; set; }

	public string LogoUrl { get; set; }

	public string ProviderTitle { get; set; }

	public string ApproveUrl { get; set; }
	public string ApproveFromLetterUrl { get; set; }
}
