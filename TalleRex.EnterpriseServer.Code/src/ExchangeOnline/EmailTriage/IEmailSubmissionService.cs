/*
 * Declares one guarded submission of a message, located by mailbox and internet message id, with a
 * verdict string.
 */
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	public interface IEmailSubmissionService
	{
		GuardedActionResult Submit(int orgItemId, string mailbox, string internetMessageId, string verdict, IGuardedActionContext context);
	}
}
