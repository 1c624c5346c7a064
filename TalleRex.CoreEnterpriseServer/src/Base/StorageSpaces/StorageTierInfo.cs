/*
 * Pair of size figures for one storage tier.
 */
namespace TalleRex.CoreEnterpriseServer.Base.StorageSpaces
{
    public class StorageTierInfo
    {
        public long PhysicalFreeSize { get; set; }
        public long PhysicalDivisorSize { get; set; }
    }
}
