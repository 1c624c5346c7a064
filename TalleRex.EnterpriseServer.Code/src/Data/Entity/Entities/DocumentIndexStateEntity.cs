using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DocumentIndexState: the indexing state of one file of a user's documentation drive (UserID, DriveItemId); IndexStatus holds a DocumentIndexStatus.
    /// </summary>
    public partial class DocumentIndexStateEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserID { get; set; }
        public string DriveId { get; set; }
        public string DriveItemId { get; set; }
        public string FileName { get; set; }
        public bool IsFolder { get; set; }
        public DateTimeOffset LastModifiedDateTime { get; set; }
        public DateTimeOffset? LastIndexedDateTime { get; set; }
        public int IndexStatus { get; set; }
        public string LastError { get; set; }
    }
}
