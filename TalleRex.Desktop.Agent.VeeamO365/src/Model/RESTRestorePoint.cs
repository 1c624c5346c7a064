using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationRbacApi.OrganizationRbacGetLoggedInUserRestorePoints answers with.
    /// </summary>
    [DataContract]
    public class RESTRestorePoint
    {
    }
}
