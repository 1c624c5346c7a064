using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureDefenderMachine (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class AzureDefenderMachineEntity
    {
        [Key]
        public string Id { get; set; }
        public int OrgItemId { get; set; }
        public int? DeviceId { get; set; }
        public string ComputerDnsName { get; set; }
        public DateTime? FirstSeen { get; set; }
        public DateTime? LastSeen { get; set; }
        public string OsPlatform { get; set; }
        public string OsProcessor { get; set; }
        public string LastIpAddress { get; set; }
        public string LastExternalIpAddress { get; set; }
        public string OsBuild { get; set; }
        public string HealthStatus { get; set; }
        public string RbacGroupId { get; set; }
        public string RbacGroupName { get; set; }
        public string RiskScore { get; set; }
        public string ExposureLevel { get; set; }
        public bool IsAadJoined { get; set; }
        public Guid? AadDeviceId { get; set; }
        public int? CriticalityLevel { get; set; }
    }
}
