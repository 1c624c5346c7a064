using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of MicrosoftServicePlan (the columns EsMapper copies to and from MicrosoftServicePlan).
    /// </summary>
    public partial class MicrosoftServicePlanEntity
    {
        [Key]
        public string Id { get; set; }
        public string Name { get; set; }
        public string StringId { get; set; }
        public string NameCapitalized { get; set; }
    }
}
