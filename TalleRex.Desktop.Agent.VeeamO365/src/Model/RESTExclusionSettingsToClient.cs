using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExclusionSettingsApi.ExclusionSettingsGet answers with.
    /// </summary>
    [DataContract]
    public class RESTExclusionSettingsToClient
    {
    }
}
