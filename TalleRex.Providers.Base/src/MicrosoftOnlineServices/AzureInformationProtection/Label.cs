/*
 * Label with a display name, a name and a Guid. It is both Serializable and a data contract, and
 * each property carries PsObjectProperty with no explicit name, as in TeamsUser.
 */
using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection
{
    [DataContract]
    [AutoDataContract]
    [Serializable]
    public class Label
    {
        [DataMember]
        [PsObjectProperty]
        public string DisplayName { get; set; }

        [DataMember]
        [PsObjectProperty]
        public string Name { get; set; }

        [DataMember]
        [PsObjectProperty]
        public Guid Guid { get; set; }
    }
}
