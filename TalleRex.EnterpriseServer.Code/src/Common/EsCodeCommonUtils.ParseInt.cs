namespace TalleRex.EnterpriseServer.Code.Common;

public static partial class EsCodeCommonUtils
{
    /// <summary>
    /// Null, empty or unparsable text gives defaultValue.
    /// </summary>
    public static int ParseInt(string value, int defaultValue = 0)
    {
        return int.TryParse(value?.Trim(), out var result) ? result : defaultValue;
    }
}
