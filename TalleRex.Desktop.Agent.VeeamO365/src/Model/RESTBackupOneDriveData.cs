using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupOneDriveDataApi.BackupOneDriveDataGetOneDriveData answers with.
    /// </summary>
    [DataContract]
    public class RESTBackupOneDriveData
    {
    }
}
