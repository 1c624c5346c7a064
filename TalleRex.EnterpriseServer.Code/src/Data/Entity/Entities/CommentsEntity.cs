using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Comments: a comment on an item named by ItemTypeID (e.g. PACKAGE) and ItemID.
    /// </summary>
    public partial class CommentsEntity
    {
        [Key]
        public int CommentID { get; set; }
        public string ItemTypeID { get; set; }
        public int ItemID { get; set; }
    }
}
