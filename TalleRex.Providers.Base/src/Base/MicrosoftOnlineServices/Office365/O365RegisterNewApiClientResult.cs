/*
 * Result carrying a new API client's Guid id and secret. Only members marked DataMember take part
 * in data-contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    [DataContract]
    public class O365RegisterNewApiClientResult : ResultObjects.ResultObject
    {
        [DataMember]
        public Guid ClientId { get; set; }

        [DataMember]
        public string ClientSecret { get; set; }
    }
}
