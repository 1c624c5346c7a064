using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // The SharePoint Online OneDrive shortcuts: the library rows, the users each was made for,
        // the per-user name overrides and the last sync result per user.
        public DbSet<SharepointOnlineOneDriveShortcutsEntity> SharepointOnlineOneDriveShortcuts { get; set; }
        public DbSet<SharepointOnlineOneDriveShortcutUsersEntity> SharepointOnlineOneDriveShortcutUsers { get; set; }
        public DbSet<SharepointOnlineOneDriveShortcutOverrideEntity> SharepointOnlineOneDriveShortcutOverride { get; set; }
        public DbSet<SharepointOnlineOneDriveShortcutSyncStatusEntity> SharepointOnlineOneDriveShortcutSyncStatus { get; set; }
    }
}
