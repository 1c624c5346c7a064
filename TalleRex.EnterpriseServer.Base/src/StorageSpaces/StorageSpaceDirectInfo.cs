namespace TalleRex.EnterpriseServer.Base.StorageSpaces
{
    /// <summary>
    /// The information about S2D.
    /// </summary>
    public class StorageSpaceDirectInfo
    {
        /// <summary>
        /// Gets or sets the physical total size bytes.
        /// </summary>
        public long PhysicalTotalSize { get; set; }

        /// <summary>
        /// Gets or sets the physical allocated size bytes.
        /// </summary>
        public long PhysicalAllocatedSize { get; set; }

        /// <summary>
        /// Gets or sets the total volumes size.
        /// </summary>
        public long VolumesTotalSize { get; set; }

        /// <summary>
        /// Gets or sets the volume free size.
        /// </summary>
        public long VolumeFreeSize { get; set; }

        /// <summary>
        /// Gets the used volumes size.
        /// </summary>
        public long VolumesUsedSize => this.VolumesTotalSize - this.VolumeFreeSize;
    }
}
