using System.Web;
using System.Web.Security.AntiXss;

namespace TalleRex.Portal
{
    /// <summary>
    /// HTML encoding of user-entered text. Encode is the strict encoder (everything outside the safe
    /// character lists is escaped); EncodeOld/DecodeOld are the plain HTML entity forms that older stored
    /// values were written with.
    /// </summary>
    public static class PortalAntiXSS
    {
        public static string Encode(string value)
        {
            return value == null ? null : AntiXssEncoder.HtmlEncode(value, false);
        }

        public static string EncodeOld(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }

        public static string DecodeOld(string value)
        {
            return HttpUtility.HtmlDecode(value);
        }
    }
}
