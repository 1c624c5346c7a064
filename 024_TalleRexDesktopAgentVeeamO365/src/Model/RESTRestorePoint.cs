using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationRbacApi.OrganizationRbacGetLoggedInUserRestorePoints answers with. No line of the code reads or sets its members, so it declares none.
    /// </summary>
    [DataContract]
    public class RESTRestorePoint
    {
    }
}
