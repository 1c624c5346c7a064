using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeAccountsExternalLogins (Migration 2006): an Exchange account's identity at one
    /// external login provider; one identity per account and provider type.
    /// </summary>
    [Table("ExchangeAccountsExternalLogins")]
    [PrimaryKey(nameof(AccountId), nameof(Type))]
    public class ExchangeAccountsExternalLoginsEntity
    {
        public int AccountId { get; set; }
        public int Type { get; set; }
        public string Identity { get; set; }
    }
}
