/*
 * Holds one storage volume's settings as a plain object with settable properties. Three read-only
 * values are derived from them: a root path from the drive letter, the total size of both tiers,
 * and the IsCSV flag from the file system name.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace TalleRex.Providers.StorageSpaces.S2D
{
    public class StorageVolume
    {
        public int Id { get; set; }
        public String Name { get; set; }
        public int ServiceId { get; set; }
        public string Path { get; set; }
        public string FileSystem { get; set; }
        public string DriveLetter { get; set; }
        public string FileServer { get; set; }
        public string RealPath
        {
            get
            {
                // A one-character letter such as "E" gives "E:\"; DriveLetter stays as it is. Null
                // yields null, and longer values pass through as they are.
                return (this.DriveLetter ?? "").Length == 1 ? String.Concat(this.DriveLetter, ":\\") : this.DriveLetter;
            }
        }
        public Int64 SizeBytesPerformance { get; set; }
        public Int64 SizeBytesCapacity { get; set; }
        public Int64 TotalSizeBytes
        {
            get
            {
                // For example, a performance size of 100 and a capacity size of 400 give a total
                // of 500.
                return this.SizeBytesPerformance + this.SizeBytesCapacity;
            }
        }
        public Int64 UsedSizeBytes { get; set; }
        public Int64 ActuallyUsedSizeBytes { get; set; }
        public Boolean IsEmpty { get; set; }
        public Boolean OccupiedByHyperV { get; set; }
        public Boolean IsCSV
        {
            get
            {
                // The prefix test ignores case, so "CSVFS_NTFS" lowercases to "csvfs_ntfs" and
                // gives true. A null FileSystem falls through the ?? to false instead of throwing.
                return this.FileSystem?.ToLower().StartsWith("csvfs") ?? false;
            }
        }
    }
}
