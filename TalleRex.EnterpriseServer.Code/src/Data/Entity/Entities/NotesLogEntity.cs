using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of NotesLog: what a user (UserId) did to a note (NoteId), and when.
    /// </summary>
    public partial class NotesLogEntity
    {
        [Key]
        public int Id { get; set; }
        public int NoteId { get; set; }
        public int UserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Comment { get; set; }

        public NotesEntity Note { get; set; }
    }
}
