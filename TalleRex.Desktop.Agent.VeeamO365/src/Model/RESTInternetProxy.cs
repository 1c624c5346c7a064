using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IInternetProxySettingsApi.InternetProxySettingsGet answers with.
    /// </summary>
    [DataContract]
    public class RESTInternetProxy
    {
    }
}
