using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationRbacApi.OrganizationRbacGetLoggedInUserEffectiveScope answers with.
    /// </summary>
    [DataContract]
    public class RESTRbacEffectiveScope
    {
    }
}
