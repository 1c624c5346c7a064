using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceAutoDeepDiveState (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class DeviceAutoDeepDiveStateEntity
    {
        [Key]
        public int DeviceId { get; set; }
        public byte? PendingBand { get; set; }
        public DateTime? PendingSinceUtc { get; set; }
        public DateTime? LastFiredUtc { get; set; }
        public byte? LastFiredBand { get; set; }
        public string LastFiredReason { get; set; }
        public byte? LastDecision { get; set; }
        public DateTime? LastDecisionUtc { get; set; }
        public string LastDecisionReason { get; set; }
    }
}
