using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupSiteDataApi.BackupSiteDataGetSiteData answers with.
    /// </summary>
    [DataContract]
    public class RESTBackupSiteData
    {
    }
}
