using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationApi.OrganizationGetCurrentOrganization answers with.
    /// </summary>
    [DataContract]
    public class RESTLoggedInOrganization
    {
    }
}
