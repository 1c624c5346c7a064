using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceAppGroups (columns as TalleRex.EnterpriseServer.DataBase's Migration4730 create them).
    /// </summary>
    [Table("DeviceAppGroups")]
    public partial class DeviceAppGroupEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int RiskLevel { get; set; }
        public DateTimeOffset LastUpdated { get; set; }

        [InverseProperty(nameof(DeviceAppGroupMemberEntity.DeviceAppGroup))] public ICollection<DeviceAppGroupMemberEntity> Members { get; set; } = new List<DeviceAppGroupMemberEntity>();
    }
}
