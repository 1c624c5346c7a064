using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationApi.OrganizationOrganizationDeviceCode sends.
    /// </summary>
    [DataContract]
    public class RESTCommonDeviceCodeRequestOptions
    {
    }
}
