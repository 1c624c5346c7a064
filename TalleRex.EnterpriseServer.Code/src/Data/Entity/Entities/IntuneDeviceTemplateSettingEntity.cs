using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of IntuneDeviceTemplateSetting (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class IntuneDeviceTemplateSettingEntity
    {
        [Key]
        public int Id { get; set; }
        public int DeviceTemplateId { get; set; }
        public int SettingsCatalogId { get; set; }
        public string SettingValue { get; set; }

        public IntuneSettingsCatalogEntity SettingsCatalog { get; set; }
    }
}
