using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Base.Common.Extensions
{
    /// <summary>
    /// String helper the enterprise server's notes, group and file names use.
    /// </summary>
    public static class EsStringExtensions
    {
        /// <summary>
        /// Keeps letters, digits, '_' and '.', so the text fits a file name, a mail nickname or a note; null stays null.
        /// </summary>
        public static string RemoveSpecialCharacters(this string value)
        {
            return value == null ? null : Regex.Replace(value, @"[^\p{L}\p{N}_.]", string.Empty);
        }
    }
}
