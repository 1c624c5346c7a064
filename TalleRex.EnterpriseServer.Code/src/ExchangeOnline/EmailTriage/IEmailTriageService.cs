/*
 * Declares four read operations: a message trace search bounded by an optional UTC window and a
 * message cap, a quarantine search, and header and preview retrieval for one quarantined message.
 */
using TalleRex.EnterpriseServer.Base.EmailTriage;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	public interface IEmailTriageService
	{
		MessageTraceResult GetMessageTrace(int orgItemId, string sender, string recipient, string messageId, string messageTraceId, DateTime? startUtc, DateTime? endUtc, int maxMessages);
		QuarantineSearchResult SearchQuarantineMessages(int orgItemId, string recipient, string sender, string messageId, DateTime? sinceUtc, string quarantineType);
		/// <summary>
		/// Header and preview both locate the quarantined message by identity plus recipient.
		/// </summary>
		QuarantineHeaderResult GetQuarantineMessageHeader(int orgItemId, string identity, string recipient);
		QuarantinePreviewResult GetQuarantineMessagePreview(int orgItemId, string identity, string recipient);
	}
}
