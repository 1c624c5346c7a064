using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneDeviceTemplate (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class IntuneDeviceTemplateEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int PlatformType { get; set; }
        public bool BaselinePolicy { get; set; }

        [ForeignKey(nameof(IntuneDeviceTemplateSettingEntity.DeviceTemplateId))]
        public ICollection<IntuneDeviceTemplateSettingEntity> IntuneDeviceTemplateSetting { get; set; } = new List<IntuneDeviceTemplateSettingEntity>();
    }
}
