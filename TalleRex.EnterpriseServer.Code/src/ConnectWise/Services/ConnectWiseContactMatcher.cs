using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

/// <summary>
/// Shared ConnectWise contact-lookup ranking. Candidates are ranked with active contacts first,
/// then first name + last name matches, then contacts of the requested contact type, then
/// default-email contacts, then the oldest Id. Contacts whose record has been retired — renamed
/// with a "(DUPLICATE …)" marker and/or assigned the retired contact-type label (default
/// "Duplicate") — are never returned as a match; they are surfaced to callers separately so they
/// can be reported explicitly instead of silently reused.
/// </summary>
public class ConnectWiseContactMatchCandidate
{
	public ConnectWiseApiCompanyContact Contact { get; set; }
	public bool IsEmailDefault { get; set; }
}

public class ConnectWiseContactMatchCriteria
{
	public string FirstName { get; set; }
	public string LastName { get; set; }
	public string ContactTypeName { get; set; }
	public string RetiredContactTypeName { get; set; }
}

public class ConnectWiseContactMatch
{
	/// <summary>
	/// All candidates left after retired contacts were removed, sorted by match preference
	/// (active first, then name match, contact type, default email, oldest Id).
	/// </summary>
	public List<ConnectWiseApiCompanyContact> Candidates { get; set; } = new();

	/// <summary>
	/// Highest-ranked candidate. <c>null</c> when no candidate remains after retired contacts
	/// were removed.
	/// </summary>
	public ConnectWiseApiCompanyContact Contact { get; set; }

	/// <summary>
	/// Number of active contacts among <see cref="Candidates"/>.
	/// </summary>
	public int ActiveCount => Candidates.Count(x => !x.Inactive);

	/// <summary>
	/// Contacts excluded by <see cref="ConnectWiseContactMatcher.IsRetired"/>
	/// (surfaced to callers so the skip can be reported explicitly).
	/// </summary>
	public List<ConnectWiseApiCompanyContact> RetiredSkipped { get; set; } = new();
}

public static class ConnectWiseContactMatcher
{
	/// <summary>
	/// The contact-type label that marks a retired contact, used when no retired-type name is configured.
	/// </summary>
	public const string DefaultRetiredContactTypeName = "Duplicate";

	/// <summary>
	/// The marker found in the name of a contact whose record has been retired as a duplicate.
	/// </summary>
	public const string RetiredContactNameMarker = "(DUPLICATE";

	/// <summary>
	/// Ranks the candidates against the criteria, setting retired contacts aside.
	/// </summary>
	public static ConnectWiseContactMatch Match(IEnumerable<ConnectWiseContactMatchCandidate> candidates, ConnectWiseContactMatchCriteria criteria)
	{
		// Null criteria still rank: no name or type match scores, and the default retired type
		// applies.
		criteria ??= new ConnectWiseContactMatchCriteria();
		var retiredTypeName = string.IsNullOrWhiteSpace(criteria.RetiredContactTypeName)
			? DefaultRetiredContactTypeName : criteria.RetiredContactTypeName;

		var result = new ConnectWiseContactMatch();
		var usable = new List<ConnectWiseContactMatchCandidate>();
		// Null input is treated as empty, and candidates without a contact are dropped without
		// being reported.
		foreach (var candidate in candidates ?? Enumerable.Empty<ConnectWiseContactMatchCandidate>())
		{
			if (candidate?.Contact == null)
				continue;
			// Retired contacts go only to RetiredSkipped and can never become Contact, even when
			// they are the only candidates.
			if (IsRetired(candidate.Contact, retiredTypeName))
				result.RetiredSkipped.Add(candidate.Contact);
			else
				usable.Add(candidate);
		}

		// OrderBy on a bool puts false first, so active contacts lead. Each ThenByDescending puts
		// true first. The final Id sort makes ties deterministic, favouring the oldest record.
		result.Candidates = usable
			.OrderBy(x => x.Contact.Inactive)
			.ThenByDescending(x => NameMatches(x.Contact, criteria))
			.ThenByDescending(x => HasType(x.Contact, criteria.ContactTypeName))
			.ThenByDescending(x => x.IsEmailDefault)
			.ThenBy(x => x.Contact.Id)
			.Select(x => x.Contact)
			.ToList();
		// Null when every candidate was retired or the input was empty.
		result.Contact = result.Candidates.FirstOrDefault();
		return result;
	}

	/// <summary>
	/// Whether a contact's record has been retired — either carrying the retired-duplicate marker
	/// in its name, or assigned the retired contact-type label (<paramref name="retiredContactTypeName"/>,
	/// default <see cref="DefaultRetiredContactTypeName"/>).
	/// </summary>
	public static bool IsRetired(ConnectWiseApiCompanyContact contact, string retiredContactTypeName)
	{
		if (contact == null)
			return false;
		// The name marker is checked before the type, so a renamed contact counts as retired
		// whatever its types are.
		if (ContainsMarker(contact.FirstName) || ContainsMarker(contact.LastName))
			return true;
		// Repeats the default so this public method behaves the same when called directly, outside
		// Match.
		var typeName = string.IsNullOrWhiteSpace(retiredContactTypeName)
			? DefaultRetiredContactTypeName : retiredContactTypeName;
		return HasType(contact, typeName);
	}

	/// <summary>
	/// Whether a contact matches the criteria's first name + last name. An empty last-name
	/// criterion only matches an empty (or absent) last name.
	/// </summary>
	public static bool NameMatches(ConnectWiseApiCompanyContact contact, ConnectWiseContactMatchCriteria criteria)
	{
		// A blank first-name criterion never matches, so an empty first name cannot rank contacts
		// with empty names ahead of others.
		if (contact == null || criteria == null || string.IsNullOrWhiteSpace(criteria.FirstName))
			return false;
		// An empty last-name criterion matches only an empty or null last name, because SameText
		// maps null to empty.
		return SameText(contact.FirstName, criteria.FirstName)
			&& SameText(contact.LastName, criteria.LastName);
	}

	private static bool HasType(ConnectWiseApiCompanyContact contact, string typeName)
	{
		// A blank type name never matches, so an unset ContactTypeName has no effect on ranking.
		if (string.IsNullOrWhiteSpace(typeName) || contact?.Types is null)
			return false;
		return contact.Types.Any(x => SameText(x?.Name, typeName));
	}

	private static bool ContainsMarker(string value)
	{
		// Substring match, so "Smith (DUPLICATE 2)" and "(duplicate)" are both retired.
		return !string.IsNullOrEmpty(value)
			&& value.IndexOf(RetiredContactNameMarker, StringComparison.OrdinalIgnoreCase) >= 0;
	}

	private static bool SameText(string a, string b)
	{
		// Trims and maps null to empty on both sides, so " Ann " equals "ann" and null equals "".
		return string.Equals(a?.Trim() ?? string.Empty, b?.Trim() ?? string.Empty, StringComparison.OrdinalIgnoreCase);
	}
}
