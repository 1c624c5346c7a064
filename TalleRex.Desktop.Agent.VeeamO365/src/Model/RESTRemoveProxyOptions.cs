using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IProxyApi.ProxyRemoveAction sends.
    /// </summary>
    [DataContract]
    public class RESTRemoveProxyOptions
    {
    }
}
