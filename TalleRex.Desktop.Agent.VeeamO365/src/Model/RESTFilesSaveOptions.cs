using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsFileApi.TeamsFileSave sends.
    /// </summary>
    [DataContract]
    public class RESTFilesSaveOptions
    {
    }
}
