/*
 * Holds the result of creating a user: the integer result wrapper plus the Azure object id, both
 * data members for contract serialization.
 */
using TalleRex.Providers.ResultObjects;
using System.Runtime.Serialization;

namespace TalleRex.Providers.HostedSolution
{
    [DataContract]
    [AutoDataContract]
    public class CreateO365UserResult
    {
        [DataMember]
        public IntResult Result { get; set; }

        [DataMember]
        public string AzureObjectId { get; set; }
    }
}
