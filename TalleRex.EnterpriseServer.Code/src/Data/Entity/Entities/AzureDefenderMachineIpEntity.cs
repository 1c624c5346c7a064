using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureDefenderMachineIp (the columns EsMapper copies to and from WindowsDefenderMachineIpAddress).
    /// </summary>
    [Table("AzureDefenderMachineIp")]
    public partial class AzureDefenderMachineIpEntity
    {
        public int Id { get; set; }
        public string MachineId { get; set; }
        public int OrgItemId { get; set; }
        public string IpAddress { get; set; }
        public string MacAddress { get; set; }
        public string Type { get; set; }
        public string OperationalStatus { get; set; }
    }
}
