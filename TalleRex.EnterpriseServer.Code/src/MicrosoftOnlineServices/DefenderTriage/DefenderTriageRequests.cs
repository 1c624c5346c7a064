using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderTriage;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.DefenderTriage;

/// <summary>Builds and validates the paths the read-only Defender triage calls ask Microsoft for.
/// Everything a caller can type lands in one of these controlled shapes:
/// <list type="bullet">
///   <item>closed vocabularies (<c>Pick</c>) for states, severities, sources and the like,</item>
///   <item>identifiers checked against a restricted character set (<c>Id</c>),</item>
///   <item>a SHA-1 or SHA-256 as 40 or 64 hex characters (<c>Hash</c>),</item>
///   <item>an IP as an IP, rendered back from <see cref="IPAddress"/> rather than pasted (<c>Ip</c>),</item>
///   <item>datetimes as UTC values rendered in the invariant culture (<c>AddDate</c>),</item>
///   <item>page sizes clamped to a maximum and a look-back clamped to 720 hours.</item>
/// </list>
///
/// <see cref="GraphCursor(string, int, string?)"/> carries Microsoft's next-page URI back as an opaque cursor and
/// <see cref="GraphPathFromCursor"/> only honours it while it is still an allowed Graph read path.
/// Skip pagination for the endpoints without a next-page URI is carried as an opaque cursor too.</summary>
public static class DefenderTriageRequests
{
	/// <summary>Page sizes the tools default to, and ceilings.</summary>
	public const int DefaultPageSize = 25;
	public const int MaxPageSize = 100;
	public const int MaxIncidentPageSize = 50;

	public const int MaxLookBackHours = 720;
	public const int DefaultLookBackHours = 720;

	/// <summary>Microsoft only maps an IP to a device within the last 30 days, so a timestamp further
	/// back than that is refused here rather than sent only to come back empty.</summary>
	public const int FindByIpMaxAgeDays = 30;

	public static readonly string[] IncidentStatuses = { "active", "inProgress", "awaitingAction", "resolved", "redirected" };
	public static readonly string[] AlertStatuses = { "new", "inProgress", "resolved" };
	public static readonly string[] Severities = { "unknown", "informational", "low", "medium", "high" };
	public static readonly string[] Classifications =
	{
		"unknown", "falsePositive", "truePositive", "informationalExpectedActivity",
	};
	public static readonly string[] ServiceSources =
	{
		"microsoftDefenderForEndpoint", "microsoftDefenderForIdentity", "microsoftDefenderForCloudApps",
		"microsoftDefenderForOffice365", "microsoft365Defender", "azureAdIdentityProtection",
		"microsoftAppGovernance", "dataLossPrevention", "microsoftDefenderForCloud", "microsoftSentinel",
		"microsoftInsiderRiskManagement",
	};
	public static readonly string[] InvestigationStates =
	{
		"Unknown", "Terminated", "SuccessfullyRemediated", "Benign", "Failed", "PartiallyRemediated",
		"Running", "PendingApproval", "PendingResource", "PartiallyInvestigated", "TerminatedByUser",
		"TerminatedBySystem", "Queued", "InnerFailure", "PreexistingAlert", "UnsupportedOs",
		"UnsupportedAlertType", "SuppressedAlert",
	};
	public static readonly string[] RemediationStatuses = { "Active", "Completed" };
	public static readonly string[] IndicatorTypes =
	{
		"FileSha1", "FileSha256", "FileMd5", "CertificateThumbprint", "IpAddress", "DomainName", "Url",
	};
	public static readonly string[] IndicatorActions = { "Allowed", "Audit", "Warn", "Block", "BlockAndRemediate", "Alert", "AlertAndBlock" };
	public static readonly string[] IndicatorSeverities = { "Informational", "Low", "Medium", "High" };

	/// <summary>Letters, digits, dashes, colons and underscores; anything else is refused rather than
	/// guessed at, because it is spliced into a path.</summary>
	private static readonly Regex IdPattern = new("^[A-Za-z0-9_:\\-]{1,200}$", RegexOptions.CultureInvariant);
	private static readonly Regex MachineIdPattern = new("^[A-Fa-f0-9]{40}$", RegexOptions.CultureInvariant);
	private static readonly Regex HashPattern = new("^([A-Fa-f0-9]{40}|[A-Fa-f0-9]{64})$", RegexOptions.CultureInvariant);
	private static readonly Regex DottedQuadPattern = new(@"^[0-9]{1,3}(\.[0-9]{1,3}){3}$", RegexOptions.CultureInvariant);
	private static readonly Regex ComputerNamePattern = new("^[A-Za-z0-9][A-Za-z0-9.\\-_]{0,254}$", RegexOptions.CultureInvariant);

	public static string IncidentList(
		string? status, string? severity, string? assignedTo, string? classification,
		DateTime? createdAfter, DateTime? createdBefore, DateTime? updatedAfter, int? top)
	{
		// Every filter that is present is joined with "and", and absent ones add nothing.
		var filters = new List<string>();
		AddEquals(filters, "status", Pick(status, IncidentStatuses, "status"));
		AddEquals(filters, "severity", Pick(severity, Severities, "severity"));
		AddEquals(filters, "classification", Pick(classification, Classifications, "classification"));
		AddEquals(filters, "assignedTo", Text(assignedTo, "assignedTo", 320));
		AddDate(filters, "createdDateTime", "ge", createdAfter);
		AddDate(filters, "createdDateTime", "lt", createdBefore);
		AddDate(filters, "lastUpdateDateTime", "ge", updatedAfter);
		// Incidents have their own, lower page ceiling than alerts.
		return Checked($"security/incidents{Query(filters, PageSize(top, MaxIncidentPageSize))}", graph: true);
	}

	public static string IncidentWithAlerts(string incidentId) =>
		Checked($"security/incidents/{Id(incidentId, "incidentId")}?$expand=alerts", graph: true);

	public static string AlertList(
		string? status, string? severity, string? serviceSource, string? classification,
		DateTime? createdAfter, DateTime? createdBefore, int? top)
	{
		var filters = new List<string>();
		AddEquals(filters, "status", Pick(status, AlertStatuses, "status"));
		AddEquals(filters, "severity", Pick(severity, Severities, "severity"));
		AddEquals(filters, "serviceSource", Pick(serviceSource, ServiceSources, "serviceSource"));
		AddEquals(filters, "classification", Pick(classification, Classifications, "classification"));
		AddDate(filters, "createdDateTime", "ge", createdAfter);
		AddDate(filters, "createdDateTime", "lt", createdBefore);
		return Checked($"security/alerts_v2{Query(filters, PageSize(top, MaxPageSize))}", graph: true);
	}

	/// <summary>One alert by its id rather than the list.</summary>
	public static string Alert(string alertId) =>
		Checked($"security/alerts_v2/{Id(alertId, "alertId")}", graph: true);

	/// <summary>Filters alerts already fetched into the summary shape, with the same vocabularies the
	/// list call accepts.</summary>
	public static List<DefenderAlertSummary> FilterAlerts(
		List<DefenderAlertSummary> alerts, string? status, string? severity, string? serviceSource,
		string? classification, DateTime? createdAfter, DateTime? createdBefore)
	{
		var wantedStatus = Pick(status, AlertStatuses, "status");
		var wantedSeverity = Pick(severity, Severities, "severity");
		var wantedSource = Pick(serviceSource, ServiceSources, "serviceSource");
		var wantedClassification = Pick(classification, Classifications, "classification");
		// Vocabulary checks run before filtering, so an unknown value throws even when the list is
		// empty.
		return alerts.Where(a =>
				(wantedStatus is null || string.Equals(a.Status, wantedStatus, StringComparison.OrdinalIgnoreCase)) &&
				(wantedSeverity is null || string.Equals(a.Severity, wantedSeverity, StringComparison.OrdinalIgnoreCase)) &&
				(wantedSource is null || string.Equals(a.ServiceSource, wantedSource, StringComparison.OrdinalIgnoreCase)) &&
				(wantedClassification is null || string.Equals(a.Classification, wantedClassification, StringComparison.OrdinalIgnoreCase)) &&
				(!createdAfter.HasValue || a.CreatedUtc >= AsUtc(createdAfter.Value)) &&
				(!createdBefore.HasValue || (a.CreatedUtc is not null && a.CreatedUtc < AsUtc(createdBefore.Value))))
			.ToList();
	}

	public static string InvestigationList(
		string? state, string? machineId, string? triggeringAlertId,
		DateTime? startedAfter, DateTime? startedBefore, int pageSize, int skip)
	{
		var filters = new List<string>();
		AddEquals(filters, "state", Pick(state, InvestigationStates, "state"));
		AddEquals(filters, "machineId", MachineId(machineId, "machineId", required: false));
		AddEquals(filters, "triggeringAlertId", OptionalId(triggeringAlertId, "triggeringAlertId"));
		AddDate(filters, "startTime", "ge", startedAfter);
		AddDate(filters, "startTime", "lt", startedBefore);
		// These endpoint lists use the caller's pageSize directly, with no clamping here.
		return Checked($"investigations{Query(filters, pageSize, skip)}", graph: false);
	}

	public static string Investigation(string investigationId) =>
		Checked($"investigations/{Id(investigationId, "investigationId")}", graph: false);

	public static string RemediationActivityList(string? status, DateTime? createdAfter, DateTime? createdBefore, int pageSize, int skip)
	{
		var filters = new List<string>();
		AddEquals(filters, "status", Pick(status, RemediationStatuses, "status"));
		AddDate(filters, "createdOn", "ge", createdAfter);
		AddDate(filters, "createdOn", "lt", createdBefore);
		return Checked($"remediationTasks{Query(filters, pageSize, skip)}", graph: false);
	}

	public static string IndicatorList(
		string? indicatorType, string? indicatorValue, string? action, string? severity,
		string? title, DateTime? createdAfter, DateTime? createdBefore, int pageSize, int skip)
	{
		var filters = new List<string>();
		AddEquals(filters, "indicatorType", Pick(indicatorType, IndicatorTypes, "indicatorType"));
		AddEquals(filters, "indicatorValue", Text(indicatorValue, "indicatorValue", 2048));
		AddEquals(filters, "action", Pick(action, IndicatorActions, "action"));
		AddEquals(filters, "severity", Pick(severity, IndicatorSeverities, "severity"));
		AddEquals(filters, "title", Text(title, "title", 500));
		AddDate(filters, "creationTimeDateTimeUtc", "ge", createdAfter);
		AddDate(filters, "creationTimeDateTimeUtc", "lt", createdBefore);
		return Checked($"indicators{Query(filters, pageSize, skip)}", graph: false);
	}

	public static string File(string hash) =>
		Checked($"files/{Hash(hash)}", graph: false);

	public static string FileStatistics(string hash, int lookBackHours) =>
		Checked($"files/{Hash(hash)}/stats?lookBackHours={lookBackHours.ToString(CultureInfo.InvariantCulture)}", graph: false);

	public static string IpStatistics(string ipAddress, int lookBackHours) =>
		Checked($"ips/{Ip(ipAddress)}/stats?lookBackHours={lookBackHours.ToString(CultureInfo.InvariantCulture)}", graph: false);

	/// <summary>Maps an IP to a Defender device id on one of the last 30 days. Fails rather than
	/// clamps a timestamp Microsoft could not answer for, so the caller learns why instead of
	/// seeing an empty result it would read as "not seen".</summary>
	public static string FindMachinesByIp(string ipAddress, DateTime timestampUtc, DateTime nowUtc)
	{
		var timestamp = AsUtc(timestampUtc);
		// Up to 15 minutes past nowUtc is still accepted, so only a timestamp beyond that counts
		// as future. nowUtc is compared as given and is not passed through AsUtc.
		if (timestamp > nowUtc.AddMinutes(15))
		{
			throw DefenderTriageErrors.Invalid($"The timestamp is in the future.", "timestampUtc");
		}
		// A timestamp exactly 30 days before nowUtc is still accepted; anything earlier is
		// refused.
		if (timestamp < nowUtc.AddDays(-FindByIpMaxAgeDays))
		{
			throw DefenderTriageErrors.Invalid(
				$"Microsoft can only find a device by IP within the last {FindByIpMaxAgeDays} days; " +
				"use an Advanced Hunting query on DeviceNetworkInfo for older times.", "timestampUtc");
		}
		// The timestamp is sent whole-second and in UTC with a literal Z. Sub-second precision is
		// dropped, so 10:00:00.900 is sent as 10:00:00.
		var path = $"machines/findbyip(ip='{Ip(ipAddress)}',timestamp={timestamp.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)})";
		return Checked(path, graph: false);
	}

	/// <summary>Finds a device by its Defender id, its Entra device id or its computer name. Computer
	/// name matching is a prefix match.</summary>
	public static string MachineLookup(string machine)
	{
		if (string.IsNullOrWhiteSpace(machine))
		{
			throw DefenderTriageErrors.Invalid("Give a Defender device id, an Entra device id or a computer name.", "machine");
		}
		var value = machine.Trim();
		string filter;
		// The order matters: a 40-hex value is always taken as a Defender id, never as a computer
		// name, even though ComputerNamePattern would also match it.
		if (MachineIdPattern.IsMatch(value))
		{
			filter = Eq("id", value.ToLowerInvariant());
		}
		else if (Guid.TryParse(value, out var aadId))
		{
			// The "D" format gives the canonical hyphenated lowercase form, whatever braces or
			// casing the caller used.
			filter = Eq("aadDeviceId", aadId.ToString("D"));
		}
		else if (ComputerNamePattern.IsMatch(value))
		{
			// ComputerNamePattern already excludes quotes, so the quote doubling never changes
			// anything here. A name such as "WS01" becomes startswith(computerDnsName,'ws01').
			filter = $"startswith(computerDnsName,'{value.ToLowerInvariant().Replace("'", "''")}')";
		}
		else
		{
			throw DefenderTriageErrors.Invalid("That is not a Defender device id, an Entra device id or a computer name.", "machine");
		}
		// At most 10 machines come back, since a prefix match can hit many.
		return Checked($"machines{Query([filter], 10)}", graph: false);
	}

	/// <summary>
	/// Zero, a negative or a missing top gives the default, capped by max. For example, with max
	/// 50: null gives 25, 80 gives 50 and 10 gives 10.
	/// </summary>
	public static int PageSize(int? top, int max) => top is null or <= 0 ? Math.Min(DefaultPageSize, max) : Math.Min(top.Value, max);

	/// <summary>
	/// Null or non-positive gives 720 hours. Anything larger is capped, so 1000 gives 720 and 48
	/// stays 48.
	/// </summary>
	public static int LookBack(int? hours) => hours is null or <= 0 ? DefaultLookBackHours : Math.Min(hours.Value, MaxLookBackHours);

	/// <summary>Microsoft's next-page link, kept only while it is a Graph read path this server would
	/// still accept.</summary>
	public static string? GraphCursor(string list, int itemId, string? nextLink)
	{
		if (string.IsNullOrEmpty(nextLink))
		{
			return null;
		}
		var path = DefenderReadPaths.GraphRelativeFromNextLink(nextLink)
			?? throw new InvalidOperationException("Microsoft returned a next-page link outside the Graph security API; paging stopped.");
		return Encode(new Cursor { List = list, ItemId = itemId, Path = path });
	}

	/// <summary>A Graph cursor, or none. Follows Microsoft's next-page link when there is one;
	/// otherwise, when the request carried an explicit <c>$top</c>, a short page stops and a full
	/// one pages on with <c>$skip</c>.</summary>
	public static string? GraphCursor(string list, int itemId, string requestPath, int returned, string? nextLink)
	{
		if (!string.IsNullOrEmpty(nextLink))
		{
			return GraphCursor(list, itemId, nextLink);
		}
		var top = QueryNumber(requestPath, "$top");
		// With no usable $top there is no way to tell a full page from the last one, so paging
		// stops. For example, $top=25 with 25 returned pages on, while 24 returned stops.
		if (top is null or <= 0 || returned < top)
		{
			return null;
		}
		// For example, with $top=25 and $skip=50, the next path carries $skip=75.
		var skip = QueryNumber(requestPath, "$skip") ?? 0;
		// The rebuilt path is re-checked as a Graph path, and this throws rather than returning a
		// cursor the server would later refuse.
		return Encode(new Cursor { List = list, ItemId = itemId, Path = Checked(WithSkip(requestPath, skip + top.Value), graph: true) });
	}

	private static int? QueryNumber(string path, string option)
	{
		var part = QueryParts(path).FirstOrDefault(p => p.StartsWith(option + "=", StringComparison.Ordinal));
		// NumberStyles.None rejects signs, spaces and separators, so "$top=-5" or "$top= 5" reads
		// as absent. An overflowing value also reads as absent.
		return part is not null && int.TryParse(part[(option.Length + 1)..], NumberStyles.None, CultureInfo.InvariantCulture, out var value)
			? value
			: null;
	}

	/// <summary>The Graph request path with <c>$skip</c> set right after <c>$top</c>, and every other
	/// query option kept as it was.</summary>
	private static string WithSkip(string path, int skip)
	{
		var query = path.IndexOf('?');
		var head = query < 0 ? path : path[..query];
		// Any earlier $skip is removed first, so the result never carries two.
		var parts = QueryParts(path).Where(p => !p.StartsWith("$skip=", StringComparison.Ordinal)).ToList();
		var top = parts.FindIndex(p => p.StartsWith("$top=", StringComparison.Ordinal));
		// When there is no $top, FindIndex returns -1 and $skip goes first instead.
		parts.Insert(top + 1, "$skip=" + skip.ToString(CultureInfo.InvariantCulture));
		return $"{head}?{string.Join("&", parts)}";
	}

	private static string[] QueryParts(string path)
	{
		var query = path?.IndexOf('?') ?? -1;
		// A null path or one without '?' yields no parts. RemoveEmptyEntries drops the empty
		// pieces left by "&&" or a trailing '&'.
		return query < 0 ? [] : path![(query + 1)..].Split('&', StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>Skip pagination cursor for the endpoints that have no next-page URI.
	/// Returns null once a page comes back short.</summary>
	public static string? SkipCursor(string list, int itemId, int returned, int pageSize, int skip)
	{
		// A last page exactly pageSize long still yields a cursor. The following page then comes
		// back short or empty and paging ends there.
		return returned >= pageSize
			? Encode(new Cursor { List = list, ItemId = itemId, Skip = skip + pageSize, PageSize = pageSize })
			: null;
	}

	public static string GraphPathFromCursor(string cursor, string list, int itemId)
	{
		var decoded = Decode(cursor, list, itemId);
		// The Path is checked again here because the cursor is plain Base64 JSON that a caller can
		// edit.
		if (decoded.Path is null || !DefenderReadPaths.IsAllowedGraphPath(decoded.Path!))
		{
			throw InvalidCursor();
		}
		return decoded.Path!;
	}

	public static (int PageSize, int Skip) SkipFromCursor(string cursor, string list, int itemId)
	{
		var decoded = Decode(cursor, list, itemId);
		// Only the decoded values are bounds-checked. A PageSize above MaxPageSize, a negative
		// Skip or a missing field makes the cursor invalid.
		if (decoded.Skip is null || decoded.Skip < 0 || decoded.PageSize is null or <= 0 || decoded.PageSize > MaxPageSize)
		{
			throw InvalidCursor();
		}
		return (decoded.PageSize!.Value, decoded.Skip!.Value);
	}

	/// <summary>
	/// The JSON is encoded as Base64, which keeps it opaque but not sealed. The checks on decode
	/// are what hold it to its list and item.
	/// </summary>
	private static string Encode(Cursor cursor) => Convert.ToBase64String(Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(cursor)));

	private static Cursor Decode(string cursor, string list, int itemId)
	{
		Cursor? decoded;
		try
		{
			decoded = Newtonsoft.Json.JsonConvert.DeserializeObject<Cursor>(Encoding.UTF8.GetString(Convert.FromBase64String(cursor)));
		}
		catch (Exception ex) when (ex is FormatException or Newtonsoft.Json.JsonException or ArgumentException)
		{
			throw InvalidCursor();
		}
		// A cursor is bound to the list name and item id it was made for. Presenting it to another
		// list or item is refused.
		if (decoded is null || decoded.List != list || decoded.ItemId != itemId)
		{
			throw InvalidCursor();
		}
		return decoded;
	}

	private static ArgumentException InvalidCursor() =>
		DefenderTriageErrors.Invalid("The cursor is not valid for this list; start again without a cursor.", "cursor");

	/// <summary>Returns the caller's value matched (case-insensitively) against the allowed set, or throws
	/// with the set listed. No value means no filter. Unknown values are refused rather than passed
	/// through so nothing outside this vocabulary ever reaches an OData filter.</summary>
	public static string? Pick(string? value, string[] allowed, string parameter)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			return null;
		}
		// The canonical spelling from the allowed list is returned, not the caller's. For example,
		// "INPROGRESS" becomes "inProgress", which is what the filter expects.
		return allowed.FirstOrDefault(a => a.Equals(value!.Trim(), StringComparison.OrdinalIgnoreCase))
			?? throw DefenderTriageErrors.Invalid($"'{value}' is not a valid {parameter}. Use one of: {string.Join(", ", allowed.Distinct())}.", parameter);
	}

	public static string Id(string value, string parameter)
	{
		// The pattern is tested on the trimmed value, and the trimmed value is what is returned,
		// so surrounding spaces are tolerated.
		if (string.IsNullOrWhiteSpace(value) || !IdPattern.IsMatch(value.Trim()))
		{
			throw DefenderTriageErrors.Invalid($"'{value}' is not a valid {parameter}.", parameter);
		}
		return value.Trim();
	}

	/// <summary>Lowercased.</summary>
	public static string Hash(string value)
	{
		// A null hash reaches the same refusal as a malformed one.
		var trimmed = value?.Trim();
		if (trimmed is null || !HashPattern.IsMatch(trimmed))
		{
			throw DefenderTriageErrors.Invalid("Give a SHA-1 (40 hex characters) or SHA-256 (64 hex characters) file hash; Defender does not look files up by MD5.", "hash");
		}
		return trimmed.ToLowerInvariant();
	}

	/// <summary>Parsed and re-rendered rather than pasted, so what reaches the path is the canonical
	/// text of a valid address and nothing else.</summary>
	public static string Ip(string value)
	{
		var trimmed = value?.Trim();
		// Zone indexes (fe80::1%12) are not valid inside a path segment, so an address carrying one is
		// refused outright rather than parsed.
		if (string.IsNullOrEmpty(trimmed) || trimmed.Contains('%') ||
			((!trimmed.Contains(':') && !DottedQuadPattern.IsMatch(trimmed)) ||
				!IPAddress.TryParse(trimmed, out var parsed)))
		{
			throw DefenderTriageErrors.Invalid($"'{value}' is not a valid IPv4 or IPv6 address.", "ipAddress");
		}
		// The rendered form is canonical. IPv6 is compressed and lowercased, so "FE80:0:0::1"
		// becomes "fe80::1".
		return parsed.ToString();
	}

	private static string? OptionalId(string? value, string parameter) =>
		string.IsNullOrWhiteSpace(value) ? null : Id(value!, parameter);

	private static string? MachineId(string? value, string parameter, bool required)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			// With required set, an empty value throws; otherwise it means no filter.
			return required ? throw DefenderTriageErrors.Invalid($"{parameter} is required.", parameter) : null;
		}
		if (!MachineIdPattern.IsMatch(value!.Trim()))
		{
			throw DefenderTriageErrors.Invalid($"'{value}' is not a Defender device id (40 hex characters).", parameter);
		}
		// Defender ids are lowercased, so the filter matches however the caller cased them.
		return value.Trim().ToLowerInvariant();
	}

	private static string? Text(string? value, string parameter, int maxLength)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			return null;
		}
		var trimmed = value!.Trim();
		// Length is counted after trimming. Control characters are refused at any length, since
		// they would end up inside the filter text.
		if (trimmed.Length > maxLength || trimmed.Any(char.IsControl))
		{
			throw DefenderTriageErrors.Invalid($"{parameter} is too long or contains control characters.", parameter);
		}
		return trimmed;
	}

	private static void AddEquals(List<string> filters, string property, string? value)
	{
		if (value is not null)
		{
			filters.Add(Eq(property, value));
		}
	}

	/// <summary>
	/// Single quotes are doubled, following OData string literal escaping. For example, O'Brien
	/// becomes 'O''Brien'.
	/// </summary>
	private static string Eq(string property, string value) => $"{property} eq '{value.Replace("'", "''")}'";

	private static void AddDate(List<string> filters, string property, string op, DateTime? value)
	{
		if (value is not null)
		{
			// Dates go unquoted as UTC with a literal Z, rendered in the invariant culture so that
			// server locale cannot change the digits or separators.
			filters.Add($"{property} {op} {AsUtc(value.Value).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)}");
		}
	}

	/// <summary>Assumes UTC where the caller supplied no kind, because treating a kindless value as local
	/// would shift the window by the server's own offset without telling anyone.</summary>
	public static DateTime AsUtc(DateTime value) => value.Kind switch
	{
		DateTimeKind.Utc => value,
		DateTimeKind.Local => value.ToUniversalTime(),
		_ => DateTime.SpecifyKind(value, DateTimeKind.Utc),
	};

	private static string Query(List<string> filters, int top, int? skip = null)
	{
		// $top always comes first. WithSkip places $skip right after it, keeping the same order on
		// later pages.
		var parts = new List<string> { "$top=" + top.ToString(CultureInfo.InvariantCulture) };
		// A zero or missing skip is left out of the path.
		if (skip is > 0)
		{
			parts.Add("$skip=" + skip.Value.ToString(CultureInfo.InvariantCulture));
		}
		if (filters.Count > 0)
		{
			// The whole filter is escaped as one query value, so spaces, quotes and colons inside
			// it cannot split the query.
			parts.Add("$filter=" + Uri.EscapeDataString(string.Join(" and ", filters)));
		}
		return "?" + string.Join("&", parts);
	}

	/// <summary>Throws rather than letting a malformed path reach the provider, where the refusal would
	/// surface as a confusing tool failure pointing at the caller's arguments instead of at this code.</summary>
	private static string Checked(string path, bool graph)
	{
		var allowed = graph ? DefenderReadPaths.IsAllowedGraphPath(path) : DefenderReadPaths.IsAllowedEndpointPath(path);
		if (!allowed)
		{
			throw new InvalidOperationException($"Built a Defender read path the provider would refuse: '{path}'.");
		}
		return path;
	}

	/// <summary>The opaque continuation carried between calls. It is checked after every decode and a
	/// Graph path is re-validated against the Defender read-path rules before it is used again.</summary>
	private sealed class Cursor
	{
		[Newtonsoft.Json.JsonProperty("l")]
		public string? List { get; set; }

		[Newtonsoft.Json.JsonProperty("o")]
		public int ItemId { get; set; }

		[Newtonsoft.Json.JsonProperty("p", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string? Path { get; set; }

		[Newtonsoft.Json.JsonProperty("s", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int? Skip { get; set; }

		[Newtonsoft.Json.JsonProperty("n", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int? PageSize { get; set; }
	}
}
