using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TimeEntryLinks: a ticket (Type 0) or customer (Type 1) linked to a time entry point; since TalleRex.EnterpriseServer.DataBase's
    /// migration 4282 the TimeEntryId column holds the point's id.
    /// </summary>
    public partial class TimeEntryLinksEntity
    {
        [Key]
        public int Id { get; set; }
        public int TimeEntryId { get; set; }
        public int Type { get; set; }
        public int? Value { get; set; }

        [ForeignKey(nameof(TimeEntryId))]
        public virtual TimeEntryPointsEntity TimeEntryPoint { get; set; }
    }
}
