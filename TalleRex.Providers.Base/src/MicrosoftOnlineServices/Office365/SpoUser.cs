/*
 * User entry with display and login names, plus flags for site admin and for whether the entry is
 * a group rather than a person.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class SpoUser
    {
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string LoginName { get; set; }

        [DataMember]
        public bool IsSiteAdmin { get; set; }

        [DataMember]
        public bool IsGroup { get; set; } 
    }
}
