using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IInternetProxySettingsApi.InternetProxySettingsUpdate sends.
    /// </summary>
    [DataContract]
    public class RESTInternetProxyFromClient
    {
    }
}
