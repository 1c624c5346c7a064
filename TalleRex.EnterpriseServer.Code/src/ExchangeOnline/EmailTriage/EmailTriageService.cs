/*
 * Answers support-desk questions about mail delivery and quarantine for one organization by
 * querying Exchange Online and shaping the replies into result objects. Each public method takes
 * the same path: Clean trims the inputs, Refuse rejects missing or malformed filters, CheckTenant
 * blocks read-only tenants and recipients outside the organization's domains, and then the
 * controller is called inside a try block whose failure becomes Unavailable. The message trace
 * walks a list of time windows, skips duplicate rows and reads per-recipient events for the newest
 * rows. It then cross-checks the quarantine for the rows that need it. The quarantine search adds
 * release rights from the quarantine policies, and two per-identity reads fetch the headers or a
 * preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage;
using ExoTrace = TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage.ExchangeOnlineMessageTrace;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	/// <summary>
	/// The email triage tools of the support desk.
	///
	/// Read-only. Every query is pinned to one organization, and a recipient must be in one of that
	/// organization's domains.
	/// </summary>
	public sealed class EmailTriageService : IEmailTriageService
	{
		/// <summary>
		/// Read through .Value at each use. Every refusal in the public methods returns before this
		/// field's .Value is read.
		/// </summary>
		private readonly TalleRex.Base.Defer.Defer<IExchangeOnlineController> _exchangeOnlineController;
		private readonly TalleRex.Base.Defer.Defer<IOrganizationController> _organizationController;
		private readonly ITaskManager _taskManager;
		/// <summary>
		/// Source of every "now" in this class. It defaults to DateTime.UtcNow and can be supplied
		/// so that window planning and clamping run against a fixed time.
		/// </summary>
		private readonly Func<DateTime> _utcNow;

		public EmailTriageService(
			TalleRex.Base.Defer.Defer<IExchangeOnlineController> exchangeOnlineController,
			TalleRex.Base.Defer.Defer<IOrganizationController> organizationController,
			ITaskManager taskManager,
			Func<DateTime> utcNow = null)
		{
			_exchangeOnlineController = exchangeOnlineController;
			_organizationController = organizationController;
			_taskManager = taskManager;
			_utcNow = utcNow ?? (() => DateTime.UtcNow);
		}

		/// <summary>Where a message went, hop by hop, queried in windows of at most 10 days.</summary>
		public MessageTraceResult GetMessageTrace(int orgItemId, string sender, string recipient, string messageId,
			string messageTraceId, DateTime? startUtc, DateTime? endUtc, int maxMessages)
		{
			var result = new MessageTraceResult { OrgItemId = orgItemId };

			// Blank or whitespace-only filters become null here, so every later check treats them
			// as not given.
			sender = Clean(sender);
			recipient = Clean(recipient);
			messageId = Clean(messageId);
			messageTraceId = Clean(messageTraceId);

			if (sender == null && recipient == null && messageId == null && messageTraceId == null)
				return Refuse(result, "Give at least one of sender, recipient, messageId or messageTraceId: an unfiltered trace of a whole tenant is not run.");

			if (sender != null && !EmailTriageRules.IsValidAddress(sender))
				return Refuse(result, "The sender is not a valid email address.");
			if (recipient != null && !EmailTriageRules.IsValidAddress(recipient))
				return Refuse(result, "The recipient is not a valid email address.");
			if (messageId != null && !EmailTriageRules.IsValidMessageId(messageId))
				return Refuse(result, "The messageId is not a valid Message-ID header value.");
			if (messageTraceId != null && !Guid.TryParse(messageTraceId, out _))
				return Refuse(result, "The messageTraceId must be a GUID.");

			// The Message-ID is normalized only after validation, so the check sees the caller's
			// form and the query uses the normalized one.
			if (messageId != null)
				messageId = EmailTriageRules.NormalizeMessageId(messageId);

			var now = _utcNow();
			// A missing end means now. An end in the future is pulled back to now and noted: with
			// now at 12:00 and endUtc at 09:00 tomorrow, end becomes 12:00 and endWasClamped is
			// true.
			var end = EmailTriageRules.AsUtc(endUtc ?? now);
			var endWasClamped = end > now;
			if (endWasClamped)
				end = now;

			// A missing start defaults to two days before the already clamped end. Computing it
			// before the clamp would base it on a future time.
			var start = EmailTriageRules.AsUtc(startUtc ?? end.AddDays(-2));
			// If PlanTraceWindows sets error, the request is refused before any tenant check or
			// Exchange call. Otherwise its windows drive the query loop below.
			var windows = EmailTriageRules.PlanTraceWindows(start, end, now, out var error);
			if (error != null)
				return Refuse(result, error);

			result.StartUtc = start;
			result.EndUtc = end;
			if (endWasClamped)
				result.Notes.Add("The end of the window was in the future; the trace was run up to now.");

			// Only the recipient is checked against the organization's domains; the sender may be
			// external.
			var recipientForTenantCheck = recipient == null ? Array.Empty<string>() : new[] { recipient };
			var blocked = CheckTenant(orgItemId, recipientForTenantCheck, result);
			if (blocked != null)
				return blocked;

			// Zero or negative means 100, otherwise the cap is at most 500. For example, 1000
			// gives 500, 50 gives 50 and -1 gives 100.
			var rowCap = maxMessages <= 0 ? 100 : Math.Min(maxMessages, 500);

			var service = _exchangeOnlineController.Value;
			// The key is trace id plus recipient, ignoring case. The same message to two
			// recipients gives two rows, while a repeat of one pair from another window is
			// skipped.
			var seenRows = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			// Remembers the window each item was found in, so its detail query below uses that
			// same range.
			var window = new Dictionary<MessageTraceItem, (DateTime Start, DateTime End)>();
			try
			{
				foreach (var (windowStart, windowEnd) in windows)
				{
					// The cap filled up in an earlier window, so no further window is queried.
					if (result.Messages.Count >= rowCap)
					{
						result.Truncated = true;
						break;
					}

					result.WindowsQueried++;

					var request = new GetMessageTraceRequest
					{
						StartDate = windowStart,
						EndDate = windowEnd,
						SenderAddresses = sender == null ? null : new[] { sender },
						RecipientAddresses = recipient == null ? null : new[] { recipient },
						MessageId = messageId,
						MessageTraceId = messageTraceId,
						// One row more than still fits, so that a truncated result shows.
						ResultSize = rowCap - result.Messages.Count + 1
					};

					// A null reply counts as no rows. Rows are taken newest first, so a cap hit
					// inside a window keeps the most recent ones.
					foreach (var row in (service.GetMessageTrace(orgItemId, request) ?? Array.Empty<ExoTrace>())
						         .OrderByDescending(x => x.Received))
					{
						// A row already seen in another window is not counted twice.
						if (!seenRows.Add(row.MessageTraceId + "|" + row.RecipientAddress))
							continue;

						// Reached when the window returned the extra row asked for by ResultSize.
						// For example, with a cap of 100 and 98 rows kept, ResultSize is 3; two
						// new rows fill the cap and the third sets Truncated. Duplicates are
						// skipped before this test, so they never trigger it.
						if (result.Messages.Count >= rowCap)
						{
							result.Truncated = true;
							break;
						}

						var item = ToItem(row);
						result.Messages.Add(item);
						window[item] = (windowStart, windowEnd);
					}
				}
			}
			catch (Exception ex)
			{
				// A failure in any window ends the whole trace as unavailable, even after earlier
				// windows succeeded. Rows already added stay in the result, but Available is
				// false.
				return Unavailable(result, ex);
			}

			if (windows.Count > 1)
				result.Notes.Add($"The window is longer than {10} days, so it was queried in {windows.Count} windows of at most {10} days.");
			if (result.Truncated)
				result.Notes.Add($"More messages matched than the {rowCap} returned; narrow the filters or the window.");

			// The summary rows say where a message stands; the detail rows say why. Detail rows are
			// read per recipient, in the window the message was found in.
			foreach (var item in result.Messages.Take(10))
			{
				// A detail query needs both the trace id and the recipient, so rows lacking either
				// are passed over without events.
				if (string.IsNullOrEmpty(item.MessageTraceId) || string.IsNullOrEmpty(item.Recipient))
					continue;

				try
				{
					// Every item in Messages was stored in window when it was added. The lookup
					// sits inside the try, so any failure here is still only a note.
					var range = window[item];
					var detail = service.GetMessageTraceDetail(orgItemId, new GetMessageTraceDetailRequest
					{
						MessageTraceId = item.MessageTraceId,
						RecipientAddress = item.Recipient,
						StartDate = range.Start,
						EndDate = range.End
					}) ?? Array.Empty<ExchangeOnlineMessageTraceDetail>();

					// Events are sorted oldest first. Interpret runs only after Events and
					// DetailsRead are set.
					item.Events = detail.OrderBy(x => x.Date).Select(EmailTriageRules.ToEvent).ToList();
					item.DetailsRead = true;
					EmailTriageRules.Interpret(item);
				}
				catch (Exception ex)
				{
					// Unlike the summary phase, a failure for one message only adds a note, and
					// the loop moves on to the next message.
					result.Notes.Add($"The events of message {item.MessageTraceId} could not be read: {EmailTriageRules.PublicMessage(ex, 200)}");
				}
			}

			if (result.Messages.Count > 10)
				result.Notes.Add($"Events were read for the newest {10} messages only (Microsoft limits message trace queries).");

			// Runs after the details are read, so NeedsQuarantineCrossCheck sees the items as
			// Interpret left them.
			CrossCheckQuarantine(orgItemId, result);

			return result;
		}

		/// <summary>
		/// Looks up the quarantine record of the traced messages that need it - by Message-ID where
		/// the trace has one, otherwise by the message's own sender and recipient.
		///
		/// Best effort: once the quarantine cannot be read, the remaining messages are marked as not
		/// checked, so the rest of the answer keeps coming.
		/// </summary>
		private void CrossCheckQuarantine(int orgItemId, MessageTraceResult result)
		{
			var candidates = result.Messages.Where(EmailTriageRules.NeedsQuarantineCrossCheck).ToList();
			if (candidates.Count == 0)
				return;

			var now = _utcNow();
			// Keyed on the lookup filters, so messages that share a Message-ID and recipient, or a
			// sender and recipient, cost one search.
			var cache = new Dictionary<string, ExchangeOnlineQuarantineMessage[]>(StringComparer.OrdinalIgnoreCase);
			string unableReason = null;

			foreach (var item in candidates)
			{
				// After the first failure, the remaining candidates are marked not checked without
				// another call.
				if (unableReason != null)
				{
					EmailTriageRules.MarkQuarantineNotChecked(item, unableReason);
					continue;
				}

				// The lookup uses the Message-ID when it is valid. Otherwise it needs both a valid
				// sender and a valid recipient, and a message with neither is marked and skipped.
				var hasId = !string.IsNullOrWhiteSpace(item.MessageId)
					&& EmailTriageRules.IsValidMessageId(item.MessageId);
				var recipient = EmailTriageRules.IsValidAddress(item.Recipient) ? item.Recipient : null;
				var sender = EmailTriageRules.IsValidAddress(item.Sender) ? item.Sender : null;

				if (!hasId && (recipient == null || sender == null))
				{
					EmailTriageRules.MarkQuarantineNotChecked(item,
						"the message has no Message-ID and no valid sender and recipient to look it up with");
					continue;
				}

				try
				{
					// With an ID the key is the normalized ID, an empty sender part, then the
					// recipient. Without an ID it is an empty first part, then the sender and
					// recipient. The empty parts keep the two shapes from colliding.
					var key = $"{(hasId ? EmailTriageRules.NormalizeMessageId(item.MessageId) : string.Empty)}" +
					          $"|{(hasId ? string.Empty : sender)}|{recipient}";

					if (!cache.TryGetValue(key, out var records))
					{
						records = _exchangeOnlineController.Value.SearchQuarantineMessages(orgItemId,
							new SearchQuarantineMessagesRequest
							{
								MessageId = hasId ? EmailTriageRules.NormalizeMessageId(item.MessageId) : null,
								SenderAddresses = hasId ? null : new[] { sender },
								RecipientAddresses = recipient == null ? null : new[] { recipient },
								// An hour of slack before the message was received.
								StartReceivedDate = EmailTriageRules.ClampQuarantineStart(item.ReceivedUtc.AddHours(-1), now, out _),
								EndReceivedDate = now,
								PageSize = 100
							}) ?? Array.Empty<ExchangeOnlineQuarantineMessage>();
						// Empty results are cached too, so a message with no record does not
						// repeat the search.
						cache[key] = records;
					}

					var record = EmailTriageRules.FindQuarantineRecord(item, records);
					if (record != null)
						EmailTriageRules.ApplyQuarantineRecord(item, record);
					else
						EmailTriageRules.MarkQuarantineNotChecked(item,
							"no quarantine record was found for it (it may have been released, deleted or expired)");
				}
				catch (Exception ex)
				{
					// The first failure is logged, noted once in the result and kept in
					// unableReason. The failing item itself is marked as well.
					_taskManager.WriteWarning(ex,
						$"Message trace: the quarantine could not be searched for organization {orgItemId} to check the verdict", Array.Empty<string>());
					unableReason = "the quarantine could not be read (" + EmailTriageRules.PublicMessage(ex, 200) + ")";
					result.Notes.Add("The quarantine could not be read to check the verdict of quarantined messages: " + EmailTriageRules.PublicMessage(ex, 200));
					EmailTriageRules.MarkQuarantineNotChecked(item, unableReason);
				}
			}
		}

		/// <summary>What is sitting in the quarantine of one organization.</summary>
		public QuarantineSearchResult SearchQuarantineMessages(int orgItemId, string recipient, string sender,
			string messageId, DateTime? sinceUtc, string quarantineType)
		{
			var result = new QuarantineSearchResult { OrgItemId = orgItemId };

			recipient = Clean(recipient);
			sender = Clean(sender);
			messageId = Clean(messageId);
			quarantineType = Clean(quarantineType);

			// A query needs some filter. Only a recipient goes through the domain check; a
			// sender-only or ID-only search checks just the read-only rule.
			if (recipient == null && sender == null && messageId == null)
				return Refuse(result, "Give at least one of recipient, sender or messageId: the whole quarantine of a tenant is not listed.");

			if (recipient != null && !EmailTriageRules.IsValidAddress(recipient))
				return Refuse(result, "The recipient is not a valid email address.");
			if (sender != null && !EmailTriageRules.IsValidAddress(sender))
				return Refuse(result, "The sender is not a valid email address.");
			if (messageId != null && !EmailTriageRules.IsValidMessageId(messageId))
				return Refuse(result, "The messageId is not a valid Message-ID header value.");

			if (messageId != null)
				messageId = EmailTriageRules.NormalizeMessageId(messageId);

			string type = null;
			if (quarantineType != null)
			{
				// The type is matched ignoring case, but the spelling from QuarantineTypes is what
				// gets sent.
				type = EmailTriageRules.QuarantineTypes.FirstOrDefault(t => t.Equals(quarantineType, StringComparison.OrdinalIgnoreCase));
				if (type == null)
					return Refuse(result, "The quarantine type must be one of: " + string.Join(", ", EmailTriageRules.QuarantineTypes) + ".");
			}

			var recipientForTenantCheck = recipient == null ? Array.Empty<string>() : new[] { recipient };
			var blocked = CheckTenant(orgItemId, recipientForTenantCheck, result);
			if (blocked != null)
				return blocked;

			var now = _utcNow();
			// The since date is converted to UTC and passed to ClampQuarantineStart, which yields
			// the start and an optional note that is added when present.
			var start = EmailTriageRules.ClampQuarantineStart(sinceUtc.HasValue ? EmailTriageRules.AsUtc(sinceUtc.Value) : (DateTime?)null, now, out var clamped);
			if (clamped != null)
				result.Notes.Add(clamped);

			try
			{
				var records = _exchangeOnlineController.Value.SearchQuarantineMessages(orgItemId,
					new SearchQuarantineMessagesRequest
					{
						RecipientAddresses = recipient == null ? null : new[] { recipient },
						SenderAddresses = sender == null ? null : new[] { sender },
						MessageId = messageId,
						QuarantineTypes = type == null ? null : new[] { type },
						StartReceivedDate = start,
						EndReceivedDate = now,
						PageSize = 200 + 1
					}) ?? Array.Empty<ExchangeOnlineQuarantineMessage>();

				// One more than 200 was requested, so exactly 200 matches are not reported as
				// truncated, while 201 or more are.
				result.Truncated = records.Length > 200;
				result.Messages = records.Take(200).Select(ToSummary).ToList();
			}
			catch (Exception ex)
			{
				return Unavailable(result, ex);
			}

			if (result.Truncated)
				result.Notes.Add($"More messages matched than the {200} returned; narrow the filters.");

			// Runs only after a successful search, since it reads the summaries just built.
			ResolveRecipientRights(orgItemId, result);

			return result;
		}

		/// <summary>
		/// Fills RecipientMayRelease and RecipientMayRequestRelease from the permissions of the
		/// quarantine policy each message names.
		///
		/// If the policies could not be read, RecipientMayRelease is left empty with a note, rather than
		/// guessed at.
		/// </summary>
		private void ResolveRecipientRights(int orgItemId, QuarantineSearchResult result)
		{
			// When no message names a quarantine policy, the policies are not read at all.
			if (!result.Messages.Any(x => !string.IsNullOrWhiteSpace(x.QuarantinePolicyName)))
				return;

			try
			{
				// Policies without a name or without permissions are dropped. Duplicate names,
				// compared ignoring case, keep the first one, and the result becomes a dictionary
				// for per-message lookup.
				var policies = (_exchangeOnlineController.Value.GetQuarantinePolicies(orgItemId)
					?? Array.Empty<ExchangeOnlineQuarantinePolicy>())
					.Where(x => !string.IsNullOrWhiteSpace(x.Name))
					.Select(p => EmailProtectionPolicyService.ToInfo(p))
					.Where(x => x.PermissionsValue.HasValue)
					.GroupBy(x => x.Name, StringComparer.OrdinalIgnoreCase)
					.ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

				foreach (var message in result.Messages)
				{
					if (!string.IsNullOrWhiteSpace(message.QuarantinePolicyName)
						&& policies.TryGetValue(message.QuarantinePolicyName, out var policy))
					{
						message.RecipientMayRelease = policy.RecipientMayRelease;
						message.RecipientMayRequestRelease = policy.RecipientMayRequestRelease;
					}
				}
			}
			catch (Exception ex)
			{
				// A failure here is logged and noted but does not fail the search; the messages
				// are returned without rights.
				_taskManager.WriteWarning(ex,
					$"Quarantine search: the quarantine policies could not be read for organization {orgItemId}", Array.Empty<string>());
				result.Notes.Add("The quarantine policies could not be read, so RecipientMayRelease is empty: " + EmailTriageRules.PublicMessage(ex, 200));
				return;
			}

			// Rights stay null where a message names no policy or its policy was dropped or not
			// found above.
			if (result.Messages.Any(x => x.RecipientMayRelease == null))
				result.Notes.Add("RecipientMayRelease is empty where the message names no quarantine policy or Exchange Online returned no permissions for it; read the policies with GetAntiSpamPolicies.");
		}

		/// <summary>The full message headers of one quarantined message.</summary>
		public QuarantineHeaderResult GetQuarantineMessageHeader(int orgItemId, string identity, string recipient)
		{
			var result = new QuarantineHeaderResult
			{
				OrgItemId = orgItemId,
				Identity = Clean(identity)
			};

			// The cleaned identity is both reported back in the result and used for validation and
			// the query.
			var identityForChecks = result.Identity;
			recipient = Clean(recipient);

			if (!EmailTriageRules.IsQuarantineIdentity(identityForChecks))
				return Refuse(result, "The identity must be a quarantine identity in the form GUID\\GUID, as returned by the quarantine search.");
			if (recipient != null && !EmailTriageRules.IsValidAddress(recipient))
				return Refuse(result, "The recipient is not a valid email address.");

			var recipientForTenantCheck = recipient == null ? Array.Empty<string>() : new[] { recipient };
			var blocked = CheckTenant(orgItemId, recipientForTenantCheck, result);
			if (blocked != null)
				return blocked;

			try
			{
				// When no recipient was given, an empty string is passed.
				var header = _exchangeOnlineController.Value.GetQuarantineMessageHeader(orgItemId, identityForChecks, recipient ?? string.Empty);

				// A blank header is a refusal, not a failure, so no warning is logged.
				if (string.IsNullOrWhiteSpace(header))
					return Refuse(result, "Exchange Online returned no header for this identity: the message may have left quarantine or expired.");

				EmailTriageRules.ParseHeader(header, result);
			}
			catch (Exception ex)
			{
				return Unavailable(result, ex);
			}

			return result;
		}

		/// <summary>The subject and body of one quarantined message, for reading what it was before acting on it. Read-only.</summary>
		public QuarantinePreviewResult GetQuarantineMessagePreview(int orgItemId, string identity, string recipient)
		{
			var result = new QuarantinePreviewResult
			{
				OrgItemId = orgItemId,
				Identity = Clean(identity)
			};

			var identityForChecks = result.Identity;
			recipient = Clean(recipient);

			if (!EmailTriageRules.IsQuarantineIdentity(identityForChecks))
				return Refuse(result, "The identity must be a quarantine identity in the form GUID\\GUID, as returned by the quarantine search.");
			if (recipient != null && !EmailTriageRules.IsValidAddress(recipient))
				return Refuse(result, "The recipient is not a valid email address.");

			var recipientForTenantCheck = recipient == null ? Array.Empty<string>() : new[] { recipient };
			var blocked = CheckTenant(orgItemId, recipientForTenantCheck, result);
			if (blocked != null)
				return blocked;

			try
			{
				var preview = _exchangeOnlineController.Value.PreviewQuarantineMessage(orgItemId, identityForChecks, recipient ?? string.Empty);
				// A null preview, or one with no properties, is treated like a message that has
				// left quarantine.
				if (preview == null || preview.Properties.Count == 0)
					return Refuse(result, "Exchange Online returned no preview for this identity: the message may have left quarantine or expired.");

				// The subject is capped at 500 characters.
				result.Subject = EmailTriageRules.Truncate(Pick(preview, "Subject"), 500);

				// The body may come under any of several property names.
				var rawBody = Pick(preview, "Body", "PreviewBody", "MessageBody", "Content", "HtmlBody", "TextBody") ?? string.Empty;
				// The IsHtml property, if present, is passed along with the body to decide whether
				// to convert it.
				var isHtml = EmailTriageRules.IsHtmlBody(rawBody, Pick(preview, "IsHtml"));
				var text = isHtml ? EmailTriageRules.HtmlToText(rawBody) : rawBody;

				result.BodyConvertedFromHtml = isHtml;
				// Truncation is measured on the converted text, not on the raw body. For example,
				// 5000 characters of text gives a Body of 4000 characters and BodyTruncated true.
				result.BodyTruncated = text.Length > 4000;
				result.Body = EmailTriageRules.Truncate(text, 4000);

				// The URLs of the body, so a message's link targets are readable without opening it.
				result.Urls = EmailTriageRules.ExtractBodyUrls(rawBody, isHtml);

				// The attachment names may come under any of these property names; the first
				// non-empty one wins.
				var attachments = Pick(preview, "Attachments", "AttachmentNames", "AttachmentName", "Attachment");
				if (!string.IsNullOrWhiteSpace(attachments))
				{
					// Names are split on commas, semicolons or newlines. Names longer than 260
					// characters are dropped, and at most 50 are kept.
					result.AttachmentNames = attachments
						.Split(new[] { ',', ';', '\n' }, StringSplitOptions.RemoveEmptyEntries)
						.Select(x => x.Trim())
						.Where(x => x.Length > 0 && x.Length <= 260)
						.Take(50)
						.ToList();
				}

				// An empty text adds a note listing up to 20 of the returned property names, which
				// shows what the preview did carry.
				if (string.IsNullOrWhiteSpace(text))
					result.Notes.Add((isHtml ? "The preview carried no message text (the HTML body has no text, for example only images). " : "The preview carried no message text. ") +
						"Properties returned: " + string.Join(", ", preview.Properties.Keys.Take(20)) + ".");
			}
			catch (Exception ex)
			{
				return Unavailable(result, ex);
			}

			return result;
		}

		/// <summary>
		/// Shared gate of every public method. It refuses a read-only tenant first, then any
		/// recipient whose domain is not among the organization's domains. A null return means go
		/// on; otherwise the refused result is returned. With no recipients, only the read-only
		/// check runs.
		/// </summary>
		private T CheckTenant<T>(int orgItemId, IEnumerable<string> recipients, T result) where T : EmailTriageResultBase
		{
			if (ReadOnlyTenantGuard.IsReadOnlyTenant(_organizationController.Value, _taskManager, orgItemId, "Exchange Online email triage"))
				return Refuse(result, "Not available on a read-only tenant: its Microsoft 365 application has no Exchange Online access.");

			var recipientList = recipients.ToList();
			if (recipientList.Count == 0)
				return null;

			var domains = EmailTriageTenant.Domains(_organizationController.Value, orgItemId);
			foreach (var recipient in recipientList)
			{
				if (!domains.Contains(EmailTriageRules.DomainOf(recipient)))
					return Refuse(result, $"The recipient {recipient} is not in one of this organization's domains ({string.Join(", ", domains.OrderBy(d => d))}). " +
						"If it is the help desk the customer wrote to, trace the message the customer is asking about instead: its sender and the organization's own recipient.");
			}

			return null;
		}

		/// <summary>
		/// Marks the same instance unavailable and returns it, so callers can refuse in one line.
		/// </summary>
		private static T Refuse<T>(T result, string reason) where T : EmailTriageResultBase
		{
			result.Available = false;
			result.Reason = reason;
			return result;
		}

		/// <summary>
		/// The full exception goes to the warning log, while Reason gets PublicMessage's text,
		/// capped at 300.
		/// </summary>
		private T Unavailable<T>(T result, Exception ex) where T : EmailTriageResultBase
		{
			_taskManager.WriteWarning(ex, $"Email triage read failed for organization {result.OrgItemId}", Array.Empty<string>());
			return Refuse(result, "Exchange Online could not be queried for this organization: " + EmailTriageRules.PublicMessage(ex, 300));
		}

		private static string Clean(string value)
		{
			return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
		}

		/// <summary>
		/// Tries the names in argument order, matching keys ignoring case, and returns the first
		/// non-empty value. A missing key yields the default pair, whose value is null, so the
		/// search falls through to the next name.
		/// </summary>
		private static string Pick(ExchangeOnlineQuarantineMessagePreview preview, params string[] names)
		{
			foreach (var name in names)
			{
				var pair = preview.Properties.FirstOrDefault(x => x.Key.Equals(name, StringComparison.OrdinalIgnoreCase));
				if (!string.IsNullOrEmpty(pair.Value))
					return pair.Value;
			}
			return null;
		}

		/// <summary>
		/// Copies a trace row into an item and caps the subject at 300 characters. Recipients
		/// recognized by IsMicrosoftSubmissionAddress are marked as user submissions.
		/// </summary>
		private static MessageTraceItem ToItem(ExoTrace row)
		{
			var item = new MessageTraceItem
			{
				MessageTraceId = row.MessageTraceId,
				MessageId = row.MessageId,
				ReceivedUtc = EmailTriageRules.AsUtc(row.Received),
				Sender = row.SenderAddress,
				Recipient = row.RecipientAddress,
				Subject = EmailTriageRules.Truncate(row.Subject, 300),
				Status = row.Status,
				FromIp = row.FromIP,
				ToIp = row.ToIP,
				SizeBytes = row.Size
			};

			if (EmailTriageRules.IsMicrosoftSubmissionAddress(item.Recipient))
				EmailTriageRules.MarkUserSubmission(item);

			return item;
		}

		/// <summary>
		/// Expires left at the default DateTime becomes null rather than year one. Null recipient
		/// and released-user lists become empty lists, and TagName maps to QuarantinePolicyName,
		/// which ResolveRecipientRights reads.
		/// </summary>
		private static QuarantineMessageSummary ToSummary(ExchangeOnlineQuarantineMessage m)
		{
			return new QuarantineMessageSummary
			{
				Identity = m.Identity,
				ReceivedUtc = EmailTriageRules.AsUtc(m.ReceivedTime),
				ExpiresUtc = m.Expires == default ? (DateTime?)null : EmailTriageRules.AsUtc(m.Expires),
				MessageId = m.MessageId,
				Sender = m.SenderAddress,
				Recipients = m.RecipientAddress ?? new List<string>(),
				Subject = EmailTriageRules.Truncate(m.Subject, 300),
				Type = m.Type,
				PolicyName = m.PolicyName,
				PolicyType = m.PolicyType,
				QuarantinePolicyName = m.TagName,
				ReleaseStatus = m.ReleaseStatus,
				Released = m.Released,
				ReleasedUsers = m.ReleasedUser ?? new List<string>(),
				Reported = m.Reported,
				Direction = m.Direction,
				SizeBytes = m.Size,
				RecipientCount = m.RecipientCount
			};
		}
	}
}
