/*
 * Validates operator input, then calls the Exchange Online controller to list, add or delete
 * Tenant Allow/Block List entries for one organization. List normalizes the list type, stops at
 * the read-only tenant guard, and reports any controller failure in its result instead of
 * throwing. BlockAddress, BlockDomain and Allow clean the value, refuse the organization's own or
 * related domains and public suffixes, and pass a bounded expiry to Create; Allow also checks
 * quarantine verdicts first. Create and Remove record the matching entries on the guarded-action
 * context as before-state, then write under list type "Sender". Every refusal throws before the
 * controller is asked to change anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage;
using Nager.PublicSuffix;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	/// <summary>Reads and changes an organization's Exchange Online Tenant Allow/Block List: entries that let Exchange
	/// Online override filtering for Sender, Domain/URL, FileHash or IP.</summary>
	/// <remarks>Every entry this tool creates expires, and its note starts with <see cref="Marker"/>; <see cref="Remove"/>
	/// only removes such entries. An entry created or edited in the Defender portal has no such note and is left to a
	/// person. The organization's own domains and public suffixes are refused.</remarks>
	public sealed class TenantAllowBlockListService : ITenantAllowBlockListService
	{
		/// <summary>Text that opens the note of every entry this tool creates.</summary>
		public const string Marker = "CYNEDEX-EmailTriage";

		/// <summary>
		/// Bounds used by DaysOrDefault: a block may run up to 90 days, an allow at most 30, and a
		/// request of zero or less gets the 30-day default.
		/// </summary>
		public const int DefaultBlockDays = 30;
		public const int MaxBlockDays = 90;
		public const int DefaultAllowDays = 30;
		public const int MaxAllowDays = 30;

		// List types that can be read.
		private static readonly string[] ReadListTypes = new[] { "Sender", "Url", "FileHash", "IP" };

		// Quarantine types a direct allow entry can not override: only an administrator submission to Microsoft can.
		private static readonly string[] NoDirectAllow = new[] { "Malware", "HighConfPhish", "SPOMalware" };

		// A domain name, optionally with a leading wildcard label.
		private static readonly Regex DomainPattern = new(
			@"^(\*\.)?([a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?\.)+[a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?$",
			RegexOptions.Compiled);

		/// <summary>
		/// The controllers are read through .Value at each call, not in the constructor.
		/// </summary>
		private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly IPublicSuffixList _publicSuffixList;
		private readonly ITaskManager _taskManager;
		/// <summary>
		/// Clock behind every expiry and the 30-day quarantine window, so a caller can supply a
		/// fixed time.
		/// </summary>
		private readonly Func<DateTime> _utcNow;

		public TenantAllowBlockListService(
			Defer<IExchangeOnlineController> exchangeOnlineController,
			Defer<IOrganizationController> organizationController,
			IPublicSuffixList publicSuffixList,
			ITaskManager taskManager,
			Func<DateTime> utcNow = null)
		{
			_exchangeOnlineController = exchangeOnlineController;
			_organizationController = organizationController;
			_publicSuffixList = publicSuffixList;
			_taskManager = taskManager;
			// With no clock supplied, the system UTC clock is used.
			_utcNow = utcNow ?? (() => DateTime.UtcNow);
		}

		public TenantAllowBlockListResult List(int orgItemId, string listType)
		{
			TenantAllowBlockListResult result = new()
			{
				OrgItemId = orgItemId
			};

			// A blank type means "Sender". Otherwise the trimmed text is matched
			// case-insensitively and the array's own spelling is kept, so " url " becomes "Url",
			// while "Domain" matches nothing and returns null.
			string cleanListType = ReadListTypes.FirstOrDefault(x => x.Equals(string.IsNullOrWhiteSpace(listType) ? "Sender" : listType.Trim(), StringComparison.OrdinalIgnoreCase));
			if (cleanListType == null)
			{
				result.Available = false;
				result.Reason = $"The list type must be one of: {string.Join(", ", ReadListTypes)}.";
				return result;
			}
			result.ListType = cleanListType;

			// The read-only check runs before Exchange Online is called, so such a tenant gets a
			// reason and no query.
			if (ReadOnlyTenantGuard.IsReadOnlyTenant(_organizationController.Value, _taskManager, orgItemId, "Tenant Allow/Block List"))
			{
				result.Available = false;
				result.Reason = "Not available on a read-only tenant: its Microsoft 365 application has no Exchange Online access.";
				return result;
			}

			try
			{
				// A null reply counts as an empty list. Entries are grouped by action, then sorted
				// by value ignoring case.
				result.Entries = (_exchangeOnlineController.Value.GetTenantAllowBlockListItems(orgItemId, cleanListType, string.Empty) ?? Array.Empty<ExchangeOnlineTenantAllowBlockListItem>())
					.Select(ToEntry)
					.OrderBy(x => x.Action)
					.ThenBy(x => x.Value, StringComparer.OrdinalIgnoreCase)
					.ToList();
				result.Notes.Add("Entries take up to 5 minutes to apply. Microsoft may remove an allow entry it decides is no longer needed.");
			}
			catch (Exception exception)
			{
				// A failed read is logged and turned into Available = false with a message capped
				// at 300 characters, so the caller gets a result, not an exception.
				_taskManager.WriteWarning(exception, $"Tenant Allow/Block List could not be read for organization {orgItemId}");
				result.Available = false;
				result.Reason = "Exchange Online could not be queried for this organization: " + EmailTriageRules.PublicMessage(exception, 300);
			}

			return result;
		}

		public GuardedActionResult BlockAddress(int orgItemId, string address, int expiresInDays, string note, IGuardedActionContext context)
		{
			// Cleaning and the own-domain check both throw before Create reads or writes anything.
			string cleanAddress = CleanAddress(address);
			EnsureNotOwn(orgItemId, EmailTriageRules.DomainOf(cleanAddress));
			return Create(orgItemId, cleanAddress, allow: false, DaysOrDefault(expiresInDays, DefaultBlockDays, MaxBlockDays, kind: "block"), note, context);
		}

		public GuardedActionResult BlockDomain(int orgItemId, string domain, int expiresInDays, string note, IGuardedActionContext context)
		{
			string cleanDomain = CleanDomain(domain);
			// A wildcard entry is checked on its base name, so "*.example.com" is compared as
			// "example.com".
			EnsureNotOwn(orgItemId, cleanDomain.StartsWith("*.", StringComparison.Ordinal) ? cleanDomain[2..] : cleanDomain);
			return Create(orgItemId, cleanDomain, allow: false, DaysOrDefault(expiresInDays, DefaultBlockDays, MaxBlockDays, kind: "block"), note, context);
		}

		public GuardedActionResult Allow(int orgItemId, string entry, int expiresInDays, string quarantineIdentity, string note, IGuardedActionContext context)
		{
			// Any entry containing '@' is treated as an address, and anything else as a domain.
			bool isAddress = LooksLikeAddress(entry);
			string cleanEntry = isAddress ? CleanAddress(entry) : CleanDomain(entry);
			// TrimStart removes the leading "*" and "." of a wildcard, so "*.example.com" is
			// checked as "example.com".
			EnsureNotOwn(orgItemId, cleanEntry.Contains('@') ? EmailTriageRules.DomainOf(cleanEntry) : cleanEntry.TrimStart('*', '.'));

			int days = DaysOrDefault(expiresInDays, DefaultAllowDays, MaxAllowDays, kind: "allow");

			// Without a message identity, the sender's recent quarantine is searched instead. With
			// one, only that message's verdict decides.
			if (string.IsNullOrWhiteSpace(quarantineIdentity))
			{
				EnsureNoDirectAllowVerdictFromSender(orgItemId, cleanEntry);
			}
			else
			{
				// A message that can no longer be found stops the allow, because its verdict can
				// not be read.
				ExchangeOnlineQuarantineMessage message = _exchangeOnlineController.Value.GetQuarantineMessageByIdentity(orgItemId, quarantineIdentity.Trim())
					?? throw new InvalidOperationException($"Exchange Online has no quarantine message with this identity (released, deleted or expired), so its verdict can not be checked; call again without the identity if the allow is meant for the sender only.");

				// Type is preferred and QuarantineTypes is the fallback. The whole string is
				// compared with each NoDirectAllow name, ignoring case.
				string type = !string.IsNullOrWhiteSpace(message.Type) ? message.Type : message.QuarantineTypes;
				if (string.IsNullOrWhiteSpace(type))
				{
					throw new InvalidOperationException("Exchange Online did not report the quarantine type of this message, so its verdict can not be checked against malware and high confidence phish; the allow is not created.");
				}
				if (NoDirectAllow.Any(x => x.Equals(type, StringComparison.OrdinalIgnoreCase)))
				{
					throw new InvalidOperationException(NoDirectAllowReason(type));
				}
			}

			return Create(orgItemId, cleanEntry, allow: true, days, note, context);
		}

		private static string NoDirectAllowReason(string type)
		{
			return $"A direct allow entry can not override a {type} verdict: Microsoft accepts an allow for malware and high confidence phish only through an administrator submission to Microsoft " +
				"(Defender portal, Submissions: report the message as 'Not junk' / 'No threats found' with 'Allow this sender'), which this tool does not do.";
		}

		// Allow for a whole domain or one sender, no message named. Before the entry is created the organization's
		// quarantine is searched for malware and high confidence phish received in the last 30 days: the allow is refused
		// when such a message from that value is found, or when the quarantine can not be searched.
		private void EnsureNoDirectAllowVerdictFromSender(int orgItemId, string value)
		{
			// The value may be an address or a domain with a wildcard prefix, which is stripped
			// for the domain match below.
			bool isAddress = value.Contains('@');
			string domain = isAddress ? EmailTriageRules.DomainOf(value) : value.TrimStart('*', '.');
			DateTime utcNow = _utcNow();

			ExchangeOnlineQuarantineMessage[] recent;
			try
			{
				// Only an address search filters by sender. A domain search fetches every malware
				// and high confidence phish message of the last 30 days and filters it in the
				// loop. Asking for 201 messages is what makes the 200 check below possible.
				recent = _exchangeOnlineController.Value.SearchQuarantineMessages(orgItemId, new SearchQuarantineMessagesRequest
				{
					SenderAddresses = isAddress ? new[] { value } : null,
					QuarantineTypes = NoDirectAllow.ToArray(),
					StartReceivedDate = utcNow.AddDays(-30),
					EndReceivedDate = utcNow,
					PageSize = 201
				}) ?? Array.Empty<ExchangeOnlineQuarantineMessage>();
			}
			catch (Exception exception)
			{
				// A failed search refuses the allow rather than letting it through unchecked.
				_taskManager.WriteWarning(exception, $"Tenant Allow/Block List: the quarantine could not be searched for organization {orgItemId} before allowing '{value}'");
				throw new InvalidOperationException($"The quarantine of this organization could not be searched for malware or high confidence phish from '{value}' ({EmailTriageRules.PublicMessage(exception, 200)}), so the allow is not created: it is not known whether Microsoft would accept it. Try again, or name the quarantineIdentity of the message the allow is for.");
			}

			foreach (ExchangeOnlineQuarantineMessage message in recent)
			{
				// A domain search is not filtered by sender, so the domain is checked on the address Microsoft reports.
				if (!isAddress && !SenderIsIn(message.SenderAddress, domain))
				{
					// Messages from other domains are skipped. For an address search every
					// returned message counts.
					continue;
				}
				string type = !string.IsNullOrWhiteSpace(message.Type) ? message.Type : message.QuarantineTypes;
				// A message with no reported type is treated as blocking, because it was returned
				// by a search limited to these types.
				if (string.IsNullOrWhiteSpace(type) || NoDirectAllow.Any(x => x.Equals(type, StringComparison.OrdinalIgnoreCase)))
				{
					throw new InvalidOperationException(
						NoDirectAllowReason(string.IsNullOrWhiteSpace(type) ? "malware or high confidence phish (type not reported)" : type)
						+ $" Quarantine holds such a message from '{value}' (received {EmailTriageRules.AsUtc(message.ReceivedTime):yyyy-MM-dd} UTC).");
				}
			}

			// One more message than checked is asked for: a result that large means not every message was seen.
			if (recent.Length > 200)
			{
				// Matching messages are checked first, so a found sender gets the specific reason.
				// Only when 201 came back and none matched is the result treated as incomplete.
				throw new InvalidOperationException($"More than 200 malware or high confidence phish messages are in quarantine, so those from '{value}' can not be told apart " +
					"here; the allow is not created. Name the quarantineIdentity of the message the allow is for.");
			}
		}

		private static bool SenderIsIn(string senderAddress, string domain)
		{
			string senderDomain = EmailTriageRules.DomainOf(senderAddress ?? string.Empty);
			return senderDomain.Length > 0 && (senderDomain == domain || senderDomain.EndsWith("." + domain, StringComparison.Ordinal));
		}

		public GuardedActionResult Remove(int orgItemId, string entry, IGuardedActionContext context)
		{
			// Removal takes the same address or domain form as creation, so the same cleaning
			// rules apply.
			string value = LooksLikeAddress(entry) ? CleanAddress(entry) : CleanDomain(entry);

			IExchangeOnlineController controller = _exchangeOnlineController.Value;
			// The lookup is narrowed to entries whose value equals the cleaned value ignoring
			// case, so wider matches returned for the filter are dropped.
			List<ExchangeOnlineTenantAllowBlockListItem> existing = (controller.GetTenantAllowBlockListItems(orgItemId, "Sender", value) ?? Array.Empty<ExchangeOnlineTenantAllowBlockListItem>())
				.Where(x => string.Equals(x.Value, value, StringComparison.OrdinalIgnoreCase))
				.ToList();

			if (existing.Count == 0)
			{
				throw new InvalidOperationException($"The Tenant Allow/Block List has no sender entry '{value}'.");
			}

			// Only entries this tool created are removed: an entry without the marker in its note was created or
			// edited in the Defender portal, and taking one out is a person's call.
			if (existing.Where(x => !IsOurs(x.Notes)).ToList().Count > 0)
			{
				throw new InvalidOperationException(
					$"The entry '{value}' was not created by the email triage tools, so this action does not remove it: " +
					$"a person removes it in the Defender portal (Policies & rules > Threat policies > Tenant Allow/Block Lists).");
			}

			string[] ids = existing.Select(x => x.Identity).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
			// Every entry must have an identity. Otherwise the delete would miss some of them
			// while the description counted all.
			if (ids.Length != existing.Count)
			{
				throw new InvalidOperationException($"Exchange Online returned the entry '{value}' without an id, so it can not be removed exactly.");
			}

			// Before-state is captured before the delete call, with the same fields Create
			// records.
			context.CaptureBeforeState(new
			{
				ListType = "Sender",
				Entries = existing.Select(ToBeforeState).ToList()
			});

			// All ids go in one request under list type "Sender", the type Create writes.
			controller.RemoveTenantAllowBlockListItems(orgItemId, new RemoveTenantAllowBlockListItemRequest
			{
				ListType = "Sender",
				Ids = ids
			});

			string description = $"Removed {existing.Count} Tenant Allow/Block List entr{(existing.Count == 1 ? "y" : "ies")} for '{value}' " +
				$"({string.Join(", ", existing.Select(x => x.Action).Distinct())}).";
			context.SetResult(description);
			return GuardedActionResult.Done(description, "Entries take up to 5 minutes to stop applying. " +
				$"The captured before-state (action, expiry, note) is on the execution record.");
		}

		/// <summary>
		/// Existing entries for the value do not stop creation. They are recorded as before-state
		/// and counted in the notes.
		/// </summary>
		private GuardedActionResult Create(int orgItemId, string value, bool allow, int days, string note, IGuardedActionContext context)
		{
			IExchangeOnlineController controller = _exchangeOnlineController.Value;
			List<ExchangeOnlineTenantAllowBlockListItem> existing = (controller.GetTenantAllowBlockListItems(orgItemId, "Sender", value) ?? Array.Empty<ExchangeOnlineTenantAllowBlockListItem>())
				.Where(x => string.Equals(x.Value, value, StringComparison.OrdinalIgnoreCase))
				.ToList();

			context.CaptureBeforeState(new
			{
				ListType = "Sender",
				Entries = existing.Select(ToBeforeState).ToList()
			});

			// Expiry is the injected clock plus the bounded days, so a 30-day block created at
			// noon UTC expires at noon UTC 30 days later.
			DateTime expirationUtc = _utcNow().AddDays(days);
			ExchangeOnlineTenantAllowBlockListItem[] created = controller.NewTenantAllowBlockListItems(orgItemId, new NewTenantAllowBlockListItemRequest
			{
				ListType = "Sender",
				Allow = allow,
				Entries = new[] { value },
				ExpirationDate = expirationUtc,
				Notes = BuildNote(note)
			});

			string kind = allow ? "allow" : "block";
			string description = $"Created a {kind} entry for sender '{value}' in the Tenant Allow/Block List, expiring {expirationUtc:yyyy-MM-dd} UTC.";
			// The result text names the rollback action for the execution record.
			context.SetResult(description + " Rollback: RemoveTenantSenderEntry.");

			List<string> notes = new() { "It takes up to 5 minutes to apply." };
			// A value without '@' reaching Create as a block is a domain, so the extra warning
			// applies only to BlockDomain and wildcard domains.
			if (!allow && !value.Contains('@'))
			{
				notes.Add("A domain block quarantines inbound mail from the domain as high confidence phish and stops this organization's own users sending to it (NDR 550 5.7.703).");
			}
			if (existing.Count > 0)
			{
				notes.Add($"The list already held {existing.Count} entr{(existing.Count == 1 ? "y" : "ies")} for this value; see the before-state on the execution record.");
			}
			// An empty reply does not fail the action. It only adds a note telling the operator to
			// check the list.
			if (created == null || created.Length == 0)
			{
				notes.Add("Exchange Online returned no entry; check the list with ListTenantAllowBlockListItems.");
			}

			return GuardedActionResult.Done(description, string.Join(" ", notes));
		}

		// The note records what created an entry: every entry this tool creates starts with the marker, and an empty
		// note becomes the bare marker.
		private static string BuildNote(string note)
		{
			// "phish wave" becomes "<marker> phish wave". A note already starting with the marker
			// is kept as is, and a blank note is the marker alone.
			string value = string.IsNullOrWhiteSpace(note) ? Marker : note.Trim();
			if (!value.StartsWith(Marker, StringComparison.Ordinal))
			{
				value = $"{Marker} {value}";
			}
			// The marker stays first after truncation to 200 characters. The fallback covers a
			// null from Truncate.
			return EmailTriageRules.Truncate(value, 200) ?? Marker;
		}

		private static bool IsOurs(string notes)
		{
			// The prefix test is case-sensitive, and a null note is never ours. Remove and ToEntry
			// both rely on this test.
			return notes != null && notes.StartsWith(Marker, StringComparison.Ordinal);
		}

		// Every entry this tool creates expires: no value takes the default, and more than the maximum is refused.
		private static int DaysOrDefault(int days, int defaultDays, int maxDays, string kind)
		{
			// Zero or negative means "not given". A block of 45 days is kept, while an allow of 45
			// or a block of 91 throws.
			if (days <= 0)
			{
				return defaultDays;
			}
			if (days > maxDays)
			{
				throw new ArgumentException($"A {kind} entry lasts at most {maxDays} days (Microsoft's limit for this entry; the email triage tools never create one without an expiry).", nameof(days));
			}
			return days;
		}

		private static bool LooksLikeAddress(string entry)
		{
			// A null entry is not an address, so it goes to CleanDomain and fails there as empty.
			return entry != null && entry.Contains('@');
		}

		private static string CleanAddress(string address)
		{
			// Trimmed and lowercased before validation, and null becomes an empty string.
			string value = address?.Trim().ToLowerInvariant() ?? string.Empty;
			if (!EmailTriageRules.IsValidAddress(value))
			{
				throw new ArgumentException("The entry must be a valid email address.", nameof(address));
			}
			return value;
		}

		private string CleanDomain(string domain)
		{
			// A trailing dot and case are removed, so "Example.COM." becomes "example.com". The
			// pattern needs at least two labels of 1 to 63 characters, and the length test caps
			// the whole name at 253.
			string value = domain?.Trim().TrimEnd('.').ToLowerInvariant() ?? string.Empty;
			if (!DomainPattern.IsMatch(value) || value.Length > 253)
			{
				throw new ArgumentException("The entry must be a domain name such as example.com (or *.example.com for its subdomains), or an email address.", nameof(domain));
			}

			// A public suffix is refused: an entry for it would cover every domain under it.
			string domainName = value.StartsWith("*.", StringComparison.Ordinal) ? value[2..] : value;
			try
			{
				var parsed = _publicSuffixList.Parse(domainName);
				// A parse with no registrable domain means the name is itself a suffix, such as
				// "co.uk".
				if (parsed.RegistrableDomain == null)
				{
					throw new ArgumentException($"'{domainName}' is a public suffix, not one organization's domain: an entry for it would cover every domain under it.", nameof(domain));
				}
			}
			catch (ArgumentException)
			{
				// Lets an ArgumentException, including the public-suffix refusal above, pass
				// unchanged instead of reaching the ParseException handler.
				throw;
			}
			catch (ParseException)
			{
				throw new ArgumentException($"'{domainName}' is not a domain an organization can own (it is a public suffix, or the Public Suffix List can not parse it).", nameof(domain));
			}

			return value;
		}

		private void EnsureNotOwn(int orgItemId, string domain)
		{
			// The own domains are fetched on every call, so newly added domains are checked
			// immediately.
			HashSet<string> own = EmailTriageTenant.Domains(_organizationController.Value, orgItemId);
			string value = domain.Trim().TrimEnd('.').ToLowerInvariant();
			foreach (string ownDomain in own)
			{
				// Three relations refuse: equal, a subdomain of an own domain, or a parent of one.
				// With "mail.example.com" owned, both "example.com" and "x.mail.example.com" are
				// refused.
				if (value == ownDomain || value.EndsWith("." + ownDomain, StringComparison.Ordinal) || ownDomain.EndsWith("." + value, StringComparison.Ordinal))
				{
					throw new InvalidOperationException(
						$"'{domain}' is the organization's own domain or related to one ({ownDomain}): the email triage tools never block or allow it. " +
						$"Blocking it would stop the organization's own mail, allowing it would be a spoofing hole.");
				}
			}
		}

		// Plain anonymous type for the captured before-state.
		private static object ToBeforeState(ExchangeOnlineTenantAllowBlockListItem item)
		{
			// Property names come from the item, so the record shows the list's own field names,
			// including identity and notes.
			return new
			{
				item.Identity,
				item.Value,
				item.Action,
				item.ListType,
				item.ListSubType,
				item.ExpirationDate,
				item.NoExpiration,
				item.LastUsedDate,
				item.RemoveAfter,
				item.Notes
			};
		}

		private static TenantAllowBlockListEntry ToEntry(ExchangeOnlineTenantAllowBlockListItem item)
		{
			// Null value and action become empty strings so the sort in List has text to compare.
			// RemovedAfterLastUse is true whenever RemoveAfter has any value. CreatedByEmailTriage
			// is judged on the full note, not the 200-character copy.
			return new TenantAllowBlockListEntry
			{
				Value = item.Value ?? string.Empty,
				Action = item.Action ?? string.Empty,
				ExpiresUtc = item.ExpirationDate,
				NeverExpires = item.NoExpiration,
				RemovedAfterLastUse = item.RemoveAfter.HasValue,
				LastUsedUtc = item.LastUsedDate,
				LastModifiedUtc = item.LastModifiedDateTime,
				Notes = EmailTriageRules.Truncate(item.Notes, 200),
				CreatedByEmailTriage = IsOurs(item.Notes)
			};
		}
	}
}
