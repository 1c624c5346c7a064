using System;

namespace TalleRex.EnterpriseServer.Base.ObjectAuditLog
{
	/// <summary>
	/// Plain data holder for one audit entry in a list; it holds no content.
	/// </summary>
	public class ObjectAuditLogGridRow
	{
		public long Id { get; set; }
		public int ActorId { get; set; }
		public string ActorName { get; set; }
		public string Message { get; set; }
		public DateTime CreateDateUtc { get; set; }
		public bool HasDetails { get; set; }
		public bool IsScheduler { get; set; }
		public string Source { get; set; }
		/// <summary>Set by ObjectAuditLogController: the record can show changes; its content could be decrypted.</summary>
		public bool HasChanges { get; set; }
		public bool ContentType { get; set; }
		public int ActionTypeId { get; set; }
		/// <summary>The organization (service item) of the object, when it has one.</summary>
		public int? OrganizationId { get; set; }
		public string OrganizationName { get; set; }
	}
}
