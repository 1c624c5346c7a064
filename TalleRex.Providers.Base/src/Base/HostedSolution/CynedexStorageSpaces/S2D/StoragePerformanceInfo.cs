/*
 * Pairs a metric id string with a double value, both marked PsObjectProperty.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public class StoragePerformanceInfo
    {
        [PsObjectProperty]
        public string MetricId { get; set; }

        [PsObjectProperty]
        public double Value { get; set; }
    }
}
