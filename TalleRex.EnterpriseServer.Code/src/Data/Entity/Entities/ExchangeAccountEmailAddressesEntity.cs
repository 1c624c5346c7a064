using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeAccountEmailAddresses: one e-mail address of an Exchange account.
    /// </summary>
    public class ExchangeAccountEmailAddressesEntity
    {
        [Key]
        public int AddressID { get; set; }
        public int AccountID { get; set; }
        public string EmailAddress { get; set; }

        [ForeignKey(nameof(AccountID))]
        public ExchangeAccountsEntity Account { get; set; }
    }
}
