/*
 * One page of meters together with RecordsCount, which is set separately and not derived from the
 * array.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    [AutoDataContract]
    public class MetersPaged
    {
        public Meter[] Meters { get; set; }
        public int RecordsCount { get; set; }
    }
}
