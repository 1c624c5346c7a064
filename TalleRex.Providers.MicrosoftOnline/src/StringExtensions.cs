namespace TalleRex.Extensions
{
    /// <summary>
    /// String helpers that the Exchange Online code reads through TalleRex.Extensions.
    /// </summary>
    internal static class ProviderStringExtensions
    {
        /// <summary>
        /// Null for a null or empty string, the string itself otherwise; a PowerShell parameter
        /// then stays unset instead of being set to "".
        /// </summary>
        public static string ToNullIfEmpty(this string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Ordinal comparison ignoring case; two nulls are equal.
        /// </summary>
        public static bool EqualsCI(this string value, string other)
        {
            return string.Equals(value, other, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
