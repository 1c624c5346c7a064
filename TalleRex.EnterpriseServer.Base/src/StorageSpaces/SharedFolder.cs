using System.Text.RegularExpressions;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Base.StorageSpaces
{
    /// <summary>
    /// The helper for shared folder.
    /// </summary>
    public static class SharedFolderHelper
    {
        /// <summary>
        /// Both patterns use the same character class, so any non-empty output of CorrectFolderName
        /// passes IsCorrectedFolderName.
        /// </summary>
        public const string CorrectFolderNameRegex = @"^[a-zA-Z0-9-_. ]+$";
        public const string IncorrectFolderNameCharsRegex = @"[^a-zA-Z0-9-_. ]";

        /// <summary>
        /// Corrects folder name for safety.
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        /// <returns>Corrected name</returns>
        public static string CorrectFolderName(this string folderName)
        {
            // Drops every disallowed character, then trims spaces, so " My*Folder?. " becomes
            // "MyFolder.". A name made only of disallowed characters becomes empty, and null
            // throws.
            return Regex.Replace(folderName, IncorrectFolderNameCharsRegex, "").Trim(); // by security reason leave just letters, digits, and several symbols
        }

        /// <summary>
        /// Checks that folder name is correct.
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        /// <returns>True - folder name is corrected.</returns>
        public static bool IsCorrectedFolderName(this string folderName)
        {
            // The whole name must match and hold at least one character, so an empty name fails.
            return Regex.IsMatch(folderName, CorrectFolderNameRegex);
        }
    }

    /// <summary>
    /// The folder to migrate by steps information.
    /// </summary>
    public class SpaceMigrationFolder
    {
        public SpaceMigrationFolder()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpaceMigrationFolder"/> class.
        /// </summary>
        /// <param name="folder">The folder.</param>
        public SpaceMigrationFolder(SystemFile folder)
        {
            // Copies the folder's current storage space. Domain is lowercased, so a null domain
            // throws.
            Id = folder.Id;
            PackageId = folder.PackageId;
            Name = folder.Name;
            Domain = folder.Domain.ToLower(); // by some reasons domain can be stored in registry with letters in other case
            UncPath = folder.UncPath;
            StorageSpaceId = folder.StorageSpaceId;
        }

        /// <summary>
        /// Identifier of folder.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Identifier of package.
        /// </summary>
        public int PackageId { get; set; }

        /// <summary>
        /// Name of folder.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Domain of folder.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// UNC path to folder.
        /// </summary>
        public string UncPath { get; set; }
        
        /// <summary>
        /// Identifier of storage space.
        /// </summary>
        public int StorageSpaceId { get; set; }

        /// <summary>
        /// Name of storage space.
        /// </summary>
        public string StorageSpaceName { get; set; }
        
        /// <summary>
        /// How many steps is done for folder.
        /// </summary>
        public int StepsDone { get; set; }
    }
}
