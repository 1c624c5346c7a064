using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExclusionSettingsApi.ExclusionSettingsUpdate sends.
    /// </summary>
    [DataContract]
    public class RESTExclusionSettings
    {
    }
}
