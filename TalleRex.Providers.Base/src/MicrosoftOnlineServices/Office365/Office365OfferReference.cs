/*
 * Links an offer id to its parent offer id, both plain strings in the contract.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class Office365OfferReference
    {
        [DataMember]
        public string OfferId { get; set; }

        [DataMember]
        public string ParentOfferId { get; set; }
    }
}
