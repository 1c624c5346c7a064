namespace TalleRex.EnterpriseServer.Code.Common;

public static partial class EsCodeCommonUtils
{
    /// <summary>
    /// Null, empty or unparsable text gives defaultValue; "true"/"false" in any case parse.
    /// </summary>
    public static bool ParseBool(string value, bool defaultValue = false)
    {
        return bool.TryParse(value?.Trim(), out var result) ? result : defaultValue;
    }

    /// <summary>
    /// Null, empty or unparsable text gives defaultValue.
    /// </summary>
    public static int ParseInt(string value, int defaultValue = 0)
    {
        return int.TryParse(value?.Trim(), out var result) ? result : defaultValue;
    }
}
