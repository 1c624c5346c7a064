/*
 * Holds the application id and object id Guids of an Azure AD application, exposed as data
 * members.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureAD
{
    [DataContract]
    [AutoDataContract]
    public class Application
    {
        [DataMember]
        public Guid ApplicationId { get; set; }

        [DataMember]
        public Guid ObjectId { get; set; }
    }
}
