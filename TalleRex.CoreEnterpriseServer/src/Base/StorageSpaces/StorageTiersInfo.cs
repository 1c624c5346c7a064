/*
 * Groups the capacity and performance tier figures; each is null until assigned.
 */
namespace TalleRex.CoreEnterpriseServer.Base.StorageSpaces
{
    public class StorageTiersInfo
    {
        public StorageTierInfo CapacityTierInfo { get; set; }

        public StorageTierInfo PerformanceTierInfo { get; set; }
    }
}
