using System.Text;
using System.Web;

namespace TalleRex.Portal
{
    /// <summary>
    /// HTML encoding of user-entered text. Encode is the strict encoder: letters, digits, spaces and . , - _ stay,
    /// &lt; &gt; &amp; " become named entities and every other character a numeric one (Mono's System.Web has no
    /// AntiXssEncoder). EncodeOld/DecodeOld are the plain HTML entity forms that older stored values were written with.
    /// </summary>
    public static class PortalAntiXSS
    {
        public static string Encode(string value)
        {
            if (value == null) return null;
            var result = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                if (char.IsLetterOrDigit(c) || c == ' ' || c == '.' || c == ',' || c == '-' || c == '_')
                    result.Append(c);
                else if (c == '<') result.Append("&lt;");
                else if (c == '>') result.Append("&gt;");
                else if (c == '&') result.Append("&amp;");
                else if (c == '"') result.Append("&quot;");
                else result.Append("&#").Append((int)c).Append(';');
            }
            return result.ToString();
        }

        public static string EncodeOld(this string value)
        {
            return HttpUtility.HtmlEncode(value);
        }

        public static string DecodeOld(string value)
        {
            return HttpUtility.HtmlDecode(value);
        }
    }
}
