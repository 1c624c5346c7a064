using System;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsEntity
    {
        // Hash of the account's RDS web-client token (column added by TalleRex.EnterpriseServer.DataBase's Migration4061).
        public string RdsToken { get; set; }
        public DateTime? RdsTokenExpirationDate { get; set; }
    }
}
