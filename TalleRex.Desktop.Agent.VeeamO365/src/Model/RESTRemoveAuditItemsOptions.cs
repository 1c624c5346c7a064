using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOrganizationAuditApi.OrganizationAuditExecuteRemove sends.
    /// </summary>
    [DataContract]
    public class RESTRemoveAuditItemsOptions
    {
    }
}
