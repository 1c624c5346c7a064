using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Documents: a file or folder (DriveItemId) of a user's documentation drive, with its log.
    /// </summary>
    public partial class DocumentsEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserId { get; set; }
        public string DriveItemId { get; set; }
        public bool IsFolder { get; set; }
        public string ParentFolderId { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }

        public ICollection<DocumentsLogEntity> DocumentsLog { get; set; } = new List<DocumentsLogEntity>();
    }
}
