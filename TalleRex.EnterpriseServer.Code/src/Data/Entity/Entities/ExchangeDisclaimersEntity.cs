using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeDisclaimers (columns as TalleRex.EnterpriseServer.DataBase's AddExchangeDisclaimer/GetExchangeDisclaimer procedures use them).
    /// </summary>
    public partial class ExchangeDisclaimersEntity
    {
        [Key]
        public int ExchangeDisclaimerId { get; set; }
        public int ItemID { get; set; }
        public string DisclaimerName { get; set; }
        public string DisclaimerText { get; set; }
    }
}
