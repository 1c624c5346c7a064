using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationBackupAccountsApi.OrganizationBackupAccountsGetBackupAccounts answers with.
    /// </summary>
    [DataContract]
    public class RESTBackupAccount
    {
    }
}
