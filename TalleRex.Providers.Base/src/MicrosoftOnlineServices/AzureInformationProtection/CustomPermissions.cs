/*
 * Pairs an array of user entries with the Permission values granted to them; both arrays stay null
 * until assigned.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection
{
    [DataContract]
    [AutoDataContract]
    public class CustomPermissions
    {
        [DataMember]
        public string[] Users { get; set; }

        [DataMember]
        public Permission[] Permissions { get; set; }
    }
}
