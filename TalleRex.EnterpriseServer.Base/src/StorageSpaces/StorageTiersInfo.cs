namespace TalleRex.EnterpriseServer.Base.StorageSpaces
{
    /// <summary>
    /// Fill space storage tier information.
    /// </summary>
    public class StorageTierInfo
    {
        /// <summary>
        /// Gets or sets the physical free size bytes.
        /// </summary>
        public long PhysicalFreeSize { get; set; }

        /// <summary>
        /// Gets or sets the physical divisor size bytes.
        /// </summary>
        public long PhysicalDivisorSize { get; set; }
    }

    /// <summary>
    /// Storage space tiers general information.
    /// </summary>
    public class StorageTiersInfo
    {
        /// <summary>
        /// Gets or sets the capacity tier information.
        /// </summary>
        public StorageTierInfo CapacityTierInfo { get; set; }

        /// <summary>
        /// Gets or sets the performance tier information.
        /// </summary>
        public StorageTierInfo PerformanceTierInfo { get; set; }
    }
}
