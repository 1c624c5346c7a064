using System;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// The Users columns of a user's AI API key (TalleRex.EnterpriseServer.DataBase's Migration4765), as TalleRex.EnterpriseServer's MultiSchemeAuthenticationHandler reads them.
    /// </summary>
    public partial class UsersEntity
    {
        public string AiKeyPrefix { get; set; }
        public string AiKeySalt { get; set; }
        public string AiKeyHash { get; set; }
        public DateTime? AiKeyCreatedAt { get; set; }
        public DateTime? AiKeyValidTo { get; set; }
        public DateTime? AiKeyLastUsedAt { get; set; }
    }
}
