using System.Text;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// Shortens text for logs and messages: text longer than maxLength keeps its first maxLength
/// characters and gets "..." at the end. Null and text no longer than that come back as they are.
/// </summary>
public static partial class EsCodeCommonUtils
{
    public static string AutoEllipses(this string text, int maxLength)
    {
        if (text == null || text.Length <= maxLength)
            return text;
        return text.Substring(0, maxLength) + "...";
    }

    public static string AutoEllipses(this StringBuilder text, int maxLength)
    {
        return text?.ToString().AutoEllipses(maxLength);
    }
}
