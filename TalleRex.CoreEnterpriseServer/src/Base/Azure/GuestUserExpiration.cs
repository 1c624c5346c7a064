/*
 * Associates a guest user's object GUID and an item id with an expiration time.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public class GuestUserExpiration
    {
        public Guid ObjectId { get; set; }
        public int ItemId { get; set; }

        public DateTime ExpirationTime { get; set; }
    }
}
