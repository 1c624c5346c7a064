/*
 * Request data for creating a customer: the domain, user name, password and profile, all
 * serialized as DataMembers.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class O365CreateCustomer
    {
        public O365CreateCustomer()
        {
            // Profile starts as an empty object, so callers can fill in its fields without a null
            // check.
            Profile = new O365Profile();
        }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public O365Profile Profile { get; set; }
    }
}
