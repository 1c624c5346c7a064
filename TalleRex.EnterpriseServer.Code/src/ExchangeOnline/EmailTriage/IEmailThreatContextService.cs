/*
 * Declares one asynchronous lookup of threat context for a message by network message id.
 */
using TalleRex.EnterpriseServer.Base.EmailTriage;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	public interface IEmailThreatContextService
	{
		Task<EmailThreatContextResult> GetEmailThreatContextAsync(int orgItemId, string networkMessageId);
	}
}
