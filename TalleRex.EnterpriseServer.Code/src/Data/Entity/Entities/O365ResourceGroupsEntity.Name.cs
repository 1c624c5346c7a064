using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class O365ResourceGroupsEntity
    {
        // The name MicrosoftOnlineServicesController.AzureDefenderSync keys the loaded catalogue by (read after loading, not queried).
        [NotMapped]
        public int ID => Id;
    }
}
