using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of VeeamO365JobSessions (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class VeeamO365JobSessionsEntity
    {
        [Key]
        public int Id { get; set; }
        public Guid VeeamId { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
        public int Status { get; set; }
        public int JobId { get; set; }
        /// <summary>The session's log lines; their rows hold no session column here, so the list stays unmapped.</summary>
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public List<VeeamO365JobSessionLogsEntity> VeeamO365JobSessionLogs { get; set; }
    }
}
