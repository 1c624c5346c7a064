using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IServiceInstanceApi.ServiceInstanceGet answers with.
    /// </summary>
    [DataContract]
    public class RESTServiceInstance
    {
    }
}
