using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationSyncApi.OrganizationSyncStart sends.
    /// </summary>
    [DataContract]
    public class RESTOrganizationSyncOptions
    {
    }
}
