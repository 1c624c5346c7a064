using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class O365OffersEntity
    {
        // Whether the offer's subscriptions are always kept at the full quota (O365Offer.AlwaysFullQuota; the software
        // import sets it). No TalleRex.EnterpriseServer.DataBase migration gives O365Offers such a column, so it is not mapped and is not stored.
        [NotMapped]
        public bool AlwaysFullQuota { get; set; }
    }
}
