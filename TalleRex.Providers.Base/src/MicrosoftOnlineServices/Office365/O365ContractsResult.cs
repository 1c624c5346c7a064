/*
 * Result type carrying a list of O365Contract values through the generic ValueResultObject base,
 * serialized as a data contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class O365ContractsResult : ValueResultObject<List<O365Contract>>
    {
    }
}
