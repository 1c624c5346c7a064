using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationBackupApplicationsApi.OrganizationBackupApplicationsAddBackupApplications sends.
    /// </summary>
    [DataContract]
    public class RESTBackupApplicationFromClient
    {
    }
}
