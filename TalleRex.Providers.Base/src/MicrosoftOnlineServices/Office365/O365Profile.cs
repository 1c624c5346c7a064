/*
 * Contact profile with names, email, company, culture, language and type. The constructor creates
 * an empty O365Address, so callers can set address fields without a null check. ProfileResult
 * wraps one of these.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]   
    public class O365Profile
    {
        public O365Profile()
        {
            Address = new O365Address();
        }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public O365Address Address { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string CompanyName { get; set; }

        [DataMember]
        public string Culture { get; set; }

        [DataMember]
        public string Language { get; set; }

        [DataMember]
        public string Type { get; set; }
    }
}
