namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class UserRolesEntity
    {
        // UserRoles.OrgItemId (INT NULL since TalleRex.EnterpriseServer.DataBase's Migration4925; indexed with TemplateId and Name): the organization
        // that owns the role; null for a template that belongs to no organization.
        public int? OrgItemId { get; set; }
    }
}
