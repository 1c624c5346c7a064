using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // The EWS mailbox archive's counters of item classes it could not archive (MailboxArchiveServiceEws).
    public partial class EnterpriseServerContext
    {
        public DbSet<MissedMailboxItemClassesEntity> MissedMailboxItemClasses { get; set; }
        public DbSet<MissedMailboxItemContentsEntity> MissedMailboxItemContents { get; set; }
    }
}
