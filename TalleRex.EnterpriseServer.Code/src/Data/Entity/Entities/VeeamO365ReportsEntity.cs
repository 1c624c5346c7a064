using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of VeeamO365Reports (columns as TalleRex.EnterpriseServer.DataBase's Migration3361, Migration4742 create them).
    /// </summary>
    public partial class VeeamO365ReportsEntity
    {
        [Key]
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public int ObjectType { get; set; }
        public string ObjectName { get; set; }
        public string VeeamObjectId { get; set; }
        public int Category { get; set; }
        public int Result { get; set; }
        public int MaxLastSeenDaysCount { get; set; }
        public DateTime? LastSeenDate { get; set; }
        public int DeviceId { get; set; }
        public int? LastSeenDaysCount { get; set; }
        public int? MinRpoDaysAllowed { get; set; }
        public DateTime? LastBackupDate { get; set; }
        public int? LastBackupDaysCount { get; set; }

        [ForeignKey(nameof(DeviceId))] public DeviceEntity Device { get; set; }
    }
}
