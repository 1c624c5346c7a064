using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using BaseHostedSolution = TalleRex.Base;
using ProviderBase = TalleRex.Providers.Base;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External;

/// <summary>
/// Flags external domains that may be mistaken for one of the organization's
/// domains: a brand spelled with different letters, different characters left
/// out, a separator, or a letter that sits near the right one on a keyboard.
/// </summary>
public sealed class LookalikeDomainService : ILookalikeDomainService
{
	/// <summary>
	/// 253 is the longest a DNS name can be in text form, without the trailing dot.
	/// </summary>
	private const int MaxDomainLength = 253;

	private readonly BaseHostedSolution.Defer.Defer<IOrganizationController> _organizationController;
	private readonly IPublicSuffixList _publicSuffixList;
	private readonly IDomainRegistrationService _domainRegistration;
	private readonly IDomainMailAuthService _domainMailAuth;
	private readonly ITaskManager _taskManager;

	public LookalikeDomainService(
		BaseHostedSolution.Defer.Defer<IOrganizationController> organizationController,
		IPublicSuffixList publicSuffixList,
		IDomainRegistrationService domainRegistration,
		IDomainMailAuthService domainMailAuth,
		ITaskManager taskManager)
	{
		_taskManager = taskManager;
		_organizationController = organizationController;
		_publicSuffixList = publicSuffixList;
		_domainRegistration = domainRegistration;
		_domainMailAuth = domainMailAuth;
	}

	public async Task<LookalikeDomainResult> CheckLookalikeDomainAsync(
		int orgItemId, string domain)
	{
		// Trimming the root dot and lowering case first keeps "Contoso.com." and "contoso.com" as
		// the same name for every later comparison.
		var host = (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
		if (host.Length > MaxDomainLength)
		{
			// Only the first 64 characters are echoed back, so an oversized input does not inflate
			// the result; the length check above guarantees at least 254 characters, so the slice
			// never runs short.
			return new LookalikeDomainResult
			{
				Domain = host[..64] + "...",
				Notes = { $"A domain name is at most {MaxDomainLength} characters." },
			};
		}

		// Conversion comes after the length check, since an internationalised name grows when
		// punycoded and the limit was judged on the text as given.
		host = ToAscii(host);

		var result = new LookalikeDomainResult { Domain = host };
		// A single label such as "localhost" has no registrable part, so it is refused before the
		// suffix list is consulted.
		if (host.Length == 0 || !host.Contains('.'))
		{
			result.Notes.Add("A fully qualified domain name is required.");
			return result;
		}

		var registrable = _publicSuffixList.GetOrganizationalDomain(host, out _);
		result.RegistrableDomain = registrable;

		// A public suffix is shared by every registrant under it, so a match on
		// it is not a match between two choices of name.
		if (LookalikeDomainRules.Split(registrable) == null || IsPublicSuffix(host))
		{
			result.Notes.Add("The name is a public suffix, not a registrable domain.");
			return result;
		}

		// A failure to read the organization's domains yields an empty list plus a note, so the
		// check still runs against the vendors alone.
		var own = GetOwnRegistrableDomains(orgItemId, result.Notes);

		// A domain the organization owns cannot be one it is impersonating.
		if (own.Contains(registrable, StringComparer.OrdinalIgnoreCase))
		{
			result.Reasons.Add("This is one of the organization's own domains.");
			return result;
		}

		// A trusted vendor shown to a client is not an attack on them either.
		var vendorDomains = TrustedVendorDomains.All;
		if (vendorDomains.Contains(registrable, StringComparer.OrdinalIgnoreCase))
		{
			result.Reasons.Add("This is a trusted vendor's own domain.");
			return result;
		}

		// The organization's own domains are the names it is defending, so a
		// tie with a vendor goes to them.
		var best = own
			.Select(t => LookalikeDomainRules.Compare(host, registrable, t, true))
			.Concat(vendorDomains.Select(t =>
				LookalikeDomainRules.Compare(host, registrable, t, false)))
			.Where(m => m != null)
			.Select(m => m!)
			.OrderByDescending(m => m.Score)
			.ThenByDescending(m => m.IsOrganizationDomain)
			.FirstOrDefault();

		if (best == null)
		{
			result.Reasons.Add(
				"Not similar to the organization's domains or the trusted vendors.");
			return result;
		}

		result.ClosestDomain = best.Target;
		result.ClosestIsOrganizationDomain = best.IsOrganizationDomain;
		result.Reasons.AddRange(best.Signals
			.OrderByDescending(s => s.Score)
			.Select(s => s.Reason));

		// Context is gathered only for a name that matched, so unrelated names never cost a
		// registration or DNS lookup.
		await AddContextAsync(result, registrable, host).ConfigureAwait(false);

		// Risk is set after the context, since it depends on the newness flag that context fills
		// in; it stays null when age is unknown.
		result.RiskLevel = RiskOf(best, result.IsNewlyRegistered);
		return result;
	}

	/// <summary>
	/// Confidence and newness together.
	/// </summary>
	/// <remarks>
	/// An exact look-alike is a warning either way. A near one is the expected
	/// pattern for misspelled mail, so it only escalates when the domain is
	/// also new.
	/// </remarks>
	internal static LookalikeRiskLevel RiskOf(LookalikeMatch best, bool? isNewlyRegistered)
	{
		// Example: score 3 against a vendor is Caution, score 3 against the organization's own
		// domain is Warning, and score 4 or more is Warning either way.
		var level = best.Score >= 4 ||
			best.Score == 3 &&
			best.IsOrganizationDomain
				? LookalikeRiskLevel.Warning
				: LookalikeRiskLevel.Caution;

		// A bought, recent name is the character of a scam, so it rises a level.
		if (isNewlyRegistered == true)
		{
			// Newness replaces the level rather than adding to it: score 3 or more becomes
			// Critical, anything lower becomes Warning.
			level = best.Score >= 3
				? LookalikeRiskLevel.Critical
				: LookalikeRiskLevel.Warning;
		}

		return level;
	}

	/// <summary>
	/// Gathers the age, SPF and MX evidence. Every network failure becomes a
	/// note rather than a failed check, so a lookup that times out does not
	/// hide the name match above.
	/// </summary>
	private async Task AddContextAsync(
		LookalikeDomainResult result, string registrable, string host)
	{
		// Both lookups are started before either is awaited, so they run side by side; neither
		// method throws, so the second await is always reached.
		var ageTask = ReadAgeAsync(registrable);
		var mailTask = ReadMailSetupAsync(registrable);

		var (registration, registrationError) = await ageTask.ConfigureAwait(false);
		var (mailSetup, mailError) = await mailTask.ConfigureAwait(false);

		if (registrationError != null)
		{
			_taskManager.WriteError(registrationError,
				"Look-alike domain check: the registration age could not be read");
			result.Reasons.Add("registration age unknown");
			result.Notes.Add("Domain age unavailable: " + registrationError.Message);
		}
		else if (registration != null)
		{
			result.AgeDays = registration.AgeDays;
			result.IsNewlyRegistered = registration.IsNewlyRegistered;

			if (registration.AgeDays is int days)
			{
				result.Reasons.Add(registration.IsNewlyRegistered == true
					? $"newly registered, {days.ToString(CultureInfo.InvariantCulture)} day(s) ago"
					: $"registered {days.ToString(CultureInfo.InvariantCulture)} day(s) ago");

				// The registration service may report the age of a parent registered domain, and
				// the note keeps that age from being read as the look-alike's own.
				if (!string.IsNullOrEmpty(registration.RegistrableDomain) &&
					!string.Equals(registration.RegistrableDomain, registrable,
						StringComparison.OrdinalIgnoreCase))
				{
					result.Notes.Add(
						$"The registration age is that of {registration.RegistrableDomain}, " +
						$"the registered domain this name sits under; it says nothing " +
						$"about {registrable} itself.");
				}
			}
			else
			{
				result.Reasons.Add("registration age unknown");
			}
		}

		if (mailError != null)
		{
			_taskManager.WriteError(mailError,
				"Look-alike domain check: the SPF and MX records could not be read");
			result.Notes.Add("Mail setup unavailable: " + mailError.Message);
		}
		else if (mailSetup != null)
		{
			// Missing records are only reported once the lookup succeeded, so a failed lookup
			// never reads as "no SPF" or "no MX".
			result.HasSpf = !string.IsNullOrWhiteSpace(mailSetup.Spf?.Record);
			result.HasMx = mailSetup.MxHosts.Count > 0;

			if (result.HasSpf == false)
			{
				result.Reasons.Add("no SPF record");
			}

			if (result.HasMx == false)
			{
				result.Reasons.Add("no MX record");
			}

			if (result.HasSpf == true && result.HasMx == true)
			{
				result.Reasons.Add("set up to send and receive mail");
			}
		}
	}

	private async Task<(DomainRegistrationResult? Result, Exception? Error)>
		ReadAgeAsync(string registrable)
	{
		try
		{
			var result = await _domainRegistration
				.GetDomainRegistrationAsync(registrable)
				.ConfigureAwait(false);
			return (result, null);
		}
		catch (Exception exc)
		{
			return (null, exc);
		}
	}

	private async Task<(DomainMailAuthResult? Result, Exception? Error)>
		ReadMailSetupAsync(string registrable)
	{
		try
		{
			var result = await _domainMailAuth
				.GetSpfAndMxAsync(registrable)
				.ConfigureAwait(false);
			return (result, null);
		}
		catch (Exception exc)
		{
			return (null, exc);
		}
	}

	/// <summary>
	/// Whether the name itself is a public suffix rather than something
	/// registered under one. Such a name is shared by every registrant, so
	/// matching on it is noise however close the match is.
	/// </summary>
	private bool IsPublicSuffix(string host)
	{
		try
		{
			// A name the parser accepts has a registrable part under a suffix; only a rejected
			// name is tested further for being a suffix itself.
			_publicSuffixList.Parse(host);
			return false;
		}
		catch (Exception)
		{
			var registrable = _publicSuffixList.GetOrganizationalDomain(
				host, out var matched);
			// A suffix counts only when the list actually matched a rule and the organizational
			// domain is the whole name.
			return matched &&
				string.Equals(registrable, host, StringComparison.OrdinalIgnoreCase);
		}
	}

	private List<string> GetOwnRegistrableDomains(int orgItemId, List<string> notes)
	{
		try
		{
			var domains = _organizationController.Value.GetOrganizationDomains(orgItemId, false)
				?? new List<ProviderBase.HostedSolution.OrganizationDomainName>();

			return domains
				.Select(d => d.DomainName?.Trim().TrimEnd('.').ToLowerInvariant() ?? string.Empty)
				// "company.onmicrosoft.com" is Microsoft's own suffix, not one to reason about.
				.Where(n => n.Contains('.') &&
					!n.EndsWith(".onmicrosoft.com", StringComparison.Ordinal))
				.Select(n => _publicSuffixList.GetOrganizationalDomain(ToAscii(n), out var _))
				.Where(r => LookalikeDomainRules.Split(r) != null)
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.ToList();
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex,
				"Look-alike domain check: the organization domains could not be read");
			notes.Add("The organization's domains could not be read: " + ex.Message);
			return new List<string>();
		}
	}

	/// <summary>
	/// Converts an internationalised name to its ASCII form, leaving anything
	/// already ASCII and anything malformed alone to be reported on.
	/// </summary>
	private static string ToAscii(string name)
	{
		try
		{
			// A new mapping is created on each call, keeping this static helper free of shared
			// state.
			return new global::System.Globalization.IdnMapping().GetAscii(name);
		}
		catch (ArgumentException)
		{
			return name;
		}
	}
}
