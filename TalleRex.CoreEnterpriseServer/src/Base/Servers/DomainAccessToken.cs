/*
 * Plain data holder linking a GUID token to an owner user, customer and domain, with its type and
 * its creation and expiry times; nothing here checks expiry.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Servers
{
    public class DomainAccessToken
    {
        public int ID { get; set; }
        public int OwnerUserID { get; set; }
        public int CustomerID { get; set; }
        public int DomainID { get; set; }
        public Guid AccessTokenGuid { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DomainAccessTokenTypeEnum TokenType { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
