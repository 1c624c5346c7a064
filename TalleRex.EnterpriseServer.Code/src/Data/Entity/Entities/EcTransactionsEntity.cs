using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of EcTransactions: a payment transaction (TransactionId, e.g. a CW-prefixed invoice key) of a user.
    /// </summary>
    [PrimaryKey(nameof(Id), nameof(UserId))]
    public partial class EcTransactionsEntity
    {
        [Column("id")]
        public int Id { get; set; }
        public string TransactionId { get; set; }
        public int UserId { get; set; }
        // EcTransactions columns WellsFargoController reads and sets (TransactionState: TalleRex.EnterpriseServer.DataBase Migration3065, int NOT NULL).
        public int SubscriptionId { get; set; }
        public decimal Amount { get; set; }
        public string Comment { get; set; }
        public int TransactionState { get; set; }
    }
}
