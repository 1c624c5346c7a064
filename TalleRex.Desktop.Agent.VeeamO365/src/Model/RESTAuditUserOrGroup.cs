using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationAuditApi.OrganizationAuditGet answers with.
    /// </summary>
    [DataContract]
    public class RESTAuditUserOrGroup
    {
    }
}
