using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IProxyApi.ProxyRescan sends.
    /// </summary>
    [DataContract]
    public class RESTRescanOptions
    {
    }
}
