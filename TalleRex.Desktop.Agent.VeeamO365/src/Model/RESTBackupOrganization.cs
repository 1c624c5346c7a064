using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupOrganizationApi.BackupOrganizationGetByRestoreSessionId answers with.
    /// </summary>
    [DataContract]
    public class RESTBackupOrganization
    {
    }
}
