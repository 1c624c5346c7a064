using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupOrganizationApi.BackupOrganizationRestoreSessionsSearchExchange sends.
    /// </summary>
    [DataContract]
    public class RESTSearchOptions
    {
    }
}
