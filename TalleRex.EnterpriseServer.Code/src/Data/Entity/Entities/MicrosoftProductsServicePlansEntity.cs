using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of MicrosoftProductsServicePlans (the columns EsMapper copies to and from MicrosoftProductServicePlan).
    /// </summary>
    [Microsoft.EntityFrameworkCore.PrimaryKey(nameof(MicrosoftProductId), nameof(MicrosoftServicePlanId))]
    public partial class MicrosoftProductsServicePlansEntity
    {
        public string MicrosoftProductId { get; set; }
        public string MicrosoftServicePlanId { get; set; }

        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(MicrosoftProductId))]
        public virtual MicrosoftProductsEntity MicrosoftProduct { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(MicrosoftServicePlanId))]
        public virtual MicrosoftServicePlanEntity MicrosoftServicePlan { get; set; }
    }
}
