namespace TalleRex.EnterpriseServer.Base.StorageSpaces
{
    /// <summary>
    /// Sizes are in bytes. IsCsv is true only when FileSystem starts with "csvfs" in any case, so a
    /// null FileSystem reads as not CSV. TotalSizeBytes sums the two tier sizes, so 2,000 + 8,000
    /// gives 10,000.
    /// </summary>
    public class StorageVolume
    {
        /// <summary>
        /// Gets or sets volume identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of volume.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the service identifier.
        /// </summary>
        public int ServiceId { get; set; }

        /// <summary>
        /// Gets or sets the system file path of volume.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the file system of volume (CSVFS_ReFS|CSVFS_NTFS - CSV volumes, ReFS|NTFS - standalone volumes).
        /// </summary>
        public string FileSystem { get; set; }

        /// <summary>
        /// Gets a value indicating whether is it volume type CSV or not. 
        /// FileSystem property is used for inspection.
        /// </summary>
        public bool IsCsv => FileSystem?.ToLowerInvariant().StartsWith("csvfs") ?? false;

        /// <summary>
        /// Gets or sets the drive letter.
        /// </summary>
        public string DriveLetter { get; set; }

        /// <summary>
        /// Gets or sets the file server.
        /// </summary>
        public string FileServer { get; set; }

        /// <summary>
        /// Gets or sets the size volume performance (BYTES).
        /// </summary>
        public long SizeBytesPerformance { get; set; }

        /// <summary>
        /// Gets or sets the size volume capacity (BYTES).
        /// </summary>
        public long SizeBytesCapacity { get; set; }

        /// <summary>
        /// Gets total size of volume (BYTES) - performance + capacity.
        /// </summary>
        public long TotalSizeBytes => SizeBytesPerformance + SizeBytesCapacity;

        /// <summary>
        /// Gets or sets the used size of volume (BYTES).
        /// </summary>
        public long UsedSizeBytes { get; set; }

        /// <summary>
        /// The size of all folders and its files.
        /// </summary>
        public long ActuallyUsedSizeBytes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is it volume empty or not.
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [occupied by hyper v].
        /// </summary>
        public bool OccupiedByHyperV { get; set; }

        /// <summary>
        /// Real drive path.
        /// </summary>
        public string RealPath
        {
            get
            {
                if (DriveLetter?.Length == 1) return DriveLetter + @":\";
                return DriveLetter;
            }
        }
    }

    /// <summary>
    /// Volumes with pagination.
    /// </summary>
    public class StorageVolumesPaged
    {
        /// <summary>
        /// Records count.
        /// </summary>
        public int RecordsCount { get; set; }

        /// <summary>
        /// Volumes.
        /// </summary>
        public StorageVolume[] Volumes { get; set; }
    }
}
