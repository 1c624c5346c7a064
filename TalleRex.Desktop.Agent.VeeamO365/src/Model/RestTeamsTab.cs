using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsTabApi.TeamsTabGetTab answers with.
    /// </summary>
    [DataContract]
    public class RestTeamsTab
    {
    }
}
