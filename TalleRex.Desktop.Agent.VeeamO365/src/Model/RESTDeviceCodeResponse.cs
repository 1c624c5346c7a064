using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationApi.OrganizationOrganizationDeviceCode answers with.
    /// </summary>
    [DataContract]
    public class RESTDeviceCodeResponse
    {
    }
}
