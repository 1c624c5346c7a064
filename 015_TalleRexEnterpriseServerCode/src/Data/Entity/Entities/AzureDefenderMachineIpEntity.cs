using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureDefenderMachineIp (the columns EsMapper copies to and from WindowsDefenderMachineIpAddress).
    /// </summary>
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
