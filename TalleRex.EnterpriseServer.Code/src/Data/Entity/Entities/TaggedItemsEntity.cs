using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TaggedItems: a tag (TagType, TagTypeId) set by a user on a documentation item (LinkedItemType, LinkedItemId).
    /// </summary>
    public partial class TaggedItemsEntity
    {
        [Key]
        public long ID { get; set; }
        public int UserId { get; set; }
        public int TagType { get; set; }
        public int TagTypeId { get; set; }
        public int LinkedItemType { get; set; }
        public int LinkedItemId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string TagTypeName { get; set; }
    }
}
