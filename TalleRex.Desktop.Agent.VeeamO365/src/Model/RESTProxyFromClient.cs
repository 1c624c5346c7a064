using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IProxyApi.ProxyAdd sends.
    /// </summary>
    [DataContract]
    public class RESTProxyFromClient
    {
    }
}
