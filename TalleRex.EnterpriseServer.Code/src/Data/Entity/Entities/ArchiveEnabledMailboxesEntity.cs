using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>A row of ArchiveEnabledMailboxes (Migration 4490): an organization's archive-enabled mailboxes, ";"-joined, and when they were read.</summary>
    public class ArchiveEnabledMailboxesEntity
    {
        [Key]
        public int OrgItemId { get; set; }
        public string Mailboxes { get; set; }
        public DateTimeOffset LastSync { get; set; }
    }
}
