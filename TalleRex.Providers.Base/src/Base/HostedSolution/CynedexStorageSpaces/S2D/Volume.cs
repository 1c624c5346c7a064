/*
 * Describes a volume by label, file system, path, drive letter, drive type, size and remaining
 * size, each a PsObjectProperty value, with enum types from the StorageSpaces.S2D namespace.
 */
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.StorageSpaces.S2D;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public class Volume
    {
        [PsObjectProperty]
        public string FileSystemLabel { get; set; }

        /// <summary>
        /// Reads FileSystemLabel and has no setter or PsObjectProperty mark, so label "Data" reads
        /// back as "Data".
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return FileSystemLabel;
            }
        }

        [PsObjectProperty]
        public VolumeFileSystem FileSystemType { get; set; }

        [PsObjectProperty]
        public string Path { get; set; }

        [PsObjectProperty]
        public string DriveLetter { get; set; }

        [PsObjectProperty]
        public VolumeDriveType DriveType { get; set; }

        [PsObjectProperty]
        public long Size { get; set; }

        [PsObjectProperty]
        public long SizeRemaining { get; set; }
    }
}
