using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsFileApi.TeamsFileRestoreById sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreFileOptions
    {
    }
}
