using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of MicrosoftProductsServicePlans (the columns EsMapper copies to and from MicrosoftProductServicePlan).
    /// </summary>
    public partial class MicrosoftProductsServicePlansEntity
    {
        public string MicrosoftProductId { get; set; }
        public string MicrosoftServicePlanId { get; set; }
    }
}
