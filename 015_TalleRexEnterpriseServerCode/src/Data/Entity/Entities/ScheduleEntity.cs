using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Schedule (the columns EsMapper copies to and from Schedule).
    /// </summary>
    public partial class ScheduleEntity
    {
        public DateTimeOffset? ScheduleGrabbedAt { get; set; }
    }
}
