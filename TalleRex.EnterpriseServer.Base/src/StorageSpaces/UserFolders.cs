using System.Collections.Generic;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Base.StorageSpaces
{
    /// <summary>
    /// The user folders outcome.
    /// </summary>
    public class UserFoldersOutcome
    {
        /// <summary>
        /// Gets or sets the folders.
        /// </summary>
        public List<SystemFile> Folders { get; set; }

        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        public List<SystemFile> Errors { get; set; }
    }

    /// <summary>
    /// The user drive.
    /// </summary>
    public class UserDrive
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the url.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the drive letter.
        /// </summary>
        public string DriveLetter { get; set; }
    }

    /// <summary>
    /// The user drives result.
    /// </summary>
    public class UserDrivesResult
    {
        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        public UserDrivesError Error { get; set; }

        /// <summary>
        /// Kept for backward compatibility.
        /// </summary>
        [global::System.Obsolete("For back compatibility")]
        public UserDrive[] SharePointDrives { get; set; }

        /// <summary>
        /// Gets or sets the cloud folders drives.
        /// </summary>
        public UserDrive[] CloudFoldersDrives { get; set; }
    }
}
