using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PimAuthorizationRequiredItems (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class PimAuthorizationRequiredItemsEntity
    {
        [Key]
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public string AccessItemId { get; set; }
        public int AccessItemType { get; set; }
    }
}
