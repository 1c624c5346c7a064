/*
 * Holds the settings for an audit log search: a start and end time, a status, free text and four
 * string-array filters. It carries no JSON attributes, so code sets its values directly.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;

public class AuditLogQuery
{
	public string Id { get; set; }

	public string DisplayName { get; set; }

	public DateTimeOffset FilterStartDateTime { get; set; }

	public DateTimeOffset FilterEndDateTime { get; set; }

	public string Status { get; set; }

	public string FreeText { get; set; }

	public string[] OperationFilters { get; set; }

	public string[] UserPrincipalNameFilters { get; set; }

	public string[] ObjectIdFilters { get; set; }

	public string[] RecordTypeFilters { get; set; }
}
