using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IRestoreSessionApi.RestoreSessionOperatorExploreAction sends.
    /// </summary>
    [DataContract]
    public class RESTOperatorExploreOptions
    {
    }
}
