using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsFileApi.TeamsFileSaveById sends.
    /// </summary>
    [DataContract]
    public class RESTFileSaveOptions
    {
    }
}
