using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationApi.OrganizationCheckDeviceCode answers with.
    /// </summary>
    [DataContract]
    public class RESTDeviceCodeCheckResponse
    {
    }
}
