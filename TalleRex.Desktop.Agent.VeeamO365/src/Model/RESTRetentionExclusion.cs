using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IGlobalRetentionExclusionSettingsApi.GlobalRetentionExclusionSettingsGlobalRetentionPolicyGet answers with.
    /// </summary>
    [DataContract]
    public class RESTRetentionExclusion
    {
    }
}
