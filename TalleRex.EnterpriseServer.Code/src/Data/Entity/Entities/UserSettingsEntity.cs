using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserSettings: one property (PropertyName) of a named settings group (SettingsName) of a user (UserID).
    /// </summary>
    [PrimaryKey(nameof(UserID), nameof(SettingsName), nameof(PropertyName))]
    public partial class UserSettingsEntity
    {
        public int UserID { get; set; }
        public string SettingsName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
    }
}
