using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IHistorySettingsApi.HistorySettingsGet answers with.
    /// </summary>
    [DataContract]
    public class RESTHistorySettings
    {
    }
}
