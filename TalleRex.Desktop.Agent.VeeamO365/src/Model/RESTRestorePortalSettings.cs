using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IRestorePortalSettingsApi.RestorePortalSettingsGet answers with.
    /// </summary>
    [DataContract]
    public class RESTRestorePortalSettings
    {
    }
}
