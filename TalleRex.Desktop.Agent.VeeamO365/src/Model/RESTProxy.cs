using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IProxyApi.ProxyAdd answers with.
    /// </summary>
    [DataContract]
    public class RESTProxy
    {
    }
}
