using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IManagementModeApi.ManagementModeGet answers with.
    /// </summary>
    [DataContract]
    public class RESTManagementMode
    {
    }
}
