using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupTeamDataApi.BackupTeamDataGetTeamData answers with.
    /// </summary>
    [DataContract]
    public class RESTBackupTeamData
    {
    }
}
