using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of EcSubscriptions: an e-commerce subscription of a user.
    /// </summary>
    [PrimaryKey(nameof(UserId), nameof(Id))]
    public partial class EcSubscriptionsEntity
    {
        [Column("id")]
        public int Id { get; set; }
        public int UserId { get; set; }
        // EcSubscriptions columns EcommerceDataProvider.ReactivationAndOfferPrices reads (TalleRex.EnterpriseServer.DataBase: PriceId int, ParentId int NULL, CanceledAt/ArchivedAt datetime NULL).
        public int PriceId { get; set; }
        public global::System.DateTime? CanceledAt { get; set; }
        public global::System.DateTime? ArchivedAt { get; set; }
        public int? ParentId { get; set; }
    }
}
