using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationSyncApi.OrganizationSyncGetState answers with.
    /// </summary>
    [DataContract]
    public class RESTOrganizationSyncState
    {
    }
}
