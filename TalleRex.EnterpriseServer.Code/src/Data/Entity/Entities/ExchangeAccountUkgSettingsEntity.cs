using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeAccountUkgSettings (TalleRex.EnterpriseServer.DataBase Migration 5041): an account's UKG options, one row per account.
    /// </summary>
    public partial class ExchangeAccountUkgSettingsEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int AccountId { get; set; }
        // True: UltiProController does not disable the account for its UKG status.
        public bool DoNotDisableUserOnUkgStatus { get; set; }
    }
}
