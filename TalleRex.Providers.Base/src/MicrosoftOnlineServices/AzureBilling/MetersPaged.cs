/*
 * Meter array for one page plus a record count, both serialized as data members.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureBilling
{
    [DataContract]
    [AutoDataContract]
    public class MetersPaged
    {
        [DataMember]
        public Meter[] Meters { get; set; }

        [DataMember]
        public int RecordsCount { get; set; }
    }
}
