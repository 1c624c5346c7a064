using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeAccounts, with the columns the check-in code reads: the account a time entry belongs to.
    /// </summary>
    public partial class ExchangeAccountsEntity
    {
        [Key]
        public int AccountID { get; set; }
        public int ItemID { get; set; }
        public string AccountName { get; set; }
        public string DisplayName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public string UserPrincipalName { get; set; }
    }
}
