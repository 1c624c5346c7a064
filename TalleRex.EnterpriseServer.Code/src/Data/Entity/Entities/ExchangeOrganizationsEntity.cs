using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeOrganizations: the organization item and its organization id (the columns TalleRex.EnterpriseServer.DataBase's procedures
    /// read as eo.ItemID and eo.OrganizationID).
    /// </summary>
    public partial class ExchangeOrganizationsEntity
    {
        [Key]
        public int ItemID { get; set; }
        public string OrganizationID { get; set; }
        // The organization's default Teams user plan (GetExchangeOrganization returns it; TeamsController reads it).
        public int? TeamsUserPlanId { get; set; }
    }
}
