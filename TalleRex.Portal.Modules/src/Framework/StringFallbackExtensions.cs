namespace TalleRex.Extensions
{
    /// <summary>A text, or the fallback when it is null or empty (the settings screens' default values).</summary>
    public static class StringFallbackExtensions
    {
        public static string IsNullOrEmptyThen(this string value, string fallback)
        {
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
