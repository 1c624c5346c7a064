/*
 * Name and value string pair linked to a utilization record by UtilizationRecordId.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    [AutoDataContract]
    public class NameAndValue
    {
        public long UtilizationRecordId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
