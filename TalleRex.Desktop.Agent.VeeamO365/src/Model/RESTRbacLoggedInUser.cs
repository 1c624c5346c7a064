using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationRbacApi.OrganizationRbacGetLoggedInUser answers with.
    /// </summary>
    [DataContract]
    public class RESTRbacLoggedInUser
    {
    }
}
