/*
 * Reads SpamExperts filter-log lines and builds one record per classified message, keeping only
 * messages whose sender or recipient domain is in the given scope. Parse walks the lines once.
 * Lines matching the classification head become messages through ParseClassification. Lines
 * carrying an id before STATUS_UPDATE are collected as delivery attempts, keyed by message id and
 * recipient. After all lines are read, each kept message gets its matching attempts sorted oldest
 * first, and the messages are returned newest first. Fields does the KEY=VALUE splitting for both
 * kinds of line, and Explain turns a verdict into plain wording.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.Providers.Base.EmailSecurity;

namespace TalleRex.EnterpriseServer.Code.EmailSecurity
{
    /// <summary>
    /// Turns SpamExperts filter-log lines into one record per message.
    ///
    /// A classification line starts with `INFO &lt;id&gt; , &lt;node&gt; , &lt;date&gt; , `
    /// followed by ` , KEY=VALUE` pairs. Delivery lines carry the message id before
    /// STATUS_UPDATE and are attached to the message (and recipient) they belong to.
    /// </summary>
    public static class SpamExpertsMailLogParser
    {
        // Keys are matched preceded by " , " so that KEY=VALUE text inside a value
        // is not mistaken for a field.
        private static readonly string[] ClassificationKeys = new string[]
        {
            "SENDER_HOST", "HELO", "SENDER_IP", "SENDER_LOCATION", "AUTH_USER",
            "IDENTITY", "FWD", "S", "R", "D", "From", "To", "CC", "Subject",
            "MAIN_CLASS", "SUB_CLASS", "STATUS", "PRODUCT"
        };

        /// <summary>
        /// Keys looked for in delivery lines; the message id is removed from the text before these
        /// are read, so STATUS_UPDATE sits after a " , " separator like the other keys.
        /// </summary>
        private static readonly string[] DeliveryKeys = new string[]
        {
            "D", "R", "STATUS_UPDATE", "DELIVERY_DATA", "DELIVERY_DATE",
            "DELIVERY_host", "DELIVERY_IP", "AUTH_DOMAIN", "S", "PRODUCT"
        };

        /// <summary>
        /// The match ends on the " , " after the timestamp, so the text after head.Length starts
        /// directly with the first key and no separator.
        /// </summary>
        private static readonly Regex ClassificationHead = new Regex(
            @"^INFO (?<id>[0-9A-Za-z]{6}-[0-9A-Za-z]{6}-[0-9A-Za-z]{2}) , (?<node>[^ ,]+) , (?<time>[0-9]{4}-[0-9]{2}-[0-9]{2} [0-9]{2}:[0-9]{2}:[0-9]{2}) , ",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Finds the message id of a delivery line; the id must be followed directly by " ,
        /// STATUS_UPDATE=", so only status-update lines qualify.
        /// </summary>
        private static readonly Regex DeliveryId = new Regex(
            @" , (?<id>[0-9A-Za-z]{6}-[0-9A-Za-z]{6}-[0-9A-Za-z]{2}) , STATUS_UPDATE=",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public static List<SpamExpertsMailLogMessage> Parse(
            IEnumerable<EmailSecurityMailLogLine> lines,
            ICollection<string> scopeDomains)
        {
            // Scope entries are lowercased and compared ignoring case; Address and the sender path
            // lowercase addresses too, so DomainOf results match regardless of how the log spelled
            // them.
            HashSet<string> scope = new HashSet<string>(
                scopeDomains.Select(d => d.ToLowerInvariant()),
                StringComparer.OrdinalIgnoreCase);

            var messages = new List<SpamExpertsMailLogMessage>();
            // Attempts are held until every line is read, because a delivery line can appear
            // before or after the classification line of its message.
            var attempts =
                new List<(string MessageId, string Recipient, SpamExpertsDeliveryAttempt Attempt)>();

            foreach (EmailSecurityMailLogLine line in lines ?? Enumerable.Empty<EmailSecurityMailLogLine>())
            {
                // A null line gives empty text, which matches neither regex and is skipped, so
                // line.TimeUtc below is only read for non-null lines.
                string text = (line?.Text) ?? string.Empty;

                Match head = ClassificationHead.Match(text);

                if (head.Success)
                {
                    SpamExpertsMailLogMessage message = ParseClassification(
                        text.Substring(head.Length),
                        head,
                        line);

                    // A classification with neither a sender nor a full recipient comes back null
                    // and is dropped, as is one outside the scope.
                    if (message != null && InScope(message, scope))
                    {
                        messages.Add(message);
                    }
                    continue;
                }

                Match delivery = DeliveryId.Match(text);

                // Both conditions are needed: classification lines were already handled above, so
                // anything reaching here must be an INFO line that names an id before
                // STATUS_UPDATE.
                if (delivery.Success == false
                    || text.StartsWith("INFO ", StringComparison.Ordinal) == false)
                {
                    continue;
                }

                // Removing " , id , " leaves " , STATUS_UPDATE=" as an ordinary pair; Replace
                // removes every copy of that id sequence, not only the first.
                var fields = Fields(
                    text.Substring("INFO ".Length)
                        .Replace(" , " + delivery.Groups["id"].Value + " , ", " , "),
                    DeliveryKeys);

                // An attempt whose R or D is missing gets an empty recipient, which the join below
                // treats as belonging to every recipient of that id.
                string recipient = Address(Get(fields, "R"), Get(fields, "D"));

                attempts.Add((
                    delivery.Groups["id"].Value,
                    recipient,
                    new SpamExpertsDeliveryAttempt
                    {
                        TimeUtc = ParseTime(Get(fields, "DELIVERY_DATE")) ?? line.TimeUtc,
                        Status = Get(fields, "STATUS_UPDATE"),
                        Host = Get(fields, "DELIVERY_host"),
                        Response = Truncate(Get(fields, "DELIVERY_DATA"), 400)
                    }));
            }

            foreach (SpamExpertsMailLogMessage message in messages)
            {
                // Attempts match on message id, then either carry no recipient or name this
                // message's recipient ignoring case; they are ordered by time ascending, while the
                // messages themselves are returned in descending time.
                message.Deliveries = attempts
                    // A bounce is sent for each local recipient, each line naming that recipient: never attach one recipient's line to another
                    .Where(d => d.MessageId == message.MessageId
                        && (d.Recipient.Length == 0
                            || string.Equals(d.Recipient, message.Recipient, StringComparison.OrdinalIgnoreCase)))
                    .Select(d => d.Attempt)
                    .OrderBy(a => a.TimeUtc)
                    .ToList();
            }

            return messages
                .OrderByDescending(m => m.TimeUtc)
                .ToList();
        }

        /// <summary>
        /// rest is the text after the head match, so it has no leading separator yet; Fields needs
        /// every key to be preceded by " , ".
        /// </summary>
        private static SpamExpertsMailLogMessage ParseClassification(
            string rest,
            Match head,
            EmailSecurityMailLogLine line)
        {
            // PRODUCT may follow a bare ", " instead of " , "
            var fields = Fields(
                " , " + rest.Replace(", PRODUCT=", " , PRODUCT="),
                ClassificationKeys);

            // The sender is lowercased so DomainOf and the scope check see one spelling.
            string sender = Get(fields, "S").ToLowerInvariant();
            string recipient = Address(Get(fields, "R"), Get(fields, "D"));

            if (recipient.Length == 0 && sender.Length == 0)
            {
                return null;
            }

            // Any key that is absent becomes an empty string through Get, so no property here is
            // null; Direction is Outbound only for PRODUCT "out", and a missing PRODUCT counts as
            // Inbound.
            var message = new SpamExpertsMailLogMessage
            {
                MessageId = head.Groups["id"].Value,
                Node = head.Groups["node"].Value,
                TimeUtc = ParseTime(head.Groups["time"].Value) ?? line.TimeUtc,
                Direction = string.Equals(Get(fields, "PRODUCT"), "out", StringComparison.OrdinalIgnoreCase)
                    ? "Outbound"
                    : "Inbound",
                Sender = sender,
                Recipient = recipient,
                HeaderFrom = Truncate(Get(fields, "From"), 200),
                HeaderTo = Truncate(Get(fields, "To"), 300),
                Subject = Truncate(Get(fields, "Subject"), 300),
                SenderIp = Get(fields, "SENDER_IP"),
                SenderHost = Get(fields, "SENDER_HOST"),
                SenderCountry = Get(fields, "SENDER_LOCATION"),
                Class = Get(fields, "MAIN_CLASS").ToLowerInvariant(),
                SubClass = Get(fields, "SUB_CLASS").ToLowerInvariant(),
                Status = Get(fields, "STATUS").ToLowerInvariant()
            };

            // Class, SubClass and Status are lowercased above, which is the form the literal cases
            // in Explain compare against.
            message.Meaning = Explain(message.Class, message.SubClass, message.Status);

            return message;
        }

        private static bool InScope(
            SpamExpertsMailLogMessage message,
            HashSet<string> scope)
        {
            // A message is kept when either side belongs to a scope domain, so mail both to and
            // from the customer's domains is included.
            return scope.Contains(DomainOf(message.Recipient)) || scope.Contains(DomainOf(message.Sender));
        }

        private static string DomainOf(string address)
        {
            int at = address.LastIndexOf('@');

            return at < 0 ? string.Empty : address.Substring(at + 1);
        }

        private static string Address(string local, string domain)
        {
            local = local.Trim().ToLowerInvariant();
            domain = domain.Trim().ToLowerInvariant();

            // Both parts must be non-empty after trimming, otherwise the result is empty rather
            // than a half address.
            return local.Length == 0 || domain.Length == 0 ? string.Empty : local + "@" + domain;
        }

        /// <summary>
        /// Reads ` , KEY=VALUE` pairs out of a line, remembering only the keys that were asked
        /// for and reading each up to the next recognised key so a value that itself contains
        /// " , " cannot split in two.
        /// </summary>
        private static Dictionary<string, string> Fields(string text, string[] keys)
        {
            var found = new Dictionary<string, string>(StringComparer.Ordinal);

            var positions = new List<(int Index, string Key)>();

            foreach (string key in keys)
            {
                // A key only counts when it follows " , " and is followed by "=", so "S" does not
                // match the start of "SENDER_HOST=". Only the first occurrence of each key is
                // found.
                string pair = " , " + key + "=";

                int index = text.IndexOf(pair, StringComparison.Ordinal);

                // The text may open with the key itself and no separator; that case is recorded at
                // index 0.
                if (index < 0 && text.StartsWith(key + "=", StringComparison.Ordinal))
                {
                    positions.Add((0, key));
                }
                else if (index >= 0)
                {
                    positions.Add((index, key));
                }
            }

            positions.Sort((a, b) => a.Index.CompareTo(b.Index));

            for (int i = 0; i < positions.Count; i++)
            {
                (int index, string key) = positions[i];

                // A key at index 0 with no leading separator skips only "KEY="; every other key
                // skips " , KEY=".
                int start = index == 0 && text.StartsWith(key + "=", StringComparison.Ordinal)
                    ? key.Length + 1
                    : index + (" , " + key + "=").Length;

                int end = i + 1 < positions.Count ? positions[i + 1].Index : text.Length;

                // This check keeps Substring from getting a negative length if the next recorded
                // position falls before this value's start.
                if (end >= start)
                {
                    // Trimming strips the spaces and the trailing comma left before the next
                    // separator, including the extra space that ParseClassification's PRODUCT
                    // rewrite can leave.
                    found[key] = text.Substring(start, end - start).Trim().TrimEnd(',').Trim();
                }
            }

            return found;
        }

        private static string Get(Dictionary<string, string> fields, string key)
        {
            return fields.TryGetValue(key, out var value) ? value : string.Empty;
        }

        private static DateTime? ParseTime(string value)
        {
            // The log time is read as UTC and kept as UTC; null, padded or otherwise malformed
            // text yields null, and callers fall back to the line's own time.
            return DateTime.TryParseExact(
                value?.Trim(),
                "yyyy-MM-dd HH:mm:ss",
                CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
                out DateTime parsed)
                ? parsed
                : null;
        }

        private static string Truncate(string value, int max)
        {
            // Values longer than max are cut to max characters plus an ellipsis, so the result can
            // be one character longer than max.
            return value.Length > max ? value.Substring(0, max) + "…" : value;
        }

        /// <summary>
        /// Says what one verdict means in plain words: the class and subclass, then what
        /// happened to the message, and for a quarantined message how it can be released.
        /// A class or subclass without its own wording is reported as it was classified.
        /// </summary>
        public static string Explain(string mainClass, string subClass, string status)
        {
            // Describes what happened to the message; a status without its own wording is shown as
            // "Status x.", and an empty status adds nothing.
            string snapshot = status switch
            {
                "quarantined" => "Held in the gateway quarantine; it was not delivered.",
                "rejected" => "Refused during the SMTP session; it was not delivered and the "
                    + "sending server got the error (the sender may have a bounce).",
                "queued" => "Passed on for delivery (see the delivery attempts).",
                _ => string.IsNullOrEmpty(status) ? string.Empty : "Status " + status + "."
            };

            // Fallback wording used when a class or subclass has no text of its own, e.g.
            // "Classified spam (other)."; an empty class gives no fallback.
            string classified = string.IsNullOrEmpty(mainClass)
                ? string.Empty
                : "Classified " + mainClass + (string.IsNullOrEmpty(subClass) ? string.Empty : " (" + subClass + ")") + ".";

            // Cases compare exact lowercase strings, as ParseClassification supplies them; prefix
            // cases such as "statistical" and "match-set" come after the exact ones so they only
            // catch the remaining subclasses.
            string verdict = mainClass switch
            {
                "spam" => subClass switch
                {
                    "combined" => "The content filter's combined score crossed the spam threshold; "
                        + "no single rule decided it. This is where legitimate mail with "
                        + "invoice, payment, transfer or bank-statement wording lands as a "
                        + "false positive.",
                    "urlbl" => "A link in the message is on a URL block list.",
                    "dnsbl" => "The sending server's IP address is on a DNS block list "
                        + "(sender reputation), not a content verdict.",
                    "heuristic" => "Heuristic rules matched (structure and content patterns "
                        + "typical of spam).",
                    "pattern" => "A known spam pattern matched.",
                    "contact-box" => "A contact-form spam pattern matched.",
                    "invalid-recipient" => "The recipient address does not exist at the "
                        + "gateway (a mailbox or alias that is unknown or not synchronized).",
                    "invalid-domain" => "The sender's domain is invalid or does not resolve.",
                    _ when subClass.StartsWith("statistical", StringComparison.Ordinal) =>
                        "The statistical (learned) filter scored it as spam.",
                    _ when subClass.StartsWith("match-set", StringComparison.Ordinal) =>
                        "A gateway rule set matched.",
                    _ => classified
                },
                "phish" => subClass switch
                {
                    "spf" => "The sending server is not allowed by the sender domain's SPF "
                        + "record (spoofing or a missing SPF include).",
                    "dmarc-quarantine" => "The message failed DMARC and the sender domain's "
                        + "policy is quarantine.",
                    "dmarc-reject" => "The message failed DMARC and the sender domain's policy "
                        + "is reject.",
                    "pattern" or "pattern-remote" => "A phishing pattern matched. When the same "
                        + "legitimate sender is held across many domains this is a gateway-wide "
                        + "false positive.",
                    _ => classified
                },
                "blacklisted" => subClass switch
                {
                    "sender" => "The sender is on a block list of the domain or the gateway.",
                    _ when subClass.StartsWith("rule-", StringComparison.Ordinal) =>
                        "A gateway block rule matched (" + subClass.Substring(5).Replace('_', ' ') + ").",
                    _ => classified
                },
                "whitelisted" => subClass switch
                {
                    "sender" => "The sender is on an allow list, so filtering was skipped.",
                    "internal" => "Internal mail, not filtered.",
                    _ when subClass.StartsWith("rule-", StringComparison.Ordinal) =>
                        "A gateway allow rule matched (" + subClass.Substring(5).Replace('_', ' ')
                        + "), so filtering was skipped.",
                    _ => classified
                },
                "unknown" => subClass switch
                {
                    "ratelimited" => "Refused because the sender exceeded the gateway's rate limit.",
                    "recipient-verification" => "Refused because the recipient could not be verified "
                        + "with the destination server.",
                    _ => classified
                },
                "greylist" => "Greylisted: temporarily deferred; a real mail server retries within minutes, so a single entry is normal.",
                "unsure" => "The filter was unsure; the message was not held.",
                "not-spam" => "Judged clean.",
                _ => classified
            };

            // The release note is added only for quarantined messages and begins with a space so
            // it joins the status sentence.
            string release = status == "quarantined"
                ? " The SpamExperts admin API has no release call: release it in the "
                    + "SpamExperts control panel by this message id, or from the recipient's "
                    + "quarantine report. For a trusted sender, AllowSpamExpertsAddress (with "
                    + "an approval) stops it being held again."
                : string.Empty;

            // Trim removes the leading space when verdict is empty; e.g. class "spam", subclass
            // "dnsbl", status "rejected" gives the block-list sentence followed by the
            // refused-during-SMTP sentence.
            return (verdict + " " + snapshot + release).Trim();
        }
    }
}
