using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Common.Extensions
{
    /// <summary>
    /// Reads the comma-separated id lists that user settings hold (the check-in policy's administrators
    /// and authorizers).
    /// </summary>
    public static class SettingStringExtensions
    {
        /// <summary>
        /// "3, 7,12" gives [3, 7, 12]; a null or empty value gives an empty array. A part that is no
        /// number throws FormatException.
        /// </summary>
        public static int[] ToIntArray(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return Array.Empty<int>();

            return value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Trim())
                .Where(part => part.Length > 0)
                .Select(int.Parse)
                .ToArray();
        }
    }
}
