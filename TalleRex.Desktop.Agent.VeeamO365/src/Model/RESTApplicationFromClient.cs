using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IApplicationApi.ApplicationCreateApplication sends.
    /// </summary>
    [DataContract]
    public class RESTApplicationFromClient
    {
    }
}
