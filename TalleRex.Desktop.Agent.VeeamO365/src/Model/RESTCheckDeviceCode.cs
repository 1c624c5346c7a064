using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationApi.OrganizationCheckDeviceCode sends.
    /// </summary>
    [DataContract]
    public class RESTCheckDeviceCode
    {
    }
}
