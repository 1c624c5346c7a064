/*
 * ResultObject extended with a client id Guid and a client secret text for a newly registered API
 * client.
 */
using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class O365RegisterNewApiClientResult : ResultObject
    {
        [DataMember]
        public Guid ClientId { get; set; }

        [DataMember]
        public string ClientSecret { get; set; }
    }
}
