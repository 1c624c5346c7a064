using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsPostApi.TeamsPostGet answers with.
    /// </summary>
    [DataContract]
    public class RESTTeamsPost
    {
    }
}
