/*
 * Holds one audit log entry. Its fixed top-level fields are strings or a timestamp, and the full
 * record body is kept in AuditData.
 */
using Newtonsoft.Json.Linq;
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;

public class AuditLogRecord
{
	public string Id { get; set; }

	public DateTimeOffset CreatedDateTime { get; set; }

	public string AuditLogRecordType { get; set; }

	public string Operation { get; set; }

	public string OrganizationId { get; set; }

	public string UserType { get; set; }

	public string UserId { get; set; }

	public string Service { get; set; }

	public string ObjectId { get; set; }

	public string UserPrincipalName { get; set; }

	public string ClientIp { get; set; }

	public string[] AdministrativeUnits { get; set; }

	/// <summary>
	/// Kept as a JObject, so a payload of any shape is held without needing its own typed class.
	/// </summary>
	public JObject AuditData { get; set; }
}
