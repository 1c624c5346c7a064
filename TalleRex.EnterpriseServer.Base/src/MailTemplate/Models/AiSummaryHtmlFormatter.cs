/*
 * Turns plain summary text into HTML; null stays null.
 */
using System.Net;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public static class AiSummaryHtmlFormatter
{
    public static string ToHtml(string aiSummary)
    {
        // Encoding runs first so the inserted tags are not escaped. "\r\n" is replaced before "\n"
        // so a Windows break gives one tag, e.g. "a<b\r\nc" becomes "a&lt;b<br/>c".
        return aiSummary == null
            ? null
            : WebUtility.HtmlEncode(aiSummary).Replace("\r\n", "<br/>").Replace("\n", "<br/>");
    }
}
