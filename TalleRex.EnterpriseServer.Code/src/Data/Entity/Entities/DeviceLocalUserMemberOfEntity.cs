using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceLocalUserMemberOf (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class DeviceLocalUserMemberOfEntity
    {
        [Key]
        public Guid Id { get; set; }
        public int DeviceId { get; set; }
        public string UserSID { get; set; }
        public string UserName { get; set; }
        public string GroupSID { get; set; }
        public string GroupName { get; set; }
        public DateTime LastUpdate { get; set; }

        // The member and the group, matched on the device and their SIDs (EnterpriseServerContext.OnModelCreating).
        public DeviceLocalUserEntity DeviceLocalUser { get; set; }
        public DeviceLocalGroupEntity DeviceLocalGroup { get; set; }
    }
}
