using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ServiceItemsEntity
    {
        [ForeignKey(nameof(ItemTypeID))]
        public ServiceItemTypesEntity ItemType { get; set; }

        /// <summary>The names ObjectAuditLogController reads ItemID and ItemName under.</summary>
        [NotMapped]
        public int Id => ItemID;

        [NotMapped]
        public string Name => ItemName;
    }
}
