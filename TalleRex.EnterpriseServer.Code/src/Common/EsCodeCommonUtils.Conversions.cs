namespace TalleRex.EnterpriseServer.Code.Common;

public static partial class EsCodeCommonUtils
{
    /// <summary>
    /// Reads a task or setting value (a bool, or text such as "true"/"False"); null, empty or
    /// unparsable values give defaultValue.
    /// </summary>
    public static bool ParseBool(object value, bool defaultValue = false)
    {
        if (value is bool b)
            return b;
        return bool.TryParse(value?.ToString()?.Trim(), out var result) ? result : defaultValue;
    }

    /// <summary>
    /// The number in the text; null, empty or unparsable text gives 0.
    /// </summary>
    public static int ToInt32(string value)
    {
        return ParseInt(value);
    }
}
