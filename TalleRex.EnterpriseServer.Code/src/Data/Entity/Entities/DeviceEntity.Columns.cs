using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // Columns of Device that TalleRex.EnterpriseServer.DataBase's migrations add and WindowsAgentController reads.
    public partial class DeviceEntity
    {
        public int HeartbeatCommandFlag { get; set; }
        public Guid? PrimaryUserObjectId { get; set; }
        public DateTime? PrimaryUserSyncedUtc { get; set; }
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The notification groups a device is linked to (NotificationGroupDevices; EnterpriseServerContext.OnModelCreating).
    public partial class DeviceEntity
    {
        public global::System.Collections.Generic.ICollection<NotificationGroupsEntity> NotificationGroup { get; set; } = new global::System.Collections.Generic.List<NotificationGroupsEntity>();
    }
}

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The service item (organization) a device belongs to, by Device.ItemID.
    public partial class DeviceEntity
    {
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(ItemID))] public ServiceItemsEntity ServiceItem { get; set; }
    }
}
