using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SchedulerInstances: one scheduler service (machine name and service path), its
    /// heartbeat and its master lease (TalleRex.EnterpriseServer.DataBase's Migration2023 and Migration4643).
    /// </summary>
    public partial class SchedulerInstancesEntity
    {
        [Key]
        public int Id { get; set; }
        public string MachineName { get; set; }
        public string ServicePath { get; set; }
        public DateTimeOffset? LastHeartbeat { get; set; }
        public bool IsMaster { get; set; }
        public DateTimeOffset? MasterLeaseExpiry { get; set; }
    }
}
