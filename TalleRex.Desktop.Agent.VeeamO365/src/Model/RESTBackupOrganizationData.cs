using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IBackupOrganizationDataApi.BackupOrganizationDataGetSingleOrganizationData answers with.
    /// </summary>
    [DataContract]
    public class RESTBackupOrganizationData
    {
    }
}
