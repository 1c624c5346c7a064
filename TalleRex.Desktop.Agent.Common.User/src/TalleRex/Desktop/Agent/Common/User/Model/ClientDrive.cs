using System;
using System.Linq;
using System.Management;
using TalleRex.Desktop.Agent.Common.User.Services;

namespace TalleRex.Desktop.Agent.Common.User.Model
{
    /// <summary>
    /// The kind of a mapped network drive: a cloud folder the agent maps, or any other drive.
    /// MapDriveService names the cloud folder kind CloudFolder and the mapping cache CloudFolders;
    /// both names stand for the same kind.
    /// </summary>
    public enum ClientDriveType
    {
        Other = 0,
        CloudFolder = 1,
        CloudFolders = CloudFolder
    }

    /// <summary>
    /// A network drive mapped in the user's session (a Win32_MappedLogicalDisk row).
    /// </summary>
    public class ClientDrive
    {
        public string Letter { get; set; }
        public ClientDriveType Type { get; set; }
        /// <summary>The drive's target in the normal URL form of MapDriveServiceHelper.NormalUrl.</summary>
        public string UncPath { get; set; }

        /// <summary>
        /// Builds the drive from the WMI row; it is a cloud folder when its target's host is one of
        /// the cloud folder providers (hosts in normal URL form).
        /// </summary>
        public static ClientDrive Create(string[] cloudFoldersProviders, ManagementBaseObject mappedLogicalDisk)
        {
            var uncPath = (mappedLogicalDisk["ProviderName"]?.ToString() ?? string.Empty).NormalUrl();
            var host = Uri.TryCreate(uncPath, UriKind.Absolute, out Uri uri) ? uri.Host.NormalUrl() : uncPath;
            return new ClientDrive
            {
                Letter = mappedLogicalDisk["Name"]?.ToString(),
                UncPath = uncPath,
                Type = cloudFoldersProviders.Any(p => p.EqualsUrl(host)) ? ClientDriveType.CloudFolder : ClientDriveType.Other
            };
        }
    }
}
