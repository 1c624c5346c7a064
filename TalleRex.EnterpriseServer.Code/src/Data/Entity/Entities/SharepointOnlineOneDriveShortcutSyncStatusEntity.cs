using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SharepointOnlineOneDriveShortcutSyncStatus: the last shortcut sync result of one
    /// user (columns as TalleRex.EnterpriseServer.DataBase's migration 4785 creates them; Status is its tinyint).
    /// </summary>
    public class SharepointOnlineOneDriveShortcutSyncStatusEntity
    {
        [Key]
        public int Id { get; set; }
        public int ShortcutId { get; set; }
        public string UserPrincipalName { get; set; }
        public byte Status { get; set; }
        public string Message { get; set; }
        public DateTime LastSyncDate { get; set; }
    }
}
