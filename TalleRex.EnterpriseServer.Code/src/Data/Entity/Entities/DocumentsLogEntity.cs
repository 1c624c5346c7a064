using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DocumentsLog: what a user (UserId) did to a document (DocumentId), and when.
    /// </summary>
    public partial class DocumentsLogEntity
    {
        [Key]
        public int Id { get; set; }
        public int DocumentId { get; set; }
        public int UserId { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public string Comment { get; set; }

        public DocumentsEntity Document { get; set; }
    }
}
