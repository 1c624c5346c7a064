/*
 * Result type carrying an MsolServicePrincipalName through the generic ValueResultObject base,
 * serialized as a data contract.
 */
using TalleRex.Providers.ResultObjects;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [DataContract]
    [AutoDataContract]
    public class MsolServicePrincipalNameResult : ValueResultObject<MsolServicePrincipalName>
    {
    }
}
