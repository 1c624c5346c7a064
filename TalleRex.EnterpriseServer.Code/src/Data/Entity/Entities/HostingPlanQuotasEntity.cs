using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of HostingPlanQuotas: a quota's value in a hosting plan (the columns
    /// MicrosoftOnlineServicesController.O365Offers/.UserO365Roles read), with its plan and quota.
    /// </summary>
    [PrimaryKey(nameof(PlanID), nameof(QuotaID))]
    public class HostingPlanQuotasEntity
    {
        public int PlanID { get; set; }
        public int QuotaID { get; set; }
        public int QuotaValue { get; set; }
        [ForeignKey(nameof(PlanID))] public HostingPlansEntity Plan { get; set; }
        [ForeignKey(nameof(QuotaID))] public QuotasEntity Quota { get; set; }
    }
}
