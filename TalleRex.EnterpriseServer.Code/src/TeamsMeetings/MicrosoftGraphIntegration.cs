using System.Text;
using System.Net;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.TeamsMeetings;

/// <summary>
/// Turns the plain-text rendering of a synced ticket into the
/// HTML body of a calendar event.
/// </summary>
internal static class SyncedInviteBody
{
    // The ticket sync's fixed fence and field shapes.
    private static readonly Regex Separator = new("^\\s*-{5,}\\s*$");
    /// <summary>
    /// Group 1 is digits only, which is why the ticket number is appended to the HTML without
    /// encoding.
    /// </summary>
    private static readonly Regex TicketLine = new(@"^\s*Ticket\s*#(\d+):\s*(.*)$");
    /// <summary>
    /// Label starts with a letter and runs at most 41 characters of letters and spaces; the value
    /// must begin with non-whitespace, so "Label:" alone is not a field.
    /// </summary>
    private static readonly Regex Field = new(@"^([A-Za-z][A-Za-z ]{0,40}):\s+(\S.*)$");
    private static readonly Regex ServiceRecordLine = new(@"^\s*View Service Record:\s*$", RegexOptions.IgnoreCase);
    private static readonly Regex Url = new(@"https?://\S+");

    /// <summary>
    /// Assembles the event body, or null when the rendered content
    /// does not carry the ticket sync's fixed shape (a customised or
    /// foreign template): the event then has no body.
    /// </summary>
    public static string ToHtml(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        // Normalises CRLF, then lone CR, so mixed line endings split into the same lines.
        string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');

        // The fixed acceptance: a ticket line and a service record
        // line. Anything else yields no body.
        string ticket = null;
        bool hasRecord = false;
        foreach (string line in lines)
        {
            Match ticketLine = TicketLine.Match(line);
            // Only the first ticket line names the link text; later ticket lines are still
            // rendered as headings.
            if (ticketLine.Success && ticket == null)
            {
                ticket = ticketLine.Groups[1].Value;
            }

            if (ServiceRecordLine.IsMatch(line))
            {
                hasRecord = true;
            }
        }

        if (ticket == null || !hasRecord)
        {
            return null;
        }

        StringBuilder html = new("<div>");
        List<(string Label, List<string> Values)> fields = new();

        // Groups consecutive field lines into one table; called before any non-field output so
        // tables and paragraphs keep the text's order.
        void FlushFields()
        {
            if (fields.Count == 0)
            {
                return;
            }

            // A field may carry several values under one label.
            html.Append("<table cellpadding=\"2\" cellspacing=\"0\">");
            foreach ((string label, List<string> values) in fields)
            {
                html.Append("<tr><td style=\"padding-right:16px;vertical-align:top\">")
                    .Append(Encode(label))
                    .Append("</td><td>")
                    .Append(string.Join("<br>", values.ConvertAll(Encode)))
                    .Append("</td></tr>");
            }

            html.Append("</table>");
            fields.Clear();
        }

        bool pendingDate = false;
        foreach (string raw in lines)
        {
            // Only trailing whitespace is trimmed here; the raw line's leading whitespace is still
            // checked below to detect continuation lines.
            string line = raw.TrimEnd();
            if (Separator.IsMatch(line))
            {
                continue;
            }

            if (string.IsNullOrWhiteSpace(line))
            {
                FlushFields();
                continue;
            }

            if (ServiceRecordLine.IsMatch(line))
            {
                FlushFields();
                // Arms the next URL-bearing line to become the service record link; lines before
                // it are handled normally.
                pendingDate = true;
                continue;
            }

            // Only the first URL on the line is used; the rest of that line is discarded.
            if (pendingDate && Url.IsMatch(line))
            {
                string url = Url.Match(line).Value;
                html.Append("<p>View service record: <a href=\"")
                    .Append(Encode(url))
                    .Append("\">Ticket #")
                    .Append(ticket)
                    .Append("</a></p>");
                // Reset so later URL lines render as ordinary linkified paragraphs.
                pendingDate = false;
                continue;
            }

            Match ticketMatch = TicketLine.Match(line);
            if (ticketMatch.Success)
            {
                FlushFields();
                html.Append("<p><b>Ticket #")
                    .Append(ticketMatch.Groups[1].Value)
                    .Append(":</b> ")
                    .Append(Encode(ticketMatch.Groups[2].Value.Trim()))
                    .Append("</p>");
                continue;
            }

            Match fieldMatch = Field.Match(line);
            if (fieldMatch.Success)
            {
                fields.Add((fieldMatch.Groups[1].Value.Trim() + ":",
                    new List<string> { fieldMatch.Groups[2].Value.Trim() }));
                continue;
            }

            // An indented value line continues a multi-value field.
            if (fields.Count > 0 && char.IsWhiteSpace(raw, 0))
            {
                fields[^1].Values.Add(line.Trim());
                continue;
            }

            FlushFields();
            // Any unrecognised line also ends the current table, so a later indented line cannot
            // join an earlier field.
            html.Append("<p>").Append(Linkify(line.Trim())).Append("</p>");
        }

        FlushFields();

        return html.Append("</div>").ToString();
    }

    private static string Encode(string value) => WebUtility.HtmlEncode(value);

    /// <summary>
    /// Encodes one rendered line, wrapping URL runs as anchors with
    /// the same encoding.
    /// </summary>
    private static string Linkify(string line)
    {
        StringBuilder output = new();
        int last = 0;

        foreach (Match match in Url.Matches(line))
        {
            output.Append(Encode(line[last..match.Index]));
            output.Append("<a href=\"").Append(Encode(match.Value)).Append("\">").Append(Encode(match.Value)).Append("</a>");
            last = match.Index + match.Length;
        }

        // Covers text after the last URL, or the whole line when there is none.
        return output.Append(Encode(line[last..])).ToString();
    }
}

/// <summary>A Microsoft Teams meeting.</summary>
public sealed class TeamsMeeting
{
    /// <summary>The Microsoft Graph online meeting id.</summary>
    public string Id { get; set; } = "";

    /// <summary>The Microsoft Teams join URL.</summary>
    public string JoinUrl { get; set; } = "";

    /// <summary>The meeting organizer.</summary>
    public string Organizer { get; set; } = "";

    /// <summary>The cross-mailbox iCalUId.</summary>
    public string ICalUId { get; set; } = "";
}

/// <summary>The relevant subset of one calendar event.</summary>
public sealed class CalendarEventInfo
{
    /// <summary>The Microsoft Graph event id.</summary>
    public string Id { get; set; } = "";

    /// <summary>The cross-mailbox iCalUId.</summary>
    public string ICalUId { get; set; } = "";

    /// <summary>The subject.</summary>
    public string Subject { get; set; } = "";

    /// <summary>Event start, UTC.</summary>
    public DateTime StartUtc { get; set; }

    /// <summary>Event end, UTC.</summary>
    public DateTime EndUtc { get; set; }

    /// <summary>The body.</summary>
    public string Body { get; set; } = "";

    /// <summary>The online meeting join URL.</summary>
    public string JoinUrl { get; set; } = "";

    /// <summary>True when this client is the organizer.</summary>
    public bool IsOrganizer { get; set; }

    /// <summary>The cancelled flag.</summary>
    public bool IsCancelled { get; set; }

    /// <summary>The attendee addresses.</summary>
    public List<string> AttendeeEmails { get; set; } = new();
}

/// <summary>One invite send's request.</summary>
public sealed class TeamsInvite
{
    /// <summary>Event subject.</summary>
    public string Subject { get; set; } = "";

    /// <summary>Event start, UTC.</summary>
    public DateTime StartUtc { get; set; }

    /// <summary>Event end, UTC.</summary>
    public DateTime EndUtc { get; set; }

    /// <summary>The attendee address.</summary>
    public string AttendeeEmail { get; set; }

    /// <summary>The assembled HTML body.</summary>
    public string BodyHtml { get; set; } = "";
}
