using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class AzureDefenderMachineRecommendationEntity
    {
        // The machine the recommendation was reported for (TalleRex.EnterpriseServer.DataBase: MachineId references AzureDefenderMachine.Id).
        [ForeignKey(nameof(MachineId))] public AzureDefenderMachineEntity AzureDefenderMachine { get; set; }
    }
}
