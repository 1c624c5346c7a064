/*
 * Declares three containment actions on one user, each keyed by organization item id and user
 * principal name and returning a GuardedActionResult. Only DisableAccount is asynchronous and
 * takes an optional ticket id.
 */
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	public interface ICompromisedUserContainmentService
	{
		Task<GuardedActionResult> DisableAccount(int orgItemId, string userPrincipalName, int? ticketId, IGuardedActionContext context);
		GuardedActionResult RevokeSessions(int orgItemId, string userPrincipalName, IGuardedActionContext context);
		GuardedActionResult ResetPassword(int orgItemId, string userPrincipalName, IGuardedActionContext context);
	}
}
