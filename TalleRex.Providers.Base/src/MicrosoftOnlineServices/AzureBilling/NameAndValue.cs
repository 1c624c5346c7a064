/*
 * Name and value text pair tied to a utilization record by id; UtilizationRecord uses it for info
 * fields and tags.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureBilling
{
    [DataContract]
    [AutoDataContract]
    public class NameAndValue
    {
        [DataMember]
        public long UtilizationRecordId { set; get; }

        [DataMember]
        public string Name { set; get; }

        [DataMember]
        public string Value { set; get; }
    }
}
