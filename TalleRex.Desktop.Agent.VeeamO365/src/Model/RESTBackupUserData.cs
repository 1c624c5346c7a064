using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupUserDataApi.BackupUserDataGetUserData answers with.
    /// </summary>
    [DataContract]
    public class RESTBackupUserData
    {
    }
}
