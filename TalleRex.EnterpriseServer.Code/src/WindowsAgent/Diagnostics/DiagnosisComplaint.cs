using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// The complaint a diagnosis run recorded for its analysis, composed from the typed text and/or the ticket
/// the request came from. Both the ticket reference and the typed text are kept, the typed text first.
/// </summary>
public static class DiagnosisComplaint
{

    /// <summary>The most characters the composed complaint holds.</summary>
    public const int MaxChars = 1000;

    private const string Separator = "\n";
    private const string Ellipsis = "...";

    private static readonly Regex Whitespace = new Regex(@"\s+", RegexOptions.Compiled);

    /// <summary>
    /// Composes the complaint; null or blank values count as "no value". Returns null when there is nothing to record.
    /// </summary>
    public static string? Compose(string? typed, int ticketId, string? summary, string? description)
    {
        var ticket = TicketText(ticketId, summary, description);
        var typedText = string.IsNullOrWhiteSpace(typed) ? null : typed.Trim();

        if (ticket == null)
        {
            return typedText;
        }

        if (typedText == null)
        {
            return Cut(ticket, MaxChars);
        }

        // When the typed text with its separator fills the limit, the ticket text is dropped and
        // only the typed text is kept.
        if (typedText.Length + Separator.Length >= MaxChars)
        {
            return Cut(typedText, MaxChars);
        }

        // The ticket text gets the room left; e.g. 900 typed characters leave 1000 - 900 - 1 = 99
        // for it.
        return typedText + Separator + Cut(ticket, MaxChars - typedText.Length - Separator.Length);
    }

    internal static string? TicketText(int ticketId, string? summary, string? description)
    {
        var s = Flatten(summary);
        var d = Flatten(description);
        if (s == null && d == null)
        {
            return null;
        }

        // A description equal to the summary is not repeated.
        var body = s == null ? d! : (d == null || d == s ? s : s + " - " + d);
        return "ConnectWise ticket #" + ticketId + ": " + body;
    }

    // Runs of whitespace, line breaks included, become single spaces.
    private static string? Flatten(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        return Whitespace.Replace(value, " ").Trim();
    }

    private static string Cut(string value, int max)
    {
        if (value.Length <= max)
        {
            return value;
        }

        // With room for no more than the ellipsis, the value is cut hard without one, so the
        // result never exceeds max.
        return max > Ellipsis.Length ? value.Substring(0, max - Ellipsis.Length) + Ellipsis : value.Substring(0, max);
    }
}
