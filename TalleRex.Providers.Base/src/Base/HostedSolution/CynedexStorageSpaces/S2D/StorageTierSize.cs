/*
 * Holds a maximum tier size and a divisor as longs, both marked PsObjectProperty.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public class StorageTierSize
    {
        [PsObjectProperty]
        public long TierSizeMax { get; set; }

        [PsObjectProperty]
        public long TierSizeDivisor { get; set; }
    }
}
