using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceLogMailRequests: a user's request to have a device's logs mailed to Email; RequestGuid travels
    /// with the command to the device and back with the zip, and UsedAtUtc is set once the letter is sent.
    /// </summary>
    public partial class DeviceLogMailRequestsEntity
    {
        [Key]
        public int Id { get; set; }
        public Guid RequestGuid { get; set; }
        public int DeviceId { get; set; }
        public int RequestedByUserId { get; set; }
        public string Email { get; set; }
        public DateTime RequestedAtUtc { get; set; }
        public DateTime ExpiresAtUtc { get; set; }
        public DateTime? UsedAtUtc { get; set; }
    }
}
