using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Notes: a note of a user's documentation (Note holds its text), with its log.
    /// </summary>
    public partial class NotesEntity
    {
        [Key]
        public int ID { get; set; }
        public int UserId { get; set; }
        public string Note { get; set; }
        public bool IsPrivate { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public bool UseInAIDecisionMaking { get; set; }

        public ICollection<NotesLogEntity> NotesLog { get; set; } = new List<NotesLogEntity>();
    }
}
