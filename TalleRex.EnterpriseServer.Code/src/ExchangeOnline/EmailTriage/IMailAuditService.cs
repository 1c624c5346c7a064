/*
 * Declares one asynchronous search of mailbox audit operations. fromUtc and toUtc default to null,
 * while the daysBack count and query id are required.
 */
using TalleRex.EnterpriseServer.Base.EmailTriage;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	public interface IMailAuditService
	{
		Task<MailAuditSearchResult> SearchMailOperationsAsync(int orgItemId, string mailbox, string[] operations, int daysBack, string queryId, DateTime? fromUtc = null, DateTime? toUtc = null);
	}
}
