/*
 * Data contract for a postal address, together with the contact's first and last name and a phone
 * number. All of these are plain strings serialized as DataMembers, and none is validated or
 * required here, so any may be null.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class O365Address
    {
        [DataMember]
        public string AddressLine1 { get; set; }

        [DataMember]
        public string AddressLine2 { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string Country { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string PostalCode { get; set; }

        [DataMember]
        public string Region { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }
    }
}
