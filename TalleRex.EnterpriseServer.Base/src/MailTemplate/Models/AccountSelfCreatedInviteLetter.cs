/*
 * Holds data for a self-created account's invitation letter: the user record tagged as user, logo
 * and provider title, and a start link, with UserId marked IgnoreStatement.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;
public class AccountSelfCreatedInviteLetter : StatementModel
{
	[IgnoreStatement]
	public int UserId { get; set; }

	[Statement(PropertyName = "user")]
	public UserInfoInternal User { get; set; }

	public string LogoUrl { get; set; }

	public string ProviderTitle { get; set; }

	public string StartUrl { get; set; }
}
