/*
 * Describes a storage volume, deriving CSV status, total size and a usable path from its stored
 * fields.
 */
using TalleRex.CoreEnterpriseServer.ObjectModel;
using System;

namespace TalleRex.Providers.StorageSpaces.S2D
{
    public class StorageVolume
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ServiceId { get; set; }
        public string Path { get; set; }
        public string FileSystem { get; set; }
        /// <summary>
        /// Case-insensitive prefix test on the file system name; a null FileSystem gives false.
        /// </summary>
        public bool IsCSV => FileSystem?.ToLower().StartsWith("csvfs") ?? false;
        public string DriveLetter { get; set; }
        public string FileServer { get; set; }
        public long SizeBytesPerformance { get; set; }
        public long SizeBytesCapacity { get; set; }
        public long UsedSizeBytes { get; set; }
        public long ActuallyUsedSizeBytes { get; set; }
        public bool IsEmpty { get; set; }
        public bool OccupiedByHyperV { get; set; }

        public long TotalSizeBytes => SizeBytesPerformance + SizeBytesCapacity;
        /// <summary>
        /// A one-character letter such as "E" becomes "E:\" and is written back to DriveLetter, so
        /// later reads return it unchanged; null or longer values pass through as they are.
        /// </summary>
        public string RealPath => (DriveLetter??"").Length == 1 ? DriveLetter = DriveLetter + ":\\" : DriveLetter;
    }
}
