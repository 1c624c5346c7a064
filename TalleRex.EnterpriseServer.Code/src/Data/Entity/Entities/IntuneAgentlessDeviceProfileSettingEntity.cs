using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneAgentlessDeviceProfileSetting (columns as TalleRex.EnterpriseServer.DataBase's Migration4559 create them).
    /// </summary>
    public partial class IntuneAgentlessDeviceProfileSettingEntity
    {
        [Key]
        public int Id { get; set; }
        public int DeviceProfileId { get; set; }
        public int SettingsCatalogId { get; set; }
        public string SettingValue { get; set; }

        [ForeignKey(nameof(SettingsCatalogId))] public IntuneSettingsCatalogEntity SettingsCatalog { get; set; }
    }
}
