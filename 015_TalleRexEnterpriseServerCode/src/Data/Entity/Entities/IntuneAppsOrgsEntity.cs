using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneAppsOrgs (the columns EsMapper copies to and from IntuneAppsOrgs).
    /// </summary>
    public partial class IntuneAppsOrgsEntity
    {
        public Guid CompanyPortalGroupId { get; set; }
    }
}
