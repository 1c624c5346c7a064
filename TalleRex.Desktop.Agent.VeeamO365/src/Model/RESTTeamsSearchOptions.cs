using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupOrganizationApi.BackupOrganizationRestoreSessionsSearchTeams sends.
    /// </summary>
    [DataContract]
    public class RESTTeamsSearchOptions
    {
    }
}
