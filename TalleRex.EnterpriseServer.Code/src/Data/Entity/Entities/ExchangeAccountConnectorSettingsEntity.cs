using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeAccountConnectorSettings: Per account connector options: DoNotSuspendThirdPartyLicenses keeps its vendor licences when it is suspended.
    /// </summary>
    [Table("ExchangeAccountConnectorSettings")]
    public partial class ExchangeAccountConnectorSettingsEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int AccountID { get; set; }
        public bool DoNotSuspendThirdPartyLicenses { get; set; }
    }
}
