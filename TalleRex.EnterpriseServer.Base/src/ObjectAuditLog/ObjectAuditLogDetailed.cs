/*
 * Holds one audit entry's detail: previous and current content, message, UTC creation time, actor
 * id and name, scheduler flag and source.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.ObjectAuditLog
{
	public class ObjectAuditLogDetailed
	{
		public string PrevContent { get; set; }
		public string Content { get; set; }
		public string Message { get; set; }
		public DateTime CreateDateUtc { get; set; }
		public int ActorId { get; set; }
		public string ActorName { get; set; }
		public bool IsScheduler { get; set; }
		public string Source { get; set; }
	}
}
