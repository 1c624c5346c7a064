using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    /// <summary>
    /// One requester-provided target, validated and normalized for the action
    /// it belongs to.
    /// </summary>
    /// <param name="Action">The approvable action.</param>
    /// <param name="Canonical">The target as it is stored and executed.</param>
    /// <param name="Parts">The target's fields, in order.</param>
    public sealed record ApprovalTarget(String Action, String Canonical, IReadOnlyList<String> Parts);

    /// <summary>
    /// Pure parsing and validation of approval targets, their
    /// requester-independent headline, and the server-side cleaning that
    /// keeps requester text from rendering as markup. Free of the task
    /// manager and the tenant controllers, so every rule can be tested
    /// without infrastructure.
    /// </summary>
    public static class EmailActionApprovalRules
    {
        /// <summary>Longest requester reason, in characters.</summary>
        public const Int32 MaxReasonLength = 300;

        /// <summary>Longest tenant-derived message fact shown in the summary, in characters.</summary>
        public const Int32 MaxFactLength = 160;

        // Common domain syntax: labels of 1-63 letters, digits and hyphens,
        // neither starting nor ending with a hyphen.
        private static readonly Regex DomainPattern = new Regex(
            @"^([a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?\.)+[a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Compared case-insensitively, but the matched line is kept as typed in the canonical
        /// target.
        /// </summary>
        private static readonly String[] Verdicts = { "notJunk", "spam", "phish" };

        /// <summary>
        /// Marks the start of the requester's own words inside the stored
        /// summary, so that they can never be mistaken for what the action
        /// does.
        /// </summary>
        public const String ReasonSeparator = "\n\nRequested reason (from the requester, not verified): ";

        /// <summary>
        /// The actions an approval can be requested for.
        /// </summary>
        private static readonly HashSet<String> Supported = new HashSet<String>(StringComparer.Ordinal)
        {
            "ReleaseQuarantineMessage",
            "ReleaseQuarantineMessageAndAllowSender",
            "RemediateEmail",
            "BlockTenantSenderDomain",
            "AllowTenantSender",
            "AllowSpamExpertsAddress",
            "SubmitEmailToMicrosoft",
            "DisableCompromisedUserAccount",
            "RevokeCompromisedUserSessions",
            "ResetCompromisedUserPassword"
        };

        /// <summary>Whether the action has a target format an approval can request for it.</summary>
        /// <param name="action">The action name.</param>
        /// <returns>True when the action is approvable.</returns>
        public static Boolean Supports(String action) => action != null && Supported.Contains(action);

        /// <summary>
        /// Validates a target in its action's own format and normalizes it.
        /// </summary>
        /// <param name="action">The portal action the target is for.</param>
        /// <param name="target">What the requester typed.</param>
        /// <returns>The validated, normalized target.</returns>
        /// <exception cref="ArgumentException">The action has no target format,
        /// or the target is malformed for it.</exception>
        public static ApprovalTarget ParseTarget(String action, String target)
        {
            // Null is treated as empty and then refused as missing; surrounding whitespace is
            // never part of a stored target.
            String value = (target ?? String.Empty).Trim();

            if (!Supports(action))
            {
                // The action name comes from the caller, so it is cleaned before it goes into the
                // message.
                throw Bad("'" + Clean(action, 60) + "' has no approval target format; it cannot be approved here.");
            }

            if (value.Length == 0)
            {
                throw Bad("A target is required.");
            }

            switch (action)
            {
                case "ReleaseQuarantineMessage":
                case "ReleaseQuarantineMessageAndAllowSender":
                    if (!EmailTriageRules.IsQuarantineIdentity(value))
                    {
                        throw Bad("The target must be a quarantine identity in the form " +
                            "GUID\\GUID, as returned by the quarantine search.");
                    }

                    return new ApprovalTarget(action, value, new[] { value });

                case "RemediateEmail":
                    // Any mix of commas, semicolons and whitespace separates ids; the canonical
                    // form joins them with commas only, e.g. "a; b" becomes "a,b".
                    var networkMessageIds = value.Split(new[] { ',', ';', ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                    // The count check comes before parsing, so over-long lists are refused without
                    // parsing each id.
                    if (networkMessageIds.Count == 0 || networkMessageIds.Count > 100)
                    {
                        throw Bad("The target must list between 1 and 100 " +
                            "NetworkMessageIds (GUIDs) separated by commas.");
                    }

                    // Format "D" accepts only the hyphenated 36-character form; braces or bare hex
                    // are refused.
                    if (networkMessageIds.Any(id => !Guid.TryParseExact(id, "D", out _)))
                    {
                        throw Bad("Every NetworkMessageId must be a GUID in the form " +
                            "00000000-0000-0000-0000-000000000000.");
                    }

                    // Compared lower-cased so the same GUID in different case counts as a
                    // duplicate; the canonical list keeps the case as typed.
                    if (networkMessageIds.Select(id => id.ToLowerInvariant()).Distinct().Count() != networkMessageIds.Count)
                    {
                        throw Bad("A NetworkMessageId is listed twice.");
                    }

                    return new ApprovalTarget(action, String.Join(",", networkMessageIds), networkMessageIds);

                case "BlockTenantSenderDomain":
                    // A leading "*." is allowed here so a block can cover subdomains.
                    if (!IsDomain(value, true))
                    {
                        throw Bad("The target must be a domain name such as example.net (or " +
                            "*.example.net for its subdomains).");
                    }

                    return new ApprovalTarget(action, value, new[] { value });

                case "AllowTenantSender":
                    // An "@" decides the format: with it the value must be an address, without it
                    // a domain, with "*." allowed.
                    if (!(value.Contains('@') ? EmailTriageRules.IsValidAddress(value) : IsDomain(value, true)))
                    {
                        throw Bad("The target must be an email address or a domain name such as example.net.");
                    }

                    return new ApprovalTarget(action, value, new[] { value });

                case "AllowSpamExpertsAddress":
                    var lines = Lines(value);

                    if (lines.Count != 3)
                    {
                        throw Bad("The target must be three lines: the domain, the kind (Sender or " +
                            "Recipient) and the address.");
                    }

                    // Each line is already trimmed by Lines; an empty kind line means Sender.
                    String domain = lines[0], kind = lines[1], address = lines[2];

                    if (!IsDomain(domain, false))
                    {
                        throw Bad("The first line must be a domain name such as example.com.");
                    }

                    Boolean isRecipients = String.Equals(kind, "Recipient", StringComparison.OrdinalIgnoreCase);

                    // An empty kind is accepted as Sender; any other word than Sender or Recipient
                    // is refused.
                    if (!isRecipients && kind.Length > 0 &&
                        !String.Equals(kind, "Sender", StringComparison.OrdinalIgnoreCase))
                    {
                        throw Bad("The kind (second line) must be Sender or Recipient.");
                    }

                    if (!IsListEntry(domain, isRecipients, address))
                    {
                        throw Bad(isRecipients
                            ? "A recipient entry must be a mailbox address of the domain, or its local part."
                            : "A sender entry must be an email address or a domain name.");
                    }

                    // Lines are rejoined with "\n", so CRLF input is stored without carriage
                    // returns.
                    return new ApprovalTarget(action, String.Join("\n", lines), lines);

                case "SubmitEmailToMicrosoft":
                    var submitLines = Lines(value);

                    if (submitLines.Count != 3)
                    {
                        throw Bad("The target must be three lines: the mailbox, the Internet Message-ID " +
                            "and the verdict.");
                    }

                    if (!EmailTriageRules.IsValidAddress(submitLines[0]))
                    {
                        throw Bad("The first line must be the mailbox email address.");
                    }

                    if (!EmailTriageRules.IsValidMessageId(submitLines[1]))
                    {
                        throw Bad("The second line must be the Internet Message-ID header value (one " +
                            "line, at most 998 characters).");
                    }

                    // Checked against the three verdicts with case ignored.
                    if (!Verdicts.Contains(submitLines[2], StringComparer.OrdinalIgnoreCase))
                    {
                        throw Bad("The verdict (third line) must be notJunk, spam or phish.");
                    }

                    return new ApprovalTarget(action, String.Join("\n", submitLines), submitLines);

                case "DisableCompromisedUserAccount":
                case "RevokeCompromisedUserSessions":
                case "ResetCompromisedUserPassword":
                    // Lower-cased before validation, so the stored principal name is always lower
                    // case.
                    var userPrincipalName = value.ToLowerInvariant();

                    if (!EmailTriageRules.IsValidAddress(userPrincipalName))
                    {
                        throw Bad("The target must be the user principal name of the account, such as " +
                            "user@example.com.");
                    }

                    return new ApprovalTarget(action, userPrincipalName, new[] { userPrincipalName });

                default:
                    // Reached only if Supported gains an action this switch lacks.
                    throw Bad("This action has no approval target format.");
            }
        }

        /// <summary>
        /// The requester-independent sentence - the single source of both the
        /// ticket summary and the confirmation reader's main line.
        /// </summary>
        /// <param name="target">The validated target.</param>
        /// <param name="facts">What the tenant lookup found, or null.</param>
        /// <returns>A single-line sentence.</returns>
        public static String Headline(ApprovalTarget target, ApprovalMessageFacts facts)
        {
            IReadOnlyList<String> parts = target.Parts;

            switch (target.Action)
            {
                case "ReleaseQuarantineMessage":
                    // Identity comes from ParseTarget's identity check and is put in unchanged;
                    // Recipients adds a count only when the lookup supplied one.
                    return "Release quarantine message " + parts[0] + " to all its original recipients" + Recipients(facts) +
                        ". A release cannot be undone.";

                case "ReleaseQuarantineMessageAndAllowSender":
                    return "Release quarantine message " + parts[0] + " to all its original recipients" + Recipients(facts) +
                        " AND allow its sender, so future mail from the sender is not quarantined. A release cannot be undone.";

                case "RemediateEmail":
                    // Only the first three ids are named, e.g. five ids show three and "and 2
                    // more".
                    return "Remove " + parts.Count + " message(s) from the mailbox of every recipient (soft " +
                        "delete, restorable). NetworkMessageIds: " + FirstIds(parts) + ".";

                case "BlockTenantSenderDomain":
                    return "Block the whole sender domain " + parts[0] + " in the Microsoft 365 Tenant " +
                        "Allow/Block List. Mail from it is quarantined as phish and the organization's own " +
                        "users can no longer send to it.";

                case "AllowTenantSender":
                    // Domains are printed raw since the domain pattern already limits their
                    // characters; addresses are cleaned.
                    return "Allow sender " + (parts[0].Contains('@') ? Clean(parts[0], 200) : parts[0]) +
                        " in the Microsoft 365 Tenant Allow/Block List (at most 30 days). Mail from it is " +
                        "no longer filtered as spam or phish.";

                case "AllowSpamExpertsAddress":
                    // parts[1] may be empty, which is shown as sender, matching ParseTarget.
                    return "Allow " + (IsRecipientKind(parts[1]) ? "recipient" : "sender") + " " + Clean(parts[2], 200) +
                        " on the SpamExperts allow list of domain " + parts[0] + ". Mail is no longer " +
                        "filtered for it.";

                case "SubmitEmailToMicrosoft":
                    return "Report message " + Clean(parts[1], 200) + " in mailbox " + Clean(parts[0], 200) +
                        " to Microsoft as " + parts[2] + ".";

                case "DisableCompromisedUserAccount":
                    return "Disable the Microsoft 365 account " + Clean(parts[0], 200) + " (block sign-in) " +
                        "as a compromised user. It can be enabled again from the portal.";

                case "RevokeCompromisedUserSessions":
                    return "Revoke every sign-in session and MFA session of " + Clean(parts[0], 200) + ", so " +
                        "the user (and anyone holding a stolen token) has to sign in again.";

                case "ResetCompromisedUserPassword":
                    return "Reset the password of " + Clean(parts[0], 200) + " to a new random password. The " +
                        "old one stops working; the new password is kept in the portal like any renewed " +
                        "password, never written to the ticket.";

                default:
                    // Unreachable for a target ParseTarget accepted: the switch
                    // above covers every member of Supported.
                    return target.Action + " on " + Clean(target.Canonical.Replace('\n', ' '), 200);
            }
        }

        /// <summary>
        /// The tenant-derived line. Null when no lookup was made for the
        /// action; the degradation sentence when a lookup was made but read
        /// nothing.
        /// </summary>
        /// <param name="facts">The lookup result, or null.</param>
        /// <param name="lookedUp">Whether a lookup was made at all.</param>
        /// <returns>The fact line, or null.</returns>
        public static String FactsLine(ApprovalMessageFacts facts, Boolean lookedUp)
        {
            if (facts == null)
            {
                // Distinguishes an action with no lookup, which adds nothing, from a lookup that
                // read nothing.
                return lookedUp ? "Message details could not be read when the request was made." : null;
            }

            // The builder rewrites this exact prefix for multi-message removals; changing it
            // breaks that rewrite.
            var line = new StringBuilder("Message (text taken from the email itself, not verified):");

            if (!String.IsNullOrWhiteSpace(facts.Type))
            {
                line.Append(" type ").Append(Clean(facts.Type, 40)).Append(',');
            }

            if (!String.IsNullOrWhiteSpace(facts.Sender))
            {
                line.Append(" from ").Append(Clean(facts.Sender, MaxFactLength)).Append(',');
            }

            if (!String.IsNullOrWhiteSpace(facts.Subject))
            {
                line.Append(" subject \"").Append(Clean(facts.Subject, MaxFactLength)).Append("\",");
            }

            if (facts.Recipients != null && facts.Recipients.Count > 0)
            {
                // At most five recipients shown, each capped at 80 characters; e.g. eight gives
                // five names and "and 3 more".
                var shown = facts.Recipients.Take(5).Select(r => Clean(r, 80));
                line.Append(" to ").Append(String.Join(", ", shown));

                if (facts.Recipients.Count > 5)
                {
                    line.Append(" and ").Append(facts.Recipients.Count - 5).Append(" more");
                }

                line.Append(',');
            }
            else if (facts.RecipientCount.HasValue)
            {
                line.Append(' ').Append(facts.RecipientCount.Value.ToString(CultureInfo.InvariantCulture)).Append(" recipient(s),");
            }

            // Drops the trailing comma of the last field; with no fields the line ends "...not
            // verified):.".
            return line.ToString().TrimEnd(',') + ".";
        }

        /// <summary>
        /// Joins the parts into the single string a ticket stores at creation
        /// time.
        /// </summary>
        /// <param name="headline">Result of <see cref="Headline"/>.</param>
        /// <param name="factsLine">Result of <see cref="FactsLine"/>.</param>
        /// <param name="requestedReason">What the requester said.</param>
        /// <returns>The stored summary.</returns>
        public static String Compose(String headline, String factsLine, String requestedReason)
        {
            // The facts line is omitted when null or blank, so the headline stands alone.
            var summary = headline + (String.IsNullOrWhiteSpace(factsLine) ? String.Empty : "\n" + factsLine);
            // The reason is cleaned to one line with no markup and at most 300 characters, so it
            // cannot contain the separator, which starts with two newlines.
            var reason = Clean(requestedReason, MaxReasonLength);

            // A blank reason adds no separator, so Split then returns null for the requester's
            // part.
            return reason.Length == 0 ? summary : summary + ReasonSeparator + reason;
        }

        /// <summary>
        /// Separates the tenant-derived part from the requester's words again,
        /// for display.
        /// </summary>
        /// <param name="stored">The stored summary.</param>
        /// <returns>The part derived from the tenant, and the requester's words or null.</returns>
        public static (String Derived, String Requested) Split(String stored)
        {
            String value = stored ?? String.Empty;
            // The first occurrence is taken; the tenant-derived part is cleaned to one line and
            // never holds the separator.
            Int32 index = value.IndexOf(ReasonSeparator, StringComparison.Ordinal);

            return index < 0
                ? (value, null)
                : (value.Substring(0, index), value.Substring(index + ReasonSeparator.Length));
        }

        /// <summary>
        /// Makes text safe to place in a portlet panel and in the rendered
        /// ticket summary: no markup characters, no control or invisible
        /// characters, one line, bounded length.
        /// </summary>
        /// <param name="text">The requester text.</param>
        /// <param name="maxLength">Longest kept result, in characters.</param>
        /// <returns>The cleaned text.</returns>
        public static String Clean(String text, Int32 maxLength)
        {
            if (String.IsNullOrWhiteSpace(text))
            {
                return String.Empty;
            }

            // Bounds the work on untrusted text.
            if (text.Length > maxLength * 8)
            {
                // Caps the scan at eight times the limit, e.g. 2400 characters for a 300-character
                // reason, before the per-character work.
                text = text.Substring(0, maxLength * 8);
            }

            var builder = new StringBuilder(Math.Min(text.Length, maxLength + 8));

            foreach (Char character in text)
            {
                // Markup characters are dropped outright.
                if (character is '*' or '<' or '>' or '[' or ']' or '`')
                {
                    continue;
                }

                // Control characters, line and paragraph separators, format,
                // private-use and unassigned characters become spaces.
                Boolean unsafeCharacter = Char.IsControl(character)
                    || Char.GetUnicodeCategory(character) is
                        UnicodeCategory.LineSeparator or UnicodeCategory.ParagraphSeparator
                            or UnicodeCategory.Format or UnicodeCategory.PrivateUse
                            or UnicodeCategory.OtherNotAssigned;

                // Unsafe characters become spaces rather than disappearing, so words on either
                // side stay apart.
                builder.Append(unsafeCharacter ? ' ' : character);
            }

            // Runs of whitespace, including the inserted spaces, collapse to one.
            var result = Regex.Replace(builder.ToString(), @"\s+", " ").Trim();

            if (result.Length <= maxLength)
            {
                return result;
            }

            // One character is kept back for the ellipsis, so the result never exceeds maxLength;
            // zero or less gives just the ellipsis.
            var truncated = result.Substring(0, Math.Max(0, maxLength - 1));

            // Never leave the string ending in a lone high surrogate: it is
            // invalid UTF-16.
            if (truncated.Length > 0 && Char.IsHighSurrogate(truncated[truncated.Length - 1]))
            {
                truncated = truncated.Substring(0, truncated.Length - 1);
            }

            return truncated.TrimEnd() + "…";
        }

        /// <summary>
        /// Whether the value looks like a routable domain name.
        /// </summary>
        /// <param name="value">The candidate domain.</param>
        /// <param name="allowWildcard">Whether a leading "*." label is allowed.</param>
        /// <returns>True when the value is a domain.</returns>
        public static Boolean IsDomain(String value, Boolean allowWildcard)
        {
            // A trailing dot and case are ignored, but the caller's own value is stored as typed.
            String domain = value?.Trim().TrimEnd('.').ToLowerInvariant() ?? String.Empty;

            if (allowWildcard && domain.StartsWith("*.", StringComparison.Ordinal))
            {
                domain = domain.Substring(2);
            }

            // 253 is the longest domain name in text form.
            return domain.Length > 0 && domain.Length <= 253 && DomainPattern.IsMatch(domain);
        }

        private static Boolean IsListEntry(String domain, Boolean recipient, String address)
        {
            // Case is folded so the domain comparison below ignores case.
            String value = address.Trim().TrimEnd('.').ToLowerInvariant();

            if (!recipient)
            {
                return value.Contains('@')
                    ? EmailTriageRules.IsValidAddress(value)
                    : IsDomain(value, false);
            }

            String localPart = value;

            if (value.Contains('@'))
            {
                // A full recipient address must belong to the list's own domain; otherwise only
                // its local part is checked.
                if (!EmailTriageRules.IsValidAddress(value) || EmailTriageRules.DomainOf(value) != domain.ToLowerInvariant())
                {
                    return false;
                }

                localPart = value.Substring(0, value.LastIndexOf('@'));
            }

            // Local parts are limited to 64 characters and must not contain whitespace or list and
            // markup delimiters.
            return localPart.Length > 0 && localPart.Length <= 64 &&
                !localPart.Any(c => Char.IsWhiteSpace(c) || c is '<' or '>' or ';' or ',' or '\\' or '"' or '/');
        }

        private static Boolean IsRecipientKind(String kind) =>
            String.Equals(kind, "Recipient", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Only "\n" splits; a trailing "\r" from CRLF input is removed by the trim.
        /// </summary>
        private static List<String> Lines(String text) => text.Split('\n').Select(l => l.Trim()).ToList();

        private static String Recipients(ApprovalMessageFacts facts) =>
            facts?.RecipientCount is Int32 count
                ? " (" + count.ToString(CultureInfo.InvariantCulture) + " recipient(s))"
                : String.Empty;

        private static String FirstIds(IReadOnlyList<String> ids) =>
            String.Join(", ", ids.Take(3)) + (ids.Count > 3 ? $" and {ids.Count - 3} more" : String.Empty);

        private static ArgumentException Bad(String message) => new ArgumentException(message, "target");
    }
}
