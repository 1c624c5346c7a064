/*
 * Result type carrying an MsolServicePrincipalCredential through the generic ValueResultObject
 * base, serialized as a data contract.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class O365ApiClientCredentialResult : ValueResultObject<MsolServicePrincipalCredential>
    {
    }
}
