/*
 * Template task row: the template it belongs to, a priority, an optional code, notes, a nullable
 * parent task id, and two separate update timestamps.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Db
{
    public class ConnectWiseTemplateTask
    {
        public int Id { get; set; }

        public int TemplateId { get; set; }

        public int Priority { get; set; }

        public int? CodeId { get; set; }

        public string? Notes { get; set; }

        public DateTimeOffset LastUpdate { get; set; }

        public string? UpdatedBy { get; set; }

        /// <summary>
        /// Nullable; a task may have no parent task id.
        /// </summary>
        public int? ParentTaskId { get; set; }

        /// <summary>
        /// Held in addition to LastUpdate, and nothing here keeps the two in sync.
        /// </summary>
        public DateTimeOffset LastUpdateUtc { get; set; }
    }
}
