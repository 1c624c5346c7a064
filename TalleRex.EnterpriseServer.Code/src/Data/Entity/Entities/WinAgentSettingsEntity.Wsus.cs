using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class WinAgentSettingsEntity
    {
        /// <summary>
        /// The settings row's type (WinAgentSettingsType): for a device profile, the device type it
        /// serves (TalleRex.EnterpriseServer.DataBase's procedures match WinAgentSettings.Type against Device.DeviceType; 99 is the
        /// Default profile).
        /// </summary>
        public int Type { get; set; }

        /// <summary>The organization (service item) the row belongs to; none for a root row.</summary>
        [ForeignKey(nameof(ItemId))]
        public ServiceItemsEntity Item { get; set; }
    }
}
