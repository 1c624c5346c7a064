using System;

namespace TalleRex.EnterpriseServer.Code.Common;

public static partial class EsCodeCommonUtils
{
    /// <summary>
    /// The parts of the text between any of the separators, empty parts left out; none for null or empty text
    /// (PackageSummaryLetterExtension's SMTP server list).
    /// </summary>
    public static string[] ParseDelimitedString(string value, char[] separators)
    {
        return string.IsNullOrEmpty(value) ? new string[0] : value.Split(separators, StringSplitOptions.RemoveEmptyEntries);
    }
}
