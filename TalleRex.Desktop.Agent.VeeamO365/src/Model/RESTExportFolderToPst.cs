using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupOrganizationApi.BackupOrganizationRestoreSessionsAction sends.
    /// </summary>
    [DataContract]
    public class RESTExportFolderToPst
    {
    }
}
