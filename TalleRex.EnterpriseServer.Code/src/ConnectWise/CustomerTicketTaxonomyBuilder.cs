using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

/// <summary>
/// Resolves the ConnectWise service board status taxonomy (new / in progress / scheduled /
/// waiting / closed / critical priorities) from the system settings.
/// </summary>
/// <remarks>
/// Each taxonomy bucket is stored as a pipe-delimited list, so no single literal status name
/// has to be hard-coded against a particular ConnectWise tenant.
/// </remarks>
internal static class CustomerTicketTaxonomyBuilder
{
	/// <summary>
	/// Reads the ConnectWise status taxonomy from the system settings.
	/// </summary>
	public static Base.ConnectWise.Api.ConnectWiseApiCustomerTicketTaxonomy Build(
		Base.System.SystemSettings settings)
	{
		return new Base.ConnectWise.Api.ConnectWiseApiCustomerTicketTaxonomy
		{
			New = Resolve(settings, "WebdavCwBucketNew"),
			InProgress = Resolve(settings, "WebdavCwBucketOpen"),
			Scheduled = Resolve(settings, "WebdavCwBucketScheduled"),
			Waiting = Resolve(settings, "WebdavCwBucketWaiting"),
			Closed = Resolve(settings, "WebdavCwBucketClosed"),
			CriticalPriorities = Resolve(settings, "WebdavCwCriticalPriorities"),
		};
	}

	/// <summary>
	/// Example: " New | new|Assigned||" gives ["New", "Assigned"]; the first spelling of a
	/// case-insensitive duplicate is kept.
	/// </summary>
	private static List<string> Resolve(Base.System.SystemSettings settings, string key)
	{
		// A null settings object or a missing key both yield an empty bucket instead of throwing.
		var raw = settings?[key];
		// Blank or whitespace-only settings mean an empty list, not a list holding one empty
		// status.
		if (string.IsNullOrWhiteSpace(raw))
			return new List<string>();
		// Bucket values are pipe-delimited lists; split, trim, drop empties and de-dupe case-insensitively.
		return raw.Split('|', StringSplitOptions.RemoveEmptyEntries)
			.Select(v => v.Trim())
			.Where(v => v.Length > 0)
			.Distinct(StringComparer.OrdinalIgnoreCase)
			.ToList();
	}
}
