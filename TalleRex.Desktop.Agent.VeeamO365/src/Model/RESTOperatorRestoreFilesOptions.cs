using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ITeamsFileApi.TeamsFileOperatorRestore sends.
    /// </summary>
    [DataContract]
    public class RESTOperatorRestoreFilesOptions
    {
    }
}
