using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Riok.Mapperly.Abstractions;

// The Defender machine's address and tag rows (TalleRex.EnterpriseServer.DataBase Migration4359: AzureDefenderMachineIp/AzureDefenderMachineTag,
// MachineId references AzureDefenderMachine) and the navigations MicrosoftOnlineServicesController.DefenderMachinesAndBackupReports syncs them
// through. EsMapper leaves the navigations out.
namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class AzureDefenderMachineEntity
    {
        [MapperIgnore] [InverseProperty(nameof(AzureDefenderMachineIpEntity.AzureDefenderMachine))]
        public List<AzureDefenderMachineIpEntity> AzureDefenderMachineIp { get; set; } = new List<AzureDefenderMachineIpEntity>();

        [MapperIgnore] [InverseProperty(nameof(AzureDefenderMachineTagEntity.AzureDefenderMachine))]
        public List<AzureDefenderMachineTagEntity> AzureDefenderMachineTag { get; set; } = new List<AzureDefenderMachineTagEntity>();
    }

    public partial class AzureDefenderMachineIpEntity
    {
        [MapperIgnore] [ForeignKey(nameof(MachineId))] public AzureDefenderMachineEntity AzureDefenderMachine { get; set; }
    }

    public partial class AzureDefenderMachineVulnerabilityEntity
    {
        [MapperIgnore] [ForeignKey(nameof(MachineId))] public AzureDefenderMachineEntity AzureDefenderMachine { get; set; }
    }

    /// <summary>
    /// A row of AzureDefenderMachineTag (TalleRex.EnterpriseServer.DataBase Migration4359).
    /// </summary>
    [Table("AzureDefenderMachineTag")]
    public partial class AzureDefenderMachineTagEntity
    {
        [Key] public int Id { get; set; }
        public string MachineId { get; set; }
        public int OrgItemId { get; set; }
        public string Tag { get; set; }
        [ForeignKey(nameof(MachineId))] public AzureDefenderMachineEntity AzureDefenderMachine { get; set; }
    }
}
