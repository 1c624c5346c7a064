using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceAppGroupMembers (columns as TalleRex.EnterpriseServer.DataBase's Migration4730 create them).
    /// </summary>
    [Table("DeviceAppGroupMembers")]
    public partial class DeviceAppGroupMemberEntity
    {
        [Key]
        public int Id { get; set; }
        public int DeviceAppGroupId { get; set; }
        public string AppName { get; set; }

        [ForeignKey(nameof(DeviceAppGroupId))] public DeviceAppGroupEntity DeviceAppGroup { get; set; }
    }
}
