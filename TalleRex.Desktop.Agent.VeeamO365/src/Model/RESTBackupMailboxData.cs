using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupMailboxDataApi.BackupMailboxDataGetMailboxData answers with.
    /// </summary>
    [DataContract]
    public class RESTBackupMailboxData
    {
    }
}
