/*
 * Data contract for an entitlement: its name, product URI, optional id, a quantity and a free-text
 * state string, all serialized as DataMembers.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class O365Entitlement
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ProductUri { get; set; }

        [DataMember]
        public Guid? Id { get; set; }

        [DataMember]
        public int Quantity { get; set; }

        [DataMember]
        public string State { get; set; }
    }
}
