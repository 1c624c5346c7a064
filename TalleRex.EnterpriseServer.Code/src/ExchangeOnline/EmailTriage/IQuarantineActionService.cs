/*
 * Declares guarded release and delete of a quarantined message by identity. On release, two flags
 * choose whether to also report a false positive and allow the sender.
 */
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	public interface IQuarantineActionService
	{
		GuardedActionResult Release(int orgItemId, string identity, bool reportFalsePositive, bool allowSender, IGuardedActionContext context);
		GuardedActionResult Delete(int orgItemId, string identity, IGuardedActionContext context);
	}
}
