/*
 * String extensions that strip or check folder names against one allowed set of letters, digits
 * and a few punctuation characters.
 */
using System.Text.RegularExpressions;

namespace TalleRex.CoreEnterpriseServer.Base.StorageSpaces
{
    public static class SharedFolderHelper
    {
        public const string CorrectFolderNameRegex = @"^[a-zA-Z0-9-_. ]+$";
        public const string IncorrectFolderNameCharsRegex = @"[^a-zA-Z0-9-_. ]";

        public static string CorrectFolderName(this string folderName)
        {
            // Removes disallowed characters before trimming, so "a/ b " becomes "a b"; a name made
            // only of disallowed characters becomes empty, which IsCorrectedFolderName rejects.
            return Regex.Replace(folderName, IncorrectFolderNameCharsRegex, "").Trim();
        }

        public static bool IsCorrectedFolderName(this string folderName)
        {
            return Regex.IsMatch(folderName, CorrectFolderNameRegex);
        }
    }
}
