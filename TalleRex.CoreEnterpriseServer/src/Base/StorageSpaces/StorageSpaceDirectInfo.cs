/*
 * Holds physical and volume capacities; free physical and used volume sizes are computed on each
 * read, so 100 total with 30 allocated reads as 70 free.
 */
namespace TalleRex.CoreEnterpriseServer.Base.StorageSpaces
{
    public class StorageSpaceDirectInfo
    {
        public long PhysicalTotalSize { get; set; }
        public long PhysicalAllocatedSize { get; set; }
        public long PhysicalFreeSize => this.PhysicalTotalSize - this.PhysicalAllocatedSize;

        public long VolumesTotalSize { get; set; }
        public long VolumesUsedSize => this.VolumesTotalSize - this.VolumeFreeSize;

        public long VolumeFreeSize { get; set; }
    }
}
