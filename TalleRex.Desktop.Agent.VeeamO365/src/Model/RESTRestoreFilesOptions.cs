using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsFileApi.TeamsFileRestore sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreFilesOptions
    {
    }
}
