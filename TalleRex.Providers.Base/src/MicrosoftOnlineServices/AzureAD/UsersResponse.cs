/*
 * Holds one read's users plus a delta link. The constructor starts Users as an empty list, so
 * callers can enumerate it or add to it without a null check.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureAD
{
    [DataContract]
    [AutoDataContract]
    public class UsersResponse
    {
        [DataMember]
        public List<User> Users { set; get; }

        [DataMember]
        public string DeltaLink { get; set; }

        public UsersResponse()
        {
            Users = new List<User>();
        }
    }
}
