using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AlertsTemplates (the columns EsMapper copies to and from AlertTemplate).
    /// </summary>
    public partial class AlertsTemplatesEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ResourceType { get; set; }
        public string ResourceId { get; set; }
        public string ResourceGroup { get; set; }
        public string AzureRuleId { get; set; }
        public string AzureTargetResourceId { get; set; }
        public int? ImportedFromItemId { get; set; }
        public bool Enabled { get; set; }
        public bool DisablingOnCustomerLevel { get; set; }
        public string EmailAddresses { get; set; }
        public int AlertType { get; set; }
        public int PublishingType { get; set; }
    }
}
