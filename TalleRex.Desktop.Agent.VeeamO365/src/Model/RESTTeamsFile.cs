using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsFileApi.TeamsFileGet answers with.
    /// </summary>
    [DataContract]
    public class RESTTeamsFile
    {
    }
}
