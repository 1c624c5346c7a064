using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SystemSettings: one property (PropertyName) of a named group of system settings (SettingsName).
    /// </summary>
    [PrimaryKey(nameof(SettingsName), nameof(PropertyName))]
    public partial class SystemSettingsEntity
    {
        public string SettingsName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
    }
}
