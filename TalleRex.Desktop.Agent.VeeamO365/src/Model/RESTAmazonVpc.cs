using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IEC2ResourcesApi.EC2ResourcesGetVirtualPrivateCloudByName answers with.
    /// </summary>
    [DataContract]
    public class RESTAmazonVpc
    {
    }
}
