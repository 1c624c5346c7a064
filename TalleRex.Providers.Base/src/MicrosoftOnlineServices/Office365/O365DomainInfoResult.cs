/*
 * Result type carrying one O365DomainInfo through ValueResultObject, serialized as a data
 * contract.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class O365DomainInfoResult : ValueResultObject<O365DomainInfo>
    {
    }
}
