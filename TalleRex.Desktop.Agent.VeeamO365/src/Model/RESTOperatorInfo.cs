using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationRbacApi.OrganizationRbacGetLoggedInUserOperatorInfo answers with.
    /// </summary>
    [DataContract]
    public class RESTOperatorInfo
    {
    }
}
