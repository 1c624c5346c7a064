/*
 * Data contract for one domain's details: its authentication type, capability flags held as an
 * int, whether it is the default or initial domain, its name and root domain, and a boolean
 * status.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class O365DomainInfo
    {
        [DataMember]
        public MosDomainTypes Authentication { get; set; }

        [DataMember]
        public int Capabilities { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool IsInitial { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string RootDomain { get; set; }

        [DataMember]
        public bool Status { get; set; }
    }
}
