using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of NotificationGroups (the columns WindowsAgentController reads; its schedules' procedures in TalleRex.EnterpriseServer.DataBase read the
    /// same table), linked to devices through NotificationGroupDevices (Migration4478).
    /// </summary>
    public partial class NotificationGroupsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int UserId { get; set; }

        public ICollection<DeviceEntity> Device { get; set; } = new List<DeviceEntity>();
    }
}
