using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SharepointOnlineOneDriveShortcutUsers: the OneDrive shortcut made for one user
    /// (columns as TalleRex.EnterpriseServer.DataBase's migrations 4076 and 4306 create them).
    /// </summary>
    public class SharepointOnlineOneDriveShortcutUsersEntity
    {
        [Key]
        public int Id { get; set; }
        public string UserPrincipalName { get; set; }
        public int ShortcutId { get; set; }
        public string DriveItemId { get; set; }
        public string ShortcutName { get; set; }
    }
}
