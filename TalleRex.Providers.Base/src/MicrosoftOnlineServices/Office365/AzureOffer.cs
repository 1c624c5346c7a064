/*
 * Serializable data contract for an Azure offer, carrying its id, display name and URL; every
 * property is a DataMember.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class AzureOffer
    {
        [DataMember]
        public string OfferId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string OfferUrl { get; set; }
    }
}
