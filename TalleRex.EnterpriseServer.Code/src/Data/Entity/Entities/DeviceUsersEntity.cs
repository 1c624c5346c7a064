using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceUsers: an organization account seen signed in on a device, and when (the columns TalleRex.EnterpriseServer.DataBase's
    /// procedures read as DU.*).
    /// </summary>
    public partial class DeviceUsersEntity
    {
        [Key]
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public int DeviceId { get; set; }
        public int? AccountID { get; set; }
        public string Name { get; set; }
        public DateTime LastHeartbeat { get; set; }
        [ForeignKey(nameof(DeviceId))] public DeviceEntity Device { get; set; }
    }
}
