using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureGuestUsersExpiration (Migrations 2081, 2082): when an organization's guest user expires.
    /// </summary>
    public partial class AzureGuestUsersExpirationEntity
    {
        [Key]
        public Guid ObjectId { get; set; }
        public DateTime ExpirationTime { get; set; }
        public int ItemId { get; set; }
    }
}
