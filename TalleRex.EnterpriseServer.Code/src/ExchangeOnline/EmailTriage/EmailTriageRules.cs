using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
    /// <summary>
    /// Triage rules that need no connection: validation, the safety caps, and reading trace and
    /// quarantine records.
    /// </summary>
    public static class EmailTriageRules
    {
        /// <summary>
        /// The simple trace answers ten days at a time, and that period is the query window.
        /// Anything longer is cut into windows of its own, each one a call, and this code does
        /// the splitting.
        /// </summary>
        public const int MaxQueryDays = 10;

        /// <summary>How long Exchange Online keeps message trace data.</summary>
        public const int TraceRetentionDays = 90;

        /// <summary>How long quarantined mail is kept, and therefore how far that search reaches back.</summary>
        public const int QuarantineMaxDays = 30;

        /// <summary>The most messages one trace search returns - the tool's own ceiling, not Microsoft's.</summary>
        public const int MaxTraceMessages = 500;

        public const int DefaultTraceMessages = 100;

        /// <summary>
        /// Messages whose per-recipient detail is read, at most. The detail is one extra request
        /// per message, so this is what keeps one call small and quick.
        /// </summary>
        public const int MaxTraceDetailLookups = 10;

        public const int MaxQuarantineMessages = 200;

        /// <summary>A message header read from quarantine can be enormous; keep what is useful, count the rest.</summary>
        public const int MaxHeaderChars = 16000;

        /// <summary>Body is never returned - only this much of it, for finding URLs and showing a preview.</summary>
        public const int MaxBodyChars = 4000;

        public const int MaxUrls = 50;
        private const int MaxFactValueChars = 200;
        private const int MaxEventDetailChars = 500;

        /// <summary>
        /// The Exchange transport agent that consumes a message submitted to one of the Microsoft
        /// feedback mailboxes. Its name in an event's source context or detail marks the trace
        /// as a user's report rather than an ordinary failed delivery.
        /// </summary>
        private const string FeedbackAgent = "Antispam Feedback Processing Agent";

        /// <summary>Options shared by the HTML scrub regexes.</summary>
        private const RegexOptions HtmlOptions =
              RegexOptions.IgnoreCase
              | RegexOptions.Compiled
              | RegexOptions.Singleline
              | RegexOptions.CultureInvariant;

        // ------------------------------------------------------------------
        // Validation
        // ------------------------------------------------------------------

        public static bool IsValidAddress(string address)
        {
            // The 320-character cap is checked before trimming, so surrounding whitespace counts
            // toward it.
            return !string.IsNullOrWhiteSpace(address) && address.Length <= 320 && AddressPattern.IsMatch(address.Trim());
        }

        public static string DomainOf(string address)
        {
            int at = address.LastIndexOf('@');
            return at < 0 ? string.Empty : address.Substring(at + 1).Trim().TrimEnd('.').ToLowerInvariant();
        }

        /// <summary>The identity form Exchange uses for one quarantined message: two GUIDs joined by a backslash.</summary>
        public static bool IsQuarantineIdentity(string identity)
        {
            return !string.IsNullOrWhiteSpace(identity) && QuarantineIdentityPattern.IsMatch(identity.Trim());
        }

        /// <summary>True when the value is a well-formed Internet message id (printable, bounded).</summary>
        public static bool IsValidMessageId(string messageId)
        {
            // 998 characters is the longest line allowed in an Internet message. Any control
            // character, including a line break, is refused.
            if (string.IsNullOrWhiteSpace(messageId) || messageId.Length > 998)
            {
                return false;
            }
            return !messageId.Any(char.IsControl);
        }

        /// <summary>
        /// Normalises a message id for comparison: the same id can appear with and without the
        /// surrounding angle brackets, so both sides are brought to the bracketed form.
        /// </summary>
        public static string NormalizeMessageId(string messageId)
        {
            string id = messageId.Trim();
            // Each bracket is added on its own, so a half-bracketed id such as "<abc" still
            // becomes "<abc>".
            if (!id.StartsWith("<", StringComparison.Ordinal))
            {
                id = "<" + id;
            }
            if (!id.EndsWith(">", StringComparison.Ordinal))
            {
                id = id + ">";
            }
            return id;
        }

        // ------------------------------------------------------------------
        // The trace window
        // ------------------------------------------------------------------

        /// <summary>
        /// Splits a trace window into the ten-day chunks the simple search accepts, newest first.
        /// Pure, so it is tested without a connection. A window that starts before the retention
        /// period, or does not start before it ends, is refused.
        /// </summary>
        public static List<(DateTime Start, DateTime End)> PlanTraceWindows(DateTime startUtc, DateTime endUtc, DateTime nowUtc, out string refusal)
        {
            refusal = null;
            var windows = new List<(DateTime, DateTime)>();
            // An empty or reversed window returns an empty list together with a refusal, so a
            // caller must check the refusal and not just the count.
            if (startUtc >= endUtc)
            {
                refusal = "The start of the window must be before its end.";
                return windows;
            }
            // The retention check is measured from nowUtc, not from the end, so a window that ends
            // in the future is still planned as long as its start is within the last 90 days.
            if (startUtc < nowUtc.AddDays(-TraceRetentionDays))
            {
                refusal = "Message trace data is kept for " + TraceRetentionDays + " days; the window starts earlier than that. "
                    + "Older messages need a historical search, which this tool does not run.";
                return windows;
            }
            // Walks back from the end in steps of MaxQueryDays, and each window's start becomes
            // the next one's end, so windows touch but never overlap. Example: 2 to 25 March gives
            // 15-25, 5-15 and 2-5 March, newest first.
            DateTime end = endUtc;
            while (end > startUtc)
            {
                DateTime start = end.AddDays(-MaxQueryDays);
                // The last window is clipped to the requested start, so it can be shorter than ten
                // days but never reaches past it.
                if (start < startUtc)
                {
                    start = startUtc;
                }
                windows.Add((start, end));
                end = start;
            }
            return windows;
        }

        // ------------------------------------------------------------------
        // Quarantine search start
        // ------------------------------------------------------------------

        /// <summary>
        /// Resolves the start of a quarantine search: retention caps how far back it can go, and
        /// an absent start means "recent" rather than "everything within the retention window".
        /// </summary>
        public static DateTime ClampQuarantineStart(DateTime? sinceUtc, DateTime nowUtc, out string note)
        {
            note = null;
            DateTime floor = nowUtc.AddDays(-QuarantineMaxDays);
            if (sinceUtc == null)
            {
                // With no start given, the search covers 16 days, which is shorter than the 30-day
                // retention floor.
                return nowUtc.AddDays(-16);
            }
            // A start that is now or later falls back to the 16-day default and sets a note,
            // rather than producing an empty search.
            if (sinceUtc.Value >= nowUtc)
            {
                note = "The start of the search is not in the past; the default window of the last 16 days was used.";
                return nowUtc.AddDays(-16);
            }
            // A start before the floor is raised to exactly 30 days back, and the note says so.
            // Example: a start 45 days back becomes now minus 30 days.
            if (sinceUtc.Value < floor)
            {
                note = "Quarantined mail is kept for at most " + QuarantineMaxDays + " days; the search was limited to the last " + QuarantineMaxDays + " days.";
                return floor;
            }
            return sinceUtc.Value;
        }

        // ------------------------------------------------------------------
        // Trace detail - MEP facts and events
        // ------------------------------------------------------------------

        /// <summary>
        /// Turns the MEP element of a trace detail record into name/value pairs. The element is a
        /// flat run of fixed elements and attributes, so it is read as text rather than parsed as
        /// XML: a malformed record then yields fewer facts instead of a parse failure.
        /// </summary>
        public static Dictionary<string, string> ParseFacts(string data)
        {
            var facts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(data))
            {
                return facts;
            }
            foreach (Match match in FactPattern.Matches(data))
            {
                string name = match.Groups["name"].Value;
                // The first occurrence of a name wins and later duplicates are ignored. The
                // dictionary also stops at 40 names, so a long record cannot grow it without
                // limit.
                if (facts.Count >= 40 || facts.ContainsKey(name))
                {
                    continue;
                }
                // Each value is capped at MaxFactValueChars (200) characters, cut at the end.
                facts[name] = Truncate(match.Groups["value"].Value, MaxFactValueChars);
            }
            return facts;
        }

        /// <summary>
        /// Normalises a service date to UTC: a date with a known kind is converted, and one
        /// without a designator is taken to be UTC already.
        /// </summary>
        public static DateTime AsUtc(DateTime value)
        {
            // An Unspecified kind is relabelled as UTC and the clock value is not shifted. A Local
            // value is converted using the machine's time zone.
            return value.Kind != DateTimeKind.Unspecified ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc);
        }

        public static MessageTraceEvent ToEvent(ExchangeOnlineMessageTraceDetail detail)
        {
            return new MessageTraceEvent
            {
                DateUtc = AsUtc(detail.Date),
                Event = detail.Event,
                Action = detail.Action,
                Detail = Truncate(detail.Detail, MaxEventDetailChars),
                Facts = ParseFacts(detail.Data)
            };
        }

        /// <summary>
        /// Reads what the filters did from the event sequence: which path held the message, the
        /// verdict when one is recorded, malware and phish. Everything is derived from service
        /// fields already read - nothing here reaches for the content - and nothing is guessed:
        /// where the service does not say, the field stays unknown.
        /// </summary>
        public static void Interpret(MessageTraceItem item)
        {
            string bouncedReason = null;
            string dsnText = null;
            string recipientStatusReason = null;
            string genericFailText = null;
            string filterVerdict = null;
            bool feedbackReport = false;
            bool threatVerdict = false;
            bool isMicrosoftSubmissionAddress = IsMicrosoftSubmissionAddress(item.Recipient);

            foreach (MessageTraceEvent ev in item.Events)
            {
                // Event, Action and Detail are joined into one string, so the ZAP and quarantine
                // tests match a word in any of the three.
                string text = ev.Event + " " + ev.Action + " " + ev.Detail;

                if (ZapPattern.IsMatch(text))
                {
                    item.ZapApplied = true;
                }

                bool isFail = string.Equals(ev.Event, "FAIL", StringComparison.OrdinalIgnoreCase);
                bool isDrop = string.Equals(ev.Event, "DROP", StringComparison.OrdinalIgnoreCase);

                // The feedback agent named in the source context or the detail marks a user's
                // report; reading its Drop as a delivery failure would be wrong.
                if (ev.Facts.TryGetValue("SourceContext", out string srcCtx)
                    && srcCtx.IndexOf(FeedbackAgent, StringComparison.OrdinalIgnoreCase) >= 0
                    || (ev.Detail ?? string.Empty).IndexOf(FeedbackAgent, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    feedbackReport = true;
                }

                // Only the first signal to set HeldBy is kept. The order in which events arrive,
                // and the order of the checks inside one event, decide between Quarantine,
                // TransportRule and SpamFilter.
                if (text.IndexOf("quarantine", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (item.HeldBy == null)
                    {
                        item.HeldBy = "Quarantine";
                    }
                }
                if ((ev.Event ?? string.Empty).IndexOf("rule", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (item.HeldBy == null)
                    {
                        item.HeldBy = "TransportRule";
                    }
                    // Rule names are collected without duplicates, using an ordinal,
                    // case-sensitive comparison. This needs item.TransportRules to be non-null.
                    if (!string.IsNullOrWhiteSpace(ev.Detail) && !item.TransportRules.Contains(ev.Detail))
                    {
                        item.TransportRules.Add(ev.Detail);
                    }
                }
                string verdictHint = ev.Event + " " + ev.Action;
                // Malware always wins. Phish is set only while the verdict is not already malware,
                // and either one replaces an earlier spam or clean verdict from SFV.
                if (verdictHint.IndexOf("malware", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    item.Verdict = "malware";
                    threatVerdict = true;
                }
                else if (verdictHint.IndexOf("phish", StringComparison.OrdinalIgnoreCase) >= 0 && item.Verdict != "malware")
                {
                    item.Verdict = "phish";
                    threatVerdict = true;
                }

                // The SFV spam or clean reading fills Verdict only while it is still empty, so a
                // malware or phish verdict from an earlier event is never downgraded. A later
                // malware or phish event still replaces it.
                if (ev.Facts.TryGetValue("SFV", out string sfv))
                {
                    switch (sfv.ToUpperInvariant())
                    {
                        case "SPM":
                            if (filterVerdict == null)
                            {
                                filterVerdict = "spam";
                            }
                            if (item.Verdict == null)
                            {
                                item.Verdict = "spam";
                            }
                            if (item.HeldBy == null)
                            {
                                item.HeldBy = "SpamFilter";
                            }
                            break;
                        case "SKQ":
                            if (item.HeldBy == null)
                            {
                                item.HeldBy = "Quarantine";
                            }
                            break;
                        case "NSPM":
                            if (filterVerdict == null)
                            {
                                filterVerdict = "clean";
                            }
                            if (item.Verdict == null)
                            {
                                item.Verdict = "clean";
                            }
                            break;
                    }
                }

                // Several places can carry the reason a message failed: the failing event's detail
                // and the recipient's own status (the DSN at the end of the path). The detail is
                // the more specific one; a generic failure text is kept only as a last resort.
                if (isFail && !string.IsNullOrWhiteSpace(ev.Detail))
                {
                    // Detail text that is not generic overwrites bouncedReason on each FAIL, so
                    // the last specific failure is the one kept. A generic text is only a
                    // fallback.
                    if (IsGenericFailText(ev.Detail))
                    {
                        genericFailText = ev.Detail;
                    }
                    else
                    {
                        bouncedReason = ev.Detail;
                    }
                }
                // Only the first DROP detail and the first failing RecipientStatus are kept.
                if (isDrop && !string.IsNullOrWhiteSpace(ev.Detail) && dsnText == null)
                {
                    dsnText = DsnText(ev.Detail);
                }
                // A status counts only when it carries an SMTP reply code of class 4 or 5 followed
                // by an enhanced code, for example "550 5.1.1".
                if ((isFail || isDrop) && ev.Facts.TryGetValue("RecipientStatus", out string status) && IsFailureStatus(status) && recipientStatusReason == null)
                {
                    recipientStatusReason = DsnText(status);
                }
            }
            // When no SFV verdict was read, the FilterVerdict already on the item is kept instead
            // of being cleared.
            item.FilterVerdict = filterVerdict ?? item.FilterVerdict;

            // A verdict from the spam filter is a candidate reading only: the quarantine cross
            // check (NeedsQuarantineCrossCheck below) can correct it before the caller sees it.
            if (item.Verdict != null && item.VerdictSource == null)
            {
                // VerdictSource is set only once. If any event gave malware or phish, the source
                // is TraceEvents, even when an SFV event also set a spam verdict.
                item.VerdictSource = threatVerdict ? "TraceEvents" : "SpamFilter";
            }
            if (string.Equals(item.HeldBy, "Quarantine", StringComparison.Ordinal) && item.VerdictSource == "SpamFilter")
            {
                // A quarantined message whose only verdict is the spam filter's may be held for
                // another reason; say so rather than ship the verdict silently.
                item.VerdictNote = SpamFilterOnlyNote("it was not checked against the quarantine record");
            }

            // A trace that names the Microsoft feedback agent, or that was addressed to one of
            // Microsoft's submission mailboxes, is a user's report of a junk/phishing message
            // rather than a failed delivery - Exchange records it as a Failed/Drop.
            bool isSubmission = isMicrosoftSubmissionAddress || feedbackReport;
            if (isSubmission)
            {
                MarkUserSubmission(item);
                // For a report detected through the feedback agent, the NDR reason is cleared
                // entirely. For a report detected only by the submission address, a specific FAIL
                // detail is still shown.
                item.NdrReason = feedbackReport ? null : bouncedReason;
                return;
            }
            // Order of preference: a specific FAIL detail, then the first DROP text, then the
            // first failing recipient status, then a generic FAIL text, then the existing value.
            item.NdrReason = bouncedReason ?? dsnText ?? recipientStatusReason ?? genericFailText ?? item.NdrReason;
        }

        // ------------------------------------------------------------------
        // Quarantine cross-reference
        // ------------------------------------------------------------------

        /// <summary>
        /// True when the trace's details were read and it says the message is held in quarantine
        /// (HeldBy=Quarantine, or Status=Quarantined) - the cue to check the quarantine record
        /// itself.
        /// </summary>
        public static bool NeedsQuarantineCrossCheck(MessageTraceItem item)
        {
            // Returns false whenever the details were not read, even if Status says Quarantined.
            return item.DetailsRead
                && (string.Equals(item.HeldBy, "Quarantine", StringComparison.Ordinal)
                    || string.Equals(item.Status, "Quarantined", StringComparison.OrdinalIgnoreCase));
        }

        private static string SpamFilterOnlyNote(string why)
        {
            return "The verdict is the spam filter's only (SFV in the trace), and " + why
                + ": a quarantined message can be malware or phish that the spam filter's verdict does not show.";
        }

        /// <summary>
        /// Maps a quarantine record's Type to this tool's verdict vocabulary, or null when the
        /// type is not a verdict on the message's content:
        ///  - Malware/SPOMalware -> malware
        ///  - HighConfPhish/Phish -> phish
        ///  - Spam -> spam
        ///  - Bulk -> bulk
        /// Any other type (AdminTriggered, DataLossPrevention, FileTypeBlock, TransportRule, PPI,
        /// ...) returns null and the caller keeps whatever the trace derived for Verdict.
        /// </summary>
        public static string VerdictFromQuarantineType(string type)
        {
            // Comparison ignores case and surrounding space, and null is treated as an empty type,
            // so null or an unknown value maps to null.
            switch ((type ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "malware":
                case "spomalware":
                    return "malware";
                case "highconfphish":
                case "phish":
                    return "phish";
                case "spam":
                    return "spam";
                case "bulk":
                    return "bulk";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The record's Type (what kind of quarantine protection held it), falling back to
        /// QuarantineTypes when Type is absent.
        /// </summary>
        public static string QuarantineTypeOf(ExchangeOnlineQuarantineMessage record)
        {
            // Type takes precedence. QuarantineTypes is returned as it stands after trimming, even
            // if it lists more than one type.
            if (!string.IsNullOrWhiteSpace(record.Type))
            {
                return record.Type.Trim();
            }
            return string.IsNullOrWhiteSpace(record.QuarantineTypes) ? null : record.QuarantineTypes.Trim();
        }

        /// <summary>
        /// Picks the one quarantine record that matches this trace. The trace's MessageTraceId is
        /// matched against the first segment of the record's Identity first; when that finds
        /// nothing, the Message-ID together with the recipient is used. Among several matches by
        /// trace id, the one whose recipients contain the item's recipient is preferred;
        /// otherwise the first is taken.
        /// </summary>
        public static ExchangeOnlineQuarantineMessage FindQuarantineRecord(MessageTraceItem item, IEnumerable<ExchangeOnlineQuarantineMessage> records)
        {
            // Null records are dropped up front, so both matching steps can read properties
            // without null checks.
            var candidates = records.Where(x => x != null).ToList();

            if (!string.IsNullOrWhiteSpace(item.MessageTraceId))
            {
                var byTraceId = candidates.Where(x =>
                    !string.IsNullOrEmpty(x.Identity)
                    && string.Equals(x.Identity.Split('\\')[0].Trim(), item.MessageTraceId.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
                if (byTraceId.Count > 0)
                {
                    return PreferRecipient(byTraceId, item.Recipient);
                }
            }

            // The fallback needs both a message id and a recipient. With either missing, it
            // returns null instead of matching on the id alone.
            if (string.IsNullOrWhiteSpace(item.MessageId) || string.IsNullOrWhiteSpace(item.Recipient))
            {
                return null;
            }
            // Both ids are put into bracketed form before comparing, so "abc@x" matches "<abc@x>".
            string wanted = NormalizeMessageId(item.MessageId);
            return candidates.FirstOrDefault(x =>
                !string.IsNullOrWhiteSpace(x.MessageId)
                && string.Equals(NormalizeMessageId(x.MessageId), wanted, StringComparison.OrdinalIgnoreCase)
                && (x.RecipientAddress ?? new List<string>()).Any(r => string.Equals(r?.Trim(), item.Recipient.Trim(), StringComparison.OrdinalIgnoreCase)));
        }

        private static ExchangeOnlineQuarantineMessage PreferRecipient(List<ExchangeOnlineQuarantineMessage> records, string recipient)
        {
            // When the recipient is blank or not found, the first trace-id match is returned, so a
            // non-empty list always yields a record.
            return records.FirstOrDefault(x => !string.IsNullOrWhiteSpace(recipient)
                && (x.RecipientAddress ?? new List<string>()).Any(r => string.Equals(r?.Trim(), recipient.Trim(), StringComparison.OrdinalIgnoreCase)))
                ?? records[0];
        }

        /// <summary>
        /// Overrides the trace-derived verdict with the record's own Type when the record names
        /// one this tool can interpret; an uninterpretable Type keeps whatever the trace derived
        /// and says so rather than guessing. The note always explains which signal a caller is
        /// reading, so a record-vs-derived mismatch is never silent.
        /// </summary>
        public static void ApplyQuarantineRecord(MessageTraceItem item, ExchangeOnlineQuarantineMessage record)
        {
            string type = QuarantineTypeOf(record);
            item.QuarantineType = type;
            item.QuarantineIdentity = record.Identity;
            string verdict = VerdictFromQuarantineType(type);
            if (verdict != null)
            {
                // A mismatch is noted only when the trace had its own verdict that differs from
                // the record's. The note then cites FilterVerdict, which may be "none" even when
                // the differing verdict came from the trace events.
                bool differsFromDerived = item.Verdict != null && !string.Equals(item.Verdict, verdict, StringComparison.Ordinal);
                item.Verdict = verdict;
                item.VerdictSource = "QuarantineRecord";
                item.VerdictNote = "The verdict is the type of the quarantine record (" + type + ")."
                    + (differsFromDerived ? " The spam filter's verdict in the trace was '" + (item.FilterVerdict ?? "none") + "' (FilterVerdict)." : string.Empty);
                return;
            }
            // A verdict that came only from SFV is dropped when the record's type is not a content
            // verdict. A verdict from the trace events survives.
            if (item.VerdictSource == "SpamFilter")
            {
                item.Verdict = null;
            }
            // VerdictSource is cleared whenever Verdict ends up null, so the two fields never
            // disagree.
            item.VerdictSource = item.Verdict == null ? null : item.VerdictSource;
            item.VerdictNote = "The message is in quarantine as type '" + (type ?? "unknown") + "', which is not a spam, phish or malware verdict on its content; the spam filter's verdict in the trace is kept as FilterVerdict only.";
        }

        /// <summary>
        /// Notes that a spam-filter verdict on a quarantined message could not be checked against
        /// its quarantine record. No effect when the verdict comes from anywhere else.
        /// </summary>
        public static void MarkQuarantineNotChecked(MessageTraceItem item, string why)
        {
            // Only a SpamFilter-sourced verdict is given the note, so verdicts from the trace
            // events or the record keep their note.
            if (item.VerdictSource == "SpamFilter")
            {
                item.VerdictNote = SpamFilterOnlyNote(why);
            }
        }

        // ------------------------------------------------------------------
        // Microsoft feedback submission addresses
        // ------------------------------------------------------------------

        /// <summary>
        /// True when an address is one of Microsoft's own feedback-submission mailboxes: a local
        /// part of junk, phish, not_junk or abuse at one of Microsoft's fixed feedback domains.
        /// </summary>
        public static bool IsMicrosoftSubmissionAddress(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return false;
            }
            string a = address.Trim();
            int at = a.LastIndexOf('@');
            // A missing '@', or one in the first position (an empty local part), is never a
            // submission address.
            if (at <= 0)
            {
                return false;
            }
            string local = a.Substring(0, at);
            string domain = DomainOf(a);
            // Both the local part and the domain must match, ignoring case. DomainOf has already
            // lowercased the domain and removed a trailing dot.
            return SubmissionLocalParts.Contains(local, StringComparer.OrdinalIgnoreCase)
                && SubmissionDomains.Contains(domain, StringComparer.OrdinalIgnoreCase);
        }

        public static void MarkUserSubmission(MessageTraceItem item)
        {
            item.IsUserSubmission = true;
            item.SubmissionNote = "This message is a user's report of a junk or phishing message to Microsoft (the Outlook 'Report' button sends it to a Microsoft submission mailbox, where the Antispam Feedback Processing Agent consumes it). Exchange shows it as Failed with a Drop event; that is normal for a submission and is not a delivery failure. Trace the message the user reported instead.";
        }

        private static bool IsGenericFailText(string detail)
        {
            return detail.TrimStart().StartsWith("The message was not delivered", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsFailureStatus(string status)
        {
            return !string.IsNullOrWhiteSpace(status) && DsnFailurePattern.IsMatch(status);
        }

        /// <summary>
        /// The readable reason in a status text: the value of an LED= field when there is one,
        /// otherwise the text itself without a leading "Reason:".
        /// </summary>
        internal static string DsnText(string value)
        {
            // An LED= value wins only when it is non-blank after trimming. Otherwise the whole
            // text is used with a leading "Reason:" removed.
            Match led = LedPattern.Match(value);
            if (led.Success && led.Groups["text"].Value.Trim().Length > 0)
            {
                return led.Groups["text"].Value.Trim();
            }

            string trimmed = value.Trim();
            if (trimmed.StartsWith("Reason:", StringComparison.OrdinalIgnoreCase))
            {
                trimmed = trimmed.Substring("Reason:".Length).Trim();
            }
            return trimmed;
        }

        // ------------------------------------------------------------------
        // Message header
        // ------------------------------------------------------------------

        /// <summary>
        /// Picks the fields worth reading out of a message header and keeps the header itself
        /// only up to a cap - a header can run to many kilobytes of Received lines on its own.
        /// </summary>
        public static void ParseHeader(string header, QuarantineHeaderResult result)
        {
            // Truncated and Header describe only the stored copy. The fields below are read from
            // the full header.
            result.Truncated = header.Length > MaxHeaderChars;
            result.Header = Truncate(header, MaxHeaderChars);
            // Continuation lines (a line break followed by a space or tab) are joined first, so
            // folded values such as Authentication-Results are read whole.
            string unfolded = Regex.Replace(header, @"\r?\n[ \t]+", " ");
            foreach (string line in unfolded.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = line.IndexOf(':');
                // Lines without a colon, or that start with one, are skipped.
                if (colon <= 0)
                {
                    continue;
                }
                string name = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                if (name.Equals("From", StringComparison.OrdinalIgnoreCase))
                {
                    // Each single field keeps its first occurrence in the header. DKIM signatures
                    // are collected in order, at most five.
                    result.HeaderFrom ??= value;
                }
                else if (name.Equals("Return-Path", StringComparison.OrdinalIgnoreCase))
                {
                    result.MailFrom ??= value;
                }
                else if (name.Equals("Message-ID", StringComparison.OrdinalIgnoreCase))
                {
                    result.MessageIdHeader ??= value;
                }
                else if (name.Equals("Authentication-Results", StringComparison.OrdinalIgnoreCase))
                {
                    result.AuthenticationResults ??= Truncate(value, 1000);
                }
                else if (name.Equals("DKIM-Signature", StringComparison.OrdinalIgnoreCase) && result.DkimSignatures.Count < 5)
                {
                    result.DkimSignatures.Add(new DkimSignatureFact { Domain = Tag(value, "d"), Selector = Tag(value, "s") });
                }
            }
        }

        public static string Tag(string signature, string tag)
        {
            // A tag counts only at the start of the value or right after a ';', so "d=" inside
            // another tag's value is not taken. The tag's value ends at the first ';' or space.
            Match match = Regex.Match(signature, @"(?:^|;)\s*" + Regex.Escape(tag) + @"\s*=\s*([^;\s]+)", RegexOptions.CultureInvariant);
            return match.Success ? match.Groups[1].Value : null;
        }

        // ------------------------------------------------------------------
        // Body
        // ------------------------------------------------------------------

        public static List<string> ExtractUrls(string text)
        {
            var urls = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return urls;
            }
            foreach (Match match in UrlPattern.Matches(text))
            {
                // Trailing sentence punctuation is trimmed before the 500-character cap and before
                // the duplicate check, which ignores case.
                string url = Truncate(match.Value.TrimEnd('.', ',', ';'), 500);
                if (!urls.Contains(url, StringComparer.OrdinalIgnoreCase))
                {
                    urls.Add(url);
                }
                // The check comes after the add, so the list stops at exactly MaxUrls.
                if (urls.Count >= MaxUrls)
                {
                    break;
                }
            }
            return urls;
        }

        /// <summary>
        /// Whether a quarantine body is HTML, used to decide whether <see cref="HtmlToText"/> is
        /// applied. The service's own flag decides when it parses as a boolean; an absent or
        /// unparseable flag falls back to sniffing the body itself.
        /// </summary>
        public static bool IsHtmlBody(string body, string isHtmlProperty)
        {
            if (string.IsNullOrEmpty(body))
            {
                return false;
            }
            // A declared flag of "False" is trusted even when the body plainly contains markup.
            if (bool.TryParse(isHtmlProperty, out bool declared))
            {
                return declared;
            }
            return LooksLikeHtml(body);
        }

        private static bool LooksLikeHtml(string body)
        {
            try
            {
                return HtmlMarkup.IsMatch(body);
            }
            catch (RegexMatchTimeoutException)
            {
                // The match timed out; fall back to the cheap test for any '<' at all.
                return body.IndexOf('<') >= 0;
            }
        }

        /// <summary>
        /// The readable text of an HTML body, for preview purposes. Not a general HTML-to-text
        /// converter and not a sanitiser: hidden elements and comments are dropped, block
        /// elements become line breaks, table cells become spaces, remaining tags are stripped,
        /// and entities are decoded last so an escaped "&amp;lt;" stays text rather than
        /// becoming a tag. A timeout yields an empty preview.
        /// </summary>
        public static string HtmlToText(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }
            try
            {
                // Hidden blocks and comments are removed first, so their text never reaches the
                // tag stripping. A block with no closing tag runs to the end of the input.
                string text = HtmlHiddenElement.Replace(html, " ");
                text = HtmlComment.Replace(text, " ");
                text = HtmlLineBreak.Replace(text, "\n");
                text = HtmlCell.Replace(text, " ");
                // Complete tags go first, then any '<' left without a closing '>' up to the end of
                // the text.
                text = HtmlTag.Replace(text, string.Empty);
                text = HtmlUnclosedTag.Replace(text, string.Empty);
                // Any stray '>' left over is dropped.
                text = text.Replace(">", string.Empty);
                // Decoding comes after stripping, so an encoded "&lt;b&gt;" stays as visible text.
                // Non-breaking spaces become spaces and zero-width spaces are removed.
                text = WebUtility.HtmlDecode(text).Replace('\u00A0', ' ').Replace("\u200B", string.Empty);
                text = Spaces.Replace(text, " ");
                text = string.Join("\n", text.Split('\n').Select(x => x.Trim()));
                // Three or more line breaks in a row collapse to one blank line.
                text = BlankLines.Replace(text, "\n\n");
                return text.Trim();
            }
            catch (RegexMatchTimeoutException)
            {
                return string.Empty;
            }
        }

        public static List<string> ExtractHrefUrls(string html)
        {
            var urls = new List<string>();
            if (string.IsNullOrEmpty(html))
            {
                return urls;
            }
            try
            {
                foreach (Match match in HtmlHref.Matches(html))
                {
                    string value = WebUtility.HtmlDecode(match.Groups["v"].Value).Trim();
                    // Only absolute http and https links are kept. Relative, mailto and javascript
                    // values are skipped.
                    if (value.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                        || value.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        value = Truncate(value, 500);
                        if (!urls.Contains(value, StringComparer.OrdinalIgnoreCase))
                        {
                            urls.Add(value);
                        }
                        if (urls.Count >= MaxUrls)
                        {
                            break;
                        }
                    }
                }
            }
            catch (RegexMatchTimeoutException)
            {
                // Keep what was found so far.
            }
            return urls;
        }

        /// <summary>
        /// Every URL in a body, both as the HTML links to it (the href values) and as the visible
        /// text reads - the two sets together are what an inspector needs to see a link whose
        /// target differs from its text.
        /// </summary>
        public static List<string> ExtractBodyUrls(string body, bool isHtml)
        {
            if (!isHtml)
            {
                return ExtractUrls(body);
            }
            // Href targets come first, so they take the MaxUrls slots before the URLs found in the
            // visible text.
            var urls = ExtractHrefUrls(body);
            foreach (string url in ExtractUrls(HtmlToText(body)))
            {
                if (urls.Count >= MaxUrls)
                {
                    break;
                }
                if (!urls.Contains(url, StringComparer.OrdinalIgnoreCase))
                {
                    urls.Add(url);
                }
            }
            return urls;
        }

        // ------------------------------------------------------------------
        // Errors
        // ------------------------------------------------------------------

        public static string Truncate(string value, int max)
        {
            // Null passes through unchanged. The cut is plain UTF-16 length and can split a
            // surrogate pair.
            return value != null && value.Length > max ? value.Substring(0, max) : value;
        }

        /// <summary>
        /// An exception's message made fit for a caller: connection identity fragments
        /// (credentials, AppId, Organization Domain) the service may echo are removed, and the
        /// result is capped in length.
        /// </summary>
        public static string PublicMessage(Exception ex, int max)
        {
            try
            {
                // The scrub regex has a one-second time limit, and on timeout the message is
                // returned unscrubbed but still truncated.
                return Truncate(ConnectionIdentity.Replace(ex.Message ?? string.Empty, string.Empty), max);
            }
            catch (RegexMatchTimeoutException)
            {
                // Keep the raw message rather than mask the original exception with a timeout.
                return Truncate(ex.Message ?? string.Empty, max);
            }
        }

        // ------------------------------------------------------------------
        // Shared with the schema and the orchestration
        // ------------------------------------------------------------------

        /// <summary>The quarantine types a search can filter on.</summary>
        public static readonly string[] QuarantineTypes = new[]
        {
            "AdminTriggered", "Bulk", "DataLossPrevention", "FileTypeBlock",
            "HighConfPhish", "Malware", "Phish", "PPI", "Spam", "SPOMalware", "TransportRule"
        };

        // ------------------------------------------------------------------
        // Patterns
        // ------------------------------------------------------------------

        private static readonly Regex AddressPattern = new Regex(
            @"^[^@\s,;""<>()\[\]\\]+@[^@\s,;'""<>()\[\]\\]+\.[^@\s,;'""<>()\[\]\\]+$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // Two dashed GUIDs joined by a backslash; anything looser is refused before an object
        // reference is built from it.
        private static readonly Regex QuarantineIdentityPattern = new Regex(
            @"^[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12}\\[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12}$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private static readonly Regex FactPattern = new Regex(
            @"<MEP\s+Name=""(?<name>[^""]{1,60})""\s+\w+=""(?<value>[^""]*)""",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// A URL ends at whitespace, a quote, an angle bracket, ')' or ']', so a link in
        /// parentheses does not take the closing bracket.
        /// </summary>
        private static readonly Regex UrlPattern = new Regex(@"https?://[^\s<>""'\)\]]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// ZAP removing a message after delivery shows up in the trace's events. The word
        /// boundaries keep longer tokens that merely contain 'ZAP' from counting.
        /// </summary>
        private static readonly Regex ZapPattern = new Regex(@"\bZAP\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly string[] SubmissionLocalParts = new[] { "junk", "phish", "not_junk", "abuse" };

        /// <summary>
        /// The fixed feedback domains Microsoft routes submissions to - a local-part-only match
        /// would also call a message to an unrelated junk@contoso.com a Microsoft submission.
        /// </summary>
        private static readonly string[] SubmissionDomains = new[] { "office365.microsoft.com", "messaging.microsoft.com", "smartscreen.microsoft.com" };

        /// <summary>The LED= field of a status text: the status code and its explanation.</summary>
        private static readonly Regex LedPattern = new Regex(@"LED=(?<text>[^}]*)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// The lookbehind stops a longer number from counting, so "1550 5.1.1" does not match as
        /// "550 5.1.1".
        /// </summary>
        private static readonly Regex DsnFailurePattern = new Regex(@"(?<![0-9])[45]\d\d[ -][45]\.\d{1,3}\.\d{1,3}", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>Shared time budget for the HTML scrub regexes below.</summary>
        private static readonly TimeSpan RegexLimit = TimeSpan.FromSeconds(2);

        private static readonly Regex HtmlHiddenElement = new Regex(
            @"<(script|style|head|noscript|template|title)\b[^<>]*>.*?(?:</\1\s*>|$)",
            HtmlOptions,
            RegexLimit);

        private static readonly Regex HtmlComment = new Regex(@"<!--.*?(?:-->|$)", HtmlOptions, RegexLimit);

        private static readonly Regex HtmlLineBreak = new Regex(
            @"<\s*/?\s*(?:br|p|div|tr|li|ul|ol|table|h[1-6]|blockquote|hr|section|article|header|footer|pre)\b[^<>]*>",
            HtmlOptions,
            RegexLimit);

        private static readonly Regex HtmlCell = new Regex(@"<\s*/?\s*(?:td|th)\b[^<>]*>", HtmlOptions, RegexLimit);

        private static readonly Regex HtmlTag = new Regex(@"<[^<>]*>", HtmlOptions, RegexLimit);

        private static readonly Regex HtmlUnclosedTag = new Regex(@"<[^<>]*", HtmlOptions, RegexLimit);

        private static readonly Regex HtmlHref = new Regex(
            @"\bhref\s*=\s*(?:""(?<v>[^""]*)""|'(?<v>[^']*)'|(?<v>[^\s""'<>]+))",
            HtmlOptions,
            RegexLimit);

        /// <summary>
        /// Deliberately loose: the one question being asked is whether the body carries common
        /// HTML tags at all, not whether every tag is well-formed.
        /// </summary>
        private static readonly Regex HtmlMarkup = new Regex(
            @"<\s*(?:!doctype|html|head|body|div|p|table|span|a|br|img|meta|style|font|center|h[1-6])\b",
            HtmlOptions,
            RegexLimit);

        private static readonly Regex Spaces = new Regex(@"[^\S\r\n]+", RegexOptions.Compiled | RegexOptions.CultureInvariant, RegexLimit);

        private static readonly Regex BlankLines = new Regex(@"(?:[ ]*\r?\n){3,}", RegexOptions.Compiled | RegexOptions.CultureInvariant, RegexLimit);

        /// <summary>The credentials segment may carry a second quoted part: see <see cref="PublicMessage"/>.</summary>
        private static readonly Regex ConnectionIdentity = new Regex(
            @"credentials:?\s*'[^']*'(?:/'[^']*')?;\s*|AppId='[^']*';\s*|Organization Domain='[^']*';\s*",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant,
            TimeSpan.FromSeconds(1));
    }
}
