using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

// The ConnectWise condition text a portal bucket and search add to a contact's ticket query
// (ConnectWiseController.GetCustomerTicketsPagedAsync / GetCustomerTicketsCountAsync).
internal static class CustomerTicketConditions
{
	/// <summary>
	/// Returns "" for no extra filter, and null when the bucket can match nothing (a known bucket
	/// with no statuses configured), so the caller returns an empty page without calling the API.
	/// Buckets: new, open (in progress), scheduled, waiting, closed, critical (by priority name);
	/// "all", blank or an unknown name filter nothing. The search matches the summary or the ticket
	/// number.
	/// </summary>
	public static string? Build(string? bucket, ConnectWiseApiCustomerTicketTaxonomy? taxonomy, string? search)
	{
		var parts = new List<string>();
		var key = bucket?.Trim().ToLowerInvariant();
		var (field, names) = key switch
		{
			"new" => ("status/name", taxonomy?.New),
			"open" or "inprogress" or "in-progress" => ("status/name", taxonomy?.InProgress),
			"scheduled" => ("status/name", taxonomy?.Scheduled),
			"waiting" => ("status/name", taxonomy?.Waiting),
			"closed" => ("status/name", taxonomy?.Closed),
			"critical" => ("priority/name", taxonomy?.CriticalPriorities),
			_ => (null, null),
		};
		if (field != null)
		{
			var values = (names ?? new List<string>()).Where(n => !string.IsNullOrWhiteSpace(n)).ToList();
			if (values.Count == 0)
				return null;
			parts.Add(field + " in (" + string.Join(",", values.Select(Quote)) + ")");
		}

		var text = search?.Trim();
		if (!string.IsNullOrEmpty(text))
		{
			var condition = "summary contains " + Quote(text);
			if (int.TryParse(text.TrimStart('#'), out var number) && number > 0)
				condition = "(" + condition + " OR id=" + number + ")";
			parts.Add(condition);
		}
		return string.Join(" AND ", parts);
	}

	// ConnectWise condition strings quote with double quotes; a double quote inside is escaped.
	private static string Quote(string value) => "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
}
