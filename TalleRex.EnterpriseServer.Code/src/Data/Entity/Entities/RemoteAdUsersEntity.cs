using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of RemoteAdUsers: a directory user a device's agent reported, and the panel account it is mapped to
    /// (MapRemoteAdUser). Only the columns RemoteAdController queries.
    /// </summary>
    public partial class RemoteAdUsersEntity
    {
        [Key]
        public int ID { get; set; }
        public int DeviceId { get; set; }
        public int? MappedAccountId { get; set; }
    }
}
