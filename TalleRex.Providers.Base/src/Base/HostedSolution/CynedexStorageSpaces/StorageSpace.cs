namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    /// <summary>
    /// A storage space with its usage, for the paged listings; StorageSpaceLite is the same space
    /// without the usage figures.
    /// </summary>
    public class StorageSpace : StorageSpaceLite
    {
        public string VolumeName { get; set; }

        public long UsedSizeBytes { get; set; }

        public long ActuallyUsedInBytes { get; set; }

        public long DiskFreeSpaceInBytes { get; set; }

        // The space's root folder and its share, as the storage-space procedures read and write them.
        public string Path { get; set; }

        public string UncPath { get; set; }
    }
}
