using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ResourceGroups: a resource group's id (Quotas.GroupID points at it).
    /// </summary>
    public class ResourceGroupsEntity
    {
        [Key]
        public int GroupID { get; set; }
    }
}
