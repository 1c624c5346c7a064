/*
 * Declares a lookup of one analyzed email by network message id and two batch actions, Remediate
 * and Restore, over id arrays. Only Remediate also takes an approval id.
 */
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.GuardedActions;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	public interface IEmailRemediationService
	{
		AnalyzedEmailResult GetAnalyzedEmail(int orgItemId, string networkMessageId);
		GuardedActionResult Remediate(int orgItemId, string[] networkMessageIds, int? approvalId, int? ticketId);
		GuardedActionResult Restore(int orgItemId, string[] networkMessageIds, int? ticketId);
	}
}
