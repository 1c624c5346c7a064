using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneAgentlessDeviceProfile (columns as TalleRex.EnterpriseServer.DataBase's Migration4559 create them).
    /// </summary>
    public partial class IntuneAgentlessDeviceProfileEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int OrgItemId { get; set; }
        public int PlatformType { get; set; }
        public int OwnershipType { get; set; }

        [ForeignKey(nameof(IntuneAgentlessDeviceProfileSettingEntity.DeviceProfileId))] public ICollection<IntuneAgentlessDeviceProfileSettingEntity> IntuneAgentlessDeviceProfileSetting { get; set; } = new List<IntuneAgentlessDeviceProfileSettingEntity>();
    }
}
