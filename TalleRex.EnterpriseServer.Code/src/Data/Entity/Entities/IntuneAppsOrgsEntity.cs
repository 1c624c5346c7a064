using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneAppsOrgs (the columns EsMapper copies to and from IntuneAppsOrgs).
    /// </summary>
    public partial class IntuneAppsOrgsEntity
    {
        public Guid CompanyPortalGroupId { get; set; }
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public int IntuneAppId { get; set; }
        public Guid AppId { get; set; }
        public Guid AssignedGroupId { get; set; }
        public DateTimeOffset LastUpdated { get; set; }
    }
}
