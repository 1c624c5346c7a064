using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of the DeviceSettingsMapping view (TalleRex.EnterpriseServer.DataBase's Migration4232): a device with the settings profile that applies
    /// to it (its own, else its organization's profile for its device type).
    /// </summary>
    public partial class DeviceSettingsMappingEntity
    {
        [Key]
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public int SettingId { get; set; }
    }
}
