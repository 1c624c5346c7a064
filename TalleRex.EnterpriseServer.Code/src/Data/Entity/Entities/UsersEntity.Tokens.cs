using System;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// The Users columns that CryptoUtils (auth and external tokens, TalleRex.EnterpriseServer.DataBase's migrations 3208 and 3218) and the
    /// check-in customer links (CompanyName) read.
    /// </summary>
    public partial class UsersEntity
    {
        public string CompanyName { get; set; }
        public string AuthToken { get; set; }
        public string AuthTokenSalt { get; set; }
        public DateTime? AuthTokenExpirationDate { get; set; }
        public string ExternalToken { get; set; }
        public string ExternalTokenSalt { get; set; }
        public DateTime? ExternalTokenExpirationDate { get; set; }
    }
}
