using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IEC2ResourcesApi.EC2ResourcesGetInstanceTypeByName answers with.
    /// </summary>
    [DataContract]
    public class RESTAmazonInstanceType
    {
    }
}
