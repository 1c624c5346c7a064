using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupGroupDataApi.BackupGroupDataGetSingleGroupData answers with.
    /// </summary>
    [DataContract]
    public class RESTBackupGroupData
    {
    }
}
