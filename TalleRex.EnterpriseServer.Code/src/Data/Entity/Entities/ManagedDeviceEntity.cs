using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ManagedDevice (the columns EsMapper copies to and from ManagedDevice).
    /// </summary>
    public partial class ManagedDeviceEntity
    {
        public string Ownership { get; set; }
        public string SerialNumber { get; set; }
        public bool? IsCompliant { get; set; }
        public string DisplayName { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ObjectId { get; set; }
        public bool Enabled { get; set; }
        public string OperatingSystem { get; set; }
        public string Version { get; set; }
        public string JoinType { get; set; }
        public string Owner { get; set; }
        public string UserPrincipalName { get; set; }
        public string ManagementAgent { get; set; }
        public DateTimeOffset? Registered { get; set; }
        public DateTimeOffset? Activity { get; set; }
        public string Groups { get; set; }
    }
}
