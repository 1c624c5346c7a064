using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupRepositoryApi.BackupRepositoryStartSynchronizeAction answers with.
    /// </summary>
    [DataContract]
    public class RESTRepositorySynchronizeSession
    {
    }
}
