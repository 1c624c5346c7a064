/*
 * Turns the bytes of an attached .eml or .msg file into one TicketEmailHeaderFacts per message.
 * Parse picks the MimeKit path or the MsgReader path. Each Add method then fills a facts object
 * from the headers, scans the text bodies for links, lists attachment names and recurses once into
 * attached messages. Both paths send headers through FillFromHeaders, so a .msg's stored transport
 * block is re-read as a MimeKit HeaderList. Every list is capped and most strings are cut by
 * Limit. A file that cannot be read becomes a note, not an exception.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MimeKit;
using static MsgReader.Outlook.Storage;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail;

/// <summary>
/// Pulls transport-level facts out of attached .eml / .msg files: the authentication results, the Return-Path,
/// the transport Message-ID, the per-hop Received chain, the links and the attachment names.
/// </summary>
public static class TicketEmailHeaderParser
{
    /// <summary>
    /// MaxAuthenticationResults also caps the DKIM signature list. MaxNestedMessages caps how many
    /// attached messages are read under one top-level message.
    /// </summary>
    public const int MaxUrls = 50;
    public const int MaxAttachmentNames = 50;
    public const int MaxAuthenticationResults = 5;
    public const int MaxReceivedIps = 10;
    public const int MaxNestedMessages = 3;

    /// <summary>
    /// MaxValueLength bounds each header-derived string through Limit. MaxUrlLength bounds each
    /// listed link separately.
    /// </summary>
    private const int MaxValueLength = 1000;
    private const int MaxUrlLength = 500;
    /// <summary>Cap on the HTML/plain body handed to the URL extractor, so a hostile GIGABYTE body cannot stall a request.</summary>
    private const int MaxScannedTextLength = 500000;

    private static readonly global::System.Text.RegularExpressions.Regex UrlRegex = new(
        @"https?://[^\s<>""'\)\]\}]+",
        global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.Compiled,
        TimeSpan.FromSeconds(2));

    /// <summary>
    /// Group 1 is the quoted target of an href attribute; spaces are allowed around "=" and just
    /// inside the opening quote.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex HrefRegex = new(
        @"href\s*=\s*[""']\s*(https?://[^""'\s>]+)",
        global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.Compiled,
        TimeSpan.FromSeconds(2));

    /// <summary>
    /// The lookarounds reject a dotted quad inside a longer run of dotted numbers, so "1.2.3.4.5"
    /// gives no match. Octet range is checked later by IPAddress.TryParse.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex Ipv4Regex = new(
        @"(?<![\d.])(?:\d{1,3}\.){3}\d{1,3}(?![\d.])", global::System.Text.RegularExpressions.RegexOptions.Compiled,
        TimeSpan.FromSeconds(2));

    /// <summary>
    /// Only bracketed IPv6 literals, with an optional "IPv6:" prefix, are taken, with the address
    /// in group 1; a bare IPv6 address in a Received header is not matched.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex Ipv6Regex = new(
        @"\[(?:IPv6:)?([0-9a-fA-F:]{3,45})\]", global::System.Text.RegularExpressions.RegexOptions.Compiled,
        TimeSpan.FromSeconds(2));

    /// <returns>False when the file is not mail at all, out the format otherwise.</returns>
    public static bool IsMessageFile(string fileName, out string format)
    {
        // The out value stays empty on every false return.
        format = string.Empty;

        if (string.IsNullOrWhiteSpace(fileName))
        {
            return false;
        }
        // Only the extension decides; the content is not inspected, so a mislabelled file fails
        // later inside Parse.
        if (fileName.EndsWith(".eml", StringComparison.OrdinalIgnoreCase)) format = "eml";
        else if (fileName.EndsWith(".msg", StringComparison.OrdinalIgnoreCase)) format = "msg";

        return format.Length > 0;
    }

    /// <summary>
    /// Any format other than "msg" (any case) goes down the EML path. Each facts object is added to
    /// the result before its nested messages are read, so a failure in a nested message still
    /// returns the facts gathered so far alongside the note.
    /// </summary>
    public static List<TicketEmailHeaderFacts> Parse(byte[] data, string format, int documentId, string fileName, List<string> notes)
    {
        var result = new List<TicketEmailHeaderFacts>();

        try
        {
            if (string.Equals(format, "msg", StringComparison.OrdinalIgnoreCase))
            {
                ParseMsg(data, documentId, fileName, result);
            }
            else
            {
                ParseEml(data, documentId, fileName, result);
            }
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            // One malformed attachment must not fail the whole run - say what happened and carry on.
            notes.Add($"'{fileName}' could not be read as {format.ToUpperInvariant()} ({ex.GetType().Name}); it was skipped.");
        }

        return result;
    }

    private static void ParseEml(byte[] data, int documentId, string fileName, List<TicketEmailHeaderFacts> result)
    {
        // The stream is read-only over the caller's buffer, and MimeMessage.Load parses the whole
        // message from it, attached messages included.
        using var stream = new MemoryStream(data, writable: false);
        var message = MimeKit.MimeMessage.Load(stream);

        AddEml(message, documentId, fileName, 0, result);
    }

    /// <summary>
    /// Level 0 is the file's own message and level 1 an attached one. Each parent's facts land in
    /// the result ahead of its children's.
    /// </summary>
    private static void AddEml(MimeKit.MimeMessage message, int documentId, string fileName, int level, List<TicketEmailHeaderFacts> result)
    {
        var facts = NewFacts(documentId, fileName, "eml", level);
        FillFromHeaders(facts, message.Headers);
        // Return-Path alone does not count as a transport header; only Received or
        // Authentication-Results do.
        facts.HasTransportHeaders = message.Headers.Contains(HeaderId.Received) || message.Headers.Contains(HeaderId.AuthenticationResults);

        // Only the text parts are scanned, not the attachment payloads.
        var bodyText = new StringBuilder();
        // The text body goes in first, so when both bodies together pass MaxScannedTextLength, the
        // HTML body is the one truncated.
        AppendLimited(bodyText, message.TextBody);
        AppendLimited(bodyText, message.HtmlBody);
        FillUrls(facts, bodyText.ToString());

        var attachmentNames = new List<string>();
        foreach (var attachment in message.Attachments)
        {
            // A MIME part with a file name is listed under that name and an attached message under
            // a fixed label. A part with no name, or of another kind, is skipped.
            var name = attachment is MimePart part ? part.FileName : attachment is MessagePart ? "attached message" : null;
            if (!string.IsNullOrWhiteSpace(name))
            {
                attachmentNames.Add(Limit(name));
            }
        }
        FillAttachmentNames(facts, attachmentNames);

        result.Add(facts);

        // Attached messages are read one level deep.
        if (level == 0)
        {
            var nested = 0;
            // Only attached messages that parsed to a MimeMessage are followed. With the cap at 3,
            // parts one to three are read; on the fourth the counter is already 3, so the note is
            // added and the loop stops.
            foreach (var part in message.BodyParts.OfType<MessagePart>().Where(p => p.Message != null))
            {
                if (nested++ >= MaxNestedMessages)
                {
                    facts.Notes.Add($"Only the first {MaxNestedMessages} attached messages were read.");
                    break;
                }
                AddEml(part.Message, documentId, fileName, level + 1, result);
            }
        }
    }

    private static void ParseMsg(byte[] data, int documentId, string fileName, List<TicketEmailHeaderFacts> result)
    {
        using var stream = new MemoryStream(data, writable: false);
        // The using scope covers the whole recursion in AddMsg, so nested attachments are read
        // before the message is disposed.
        using var message = new Message(stream, FileAccess.Read, false);

        AddMsg(message, documentId, fileName, 0, result);
    }

    /// <summary>
    /// Header facts come from the stored transport header text. Sender and subject fall back to the
    /// message properties only when those headers left them empty.
    /// </summary>
    private static void AddMsg(Message message, int documentId, string fileName, int level, List<TicketEmailHeaderFacts> result)
    {
        var facts = NewFacts(documentId, fileName, "msg", level);

        // The transport headers of a .msg hold the Authentication-Results and Received chain.
        var transport = message.TransportMessageHeaders;
        if (!string.IsNullOrWhiteSpace(transport))
        {
            // HeaderList.Load takes a Stream, not a TextReader - rendering the block back to bytes is the cheap way to reuse the folding/unfolding parser.
            using var headerStream = new MemoryStream(Encoding.UTF8.GetBytes(transport.TrimEnd() + "\r\n\r\n"));
            FillFromHeaders(facts, HeaderList.Load(headerStream));
            facts.HasTransportHeaders = true;
        }
        else
        {
            facts.Notes.Add("The message has no transport headers (a draft or a sent item), so there is no Message-ID, authentication result or sending IP.");
        }

        // Fall back to the envelope when the wire block was absent or did not name the sender.
        if (string.IsNullOrEmpty(facts.HeaderFrom) && !string.IsNullOrWhiteSpace(message.Sender?.Email))
        {
            facts.HeaderFrom = Limit(string.IsNullOrWhiteSpace(message.Sender.DisplayName)
                ? message.Sender.Email
                : message.Sender.DisplayName + " <" + message.Sender.Email + ">");
        }

        if (string.IsNullOrEmpty(facts.Subject))
        {
            facts.Subject = Limit(message.Subject ?? string.Empty);
        }

        // As in the EML path, the text body goes first and the HTML body is the one truncated at
        // the cap.
        var bodyText = new StringBuilder();
        AppendLimited(bodyText, message.BodyText);
        AppendLimited(bodyText, message.BodyHtml);
        FillUrls(facts, bodyText.ToString());

        var attachmentNames = new List<string>();
        var children = new List<Message>();
        // Attached messages are kept for recursion and listed under their subject or a fixed
        // label. File attachments without a name are left out. Anything matching neither case is
        // ignored.
        foreach (var attachment in message.Attachments)
        {
            switch (attachment)
            {
                case Message nested:
                    children.Add(nested);
                    attachmentNames.Add(Limit(string.IsNullOrWhiteSpace(nested.Subject) ? "attached message" : nested.Subject));
                    break;
                case Attachment file when !string.IsNullOrWhiteSpace(file.FileName):
                    attachmentNames.Add(Limit(file.FileName));
                    break;
            }
        }
        FillAttachmentNames(facts, attachmentNames);

        result.Add(facts);

        // All children are collected first. The note comes after the first MaxNestedMessages are
        // read, so five attached messages give three reads and one note.
        if (level == 0)
        {
            foreach (var nested in children.Take(MaxNestedMessages))
            {
                AddMsg(nested, documentId, fileName, level + 1, result);
            }
            if (children.Count > MaxNestedMessages)
            {
                facts.Notes.Add($"Only the first {MaxNestedMessages} attached messages were read.");
            }
        }
    }

    private static TicketEmailHeaderFacts NewFacts(int documentId, string fileName, string format, int level)
        => new()
        {
            DocumentId = documentId,
            FileName = fileName,
            Format = format,
            NestingLevel = level,
        };

    /// <summary>
    /// Every header-derived field is overwritten, so in AddMsg the sender and subject fallbacks
    /// must run after this call.
    /// </summary>
    private static void FillFromHeaders(TicketEmailHeaderFacts facts, HeaderList headers)
    {
        facts.HeaderFrom = Limit(GetFromHeader(headers));
        // Return-Path is stored without angle brackets, while Message-ID is re-wrapped: " abc@x "
        // and "<abc@x>" both become "<abc@x>".
        facts.MailFrom = Limit(Unbracket(headers[HeaderId.ReturnPath]));
        var messageId = headers[HeaderId.MessageId];
        facts.MessageId = Limit(messageId is { Length: > 0 } ? "<" + Unbracket(messageId) + ">" : string.Empty);
        facts.Subject = Limit(headers[HeaderId.Subject] ?? string.Empty);
        facts.Date = Limit(headers[HeaderId.Date] ?? string.Empty);

        // Recipients are set only when the whole To value parses, keeping at most 20 non-blank
        // addresses.
        if (InternetAddressList.TryParse(headers[HeaderId.To] ?? string.Empty, out var to))
        {
            facts.To = to.Mailboxes.Select(m => m.Address).Where(a => !string.IsNullOrWhiteSpace(a)).Take(20).ToList();
        }

        // Authentication-Results can repeat and each instance may carry several results - keep them all and let the model reason.
        facts.AuthenticationResults = headers
            .Where(h => h.Id == HeaderId.AuthenticationResults)
            .Select(h => Limit(Collapse(h.Value)))
            .Take(MaxAuthenticationResults)
            .ToList();

        // Only the first Received-SPF header is read, through the name indexer.
        facts.ReceivedSpf = Limit(Collapse(headers["Received-SPF"] ?? string.Empty));

        // Signatures with no d= tag are dropped before the cap, so only usable signatures count
        // toward it.
        facts.DkimSignatures = headers
            .Where(h => h.Id == HeaderId.DkimSignature)
            .Select(h => ParseDkim(h.Value))
            .Where(s => !string.IsNullOrEmpty(s.Domain))
            .Take(MaxAuthenticationResults)
            .ToList();

        // Each relay prepends its Received header, so reversing puts the hop nearest the sender
        // first. Distinct keeps the first sighting of each address, and the first public IP of the
        // oldest hop that has one becomes SenderIp.
        facts.ReceivedIps = headers
            .Where(h => h.Id == HeaderId.Received)
            .Reverse()
            .SelectMany(h => ExtractPublicIps(h.Value))
            .Distinct()
            .Take(MaxReceivedIps)
            .ToList();

        // The result is an empty string, not null, when no public address was found.
        facts.SenderIp = facts.ReceivedIps.FirstOrDefault() ?? string.Empty;
        if (facts.ReceivedIps.Count > 0)
        {
            facts.Notes.Add("SenderIp comes from the Received chain, whose oldest hops the sender can forge; prefer the Authentication-Results or Defender's sender IP when they disagree.");
        }
    }

    /// <summary>The From as the sender wrote it (e.g. "Microsoft Account Team" &lt;no-reply-account-access@example.net&gt;), display name included.</summary>
    private static string GetFromHeader(HeaderList headers)
    {
        // The indexer gives the value of the first From header.
        var value = headers[HeaderId.From];
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }
        // A From value that parses is re-rendered by MimeKit with display name and address. One
        // that does not parse is kept as its whitespace-collapsed raw text.
        if (InternetAddressList.TryParse(value, out var parsed) && parsed.Count > 0)
        {
            return parsed.ToString();
        }
        return Collapse(value);
    }

    /// <summary>
    /// Tags are split on ';', then on the first '=' only, so values that contain '=', such as
    /// base64 signature data, stay whole. "v=1; d=Example.COM; s=sel1" gives Domain "example.com"
    /// and Selector "sel1". A repeated tag keeps its last value.
    /// </summary>
    private static TicketEmailDkimSignature ParseDkim(string value)
    {
        var signature = new TicketEmailDkimSignature
        {
            Domain = string.Empty,
            Selector = string.Empty,
        };

        foreach (var tag in value.Split(';'))
        {
            var parts = tag.Split('=', 2);
            if (parts.Length != 2)
            {
                continue;
            }
            var key = parts[0].Trim();
            if (key == "d")
            {
                signature.Domain = Limit(parts[1].Trim().ToLowerInvariant());
            }
            else if (key == "s")
            {
                signature.Selector = Limit(parts[1].Trim());
            }
        }

        return signature;
    }

    /// <summary>
    /// Within one header, IPv4 hits come before IPv6 hits. Each address is re-rendered by
    /// IPAddress.ToString, so differently written forms of one address compare equal in the later
    /// Distinct.
    /// </summary>
    private static IEnumerable<string> ExtractPublicIps(string receivedValue)
    {
        foreach (global::System.Text.RegularExpressions.Match match in Ipv4Regex.Matches(receivedValue))
        {
            if (IPAddress.TryParse(match.Value, out var ip) && IsPublic(ip))
            {
                yield return ip.ToString();
            }
        }
        foreach (global::System.Text.RegularExpressions.Match match in Ipv6Regex.Matches(receivedValue))
        {
            if (IPAddress.TryParse(match.Groups[1].Value, out var ip) && IsPublic(ip))
            {
                yield return ip.ToString();
            }
        }
    }

    public static bool IsPublic(IPAddress ip)
    {
        return ExternalDnsResolverList.IsPublicAddress(ip);
    }

    /// <summary>
    /// Href targets are collected before bare URLs. The bare pattern finds most of them again, and
    /// the case-insensitive Distinct keeps the first spelling.
    /// </summary>
    private static void FillUrls(TicketEmailHeaderFacts facts, string text)
    {
        if (text.Length == 0)
        {
            return;
        }

        var matches = new List<string>();
        try
        {
            matches.AddRange(HrefRegex.Matches(text).Select(m => m.Groups[1].Value));
            matches.AddRange(UrlRegex.Matches(text).Select(m => m.Value));
        }
        catch (global::System.Text.RegularExpressions.RegexMatchTimeoutException)
        {
            // A pathological URL string must not stall the run - keep whatever was found.
            facts.Notes.Add("Link extraction timed out; the link list may be incomplete.");
        }

        var unique = matches
            .Select(u => u.TrimEnd('.', ',', ';', ':', '!', '?'))
            .Where(u => u.Length > "http://x".Length)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // The cap applies to distinct links, each cut to MaxUrlLength. The note reports the full
        // distinct count, not the listed one.
        facts.Urls = unique.Take(MaxUrls).Select(u => u.Length > MaxUrlLength ? u[..MaxUrlLength] : u).ToList();

        if (unique.Count > MaxUrls)
        {
            facts.Notes.Add($"{unique.Count} links found; the first {MaxUrls} are listed.");
        }
    }

    private static void FillAttachmentNames(TicketEmailHeaderFacts facts, List<string> names)
    {
        // The note reports the full number of names found, not the capped count.
        facts.AttachmentNames = names.Take(MaxAttachmentNames).ToList();

        if (names.Count > MaxAttachmentNames)
        {
            facts.Notes.Add($"{names.Count} attachments found; the first {MaxAttachmentNames} are listed.");
        }
    }

    /// <summary>
    /// Each call appends at most what remains of MaxScannedTextLength, plus a newline. A
    /// 400000-character text body brings the builder to 400001; an HTML body then gets 99999
    /// characters and a newline, ending at 500001. Any further call returns at once.
    /// </summary>
    private static void AppendLimited(StringBuilder builder, string text)
    {
        if (string.IsNullOrEmpty(text) || builder.Length >= MaxScannedTextLength)
        {
            return;
        }
        builder.Append(text.Length > MaxScannedTextLength - builder.Length ? text[..(MaxScannedTextLength - builder.Length)] : text);
        builder.Append('\n');
    }

    /// <summary>
    /// " &lt;a@b&gt; " becomes "a@b", and null becomes an empty string.
    /// </summary>
    private static string Unbracket(string value)
        => (value ?? string.Empty).Trim().Trim('<', '>').Trim();

    /// <summary>A transport header rarely fits on one line; flatten the folding whitespace for a readable note.</summary>
    private static string Collapse(string value)
        => global::System.Text.RegularExpressions.Regex.Replace(value ?? string.Empty, @"\s+", " ",
            global::System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1)).Trim();

    /// <summary>
    /// Keeps only the first MaxValueLength (1000) characters of a longer value.
    /// </summary>
    private static string Limit(string value)
        => value.Length <= MaxValueLength ? value : value[..MaxValueLength];
}
