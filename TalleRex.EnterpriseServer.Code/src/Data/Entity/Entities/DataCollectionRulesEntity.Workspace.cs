using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The columns MicrosoftOnlineServicesController.DataCollectionRules's GetDataCollectionRule reads: the rule (its ARM resource id,
    // which EsMapper copies to DataCollectionRuleModel.Id) stored for an organization's Log Analytics workspace
    // (no TalleRex.EnterpriseServer.DataBase migration creates the table).
    public partial class DataCollectionRulesEntity
    {
        [Key] public string Id { get; set; }
        public int OrgItemId { get; set; }
        public int WorkspaceId { get; set; }
    }
}
