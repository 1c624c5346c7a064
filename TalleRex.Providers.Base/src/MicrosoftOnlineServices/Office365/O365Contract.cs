/*
 * Data contract describing one contract: its tenant, display name, default domain and contract
 * type. TenantId is nullable, so a contract can exist without a tenant id.
 */
using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class O365Contract
    {
        [DataMember]
        public Guid? TenantId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string DefaultDomainName { get; set; }

        [DataMember]
        public O365ContractTypes Type { get; set; }
    }
}
