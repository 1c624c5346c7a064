using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SharepointOnlineOneDriveShortcutOverride: the shortcut name one user gets instead
    /// of the library's (columns as TalleRex.EnterpriseServer.DataBase's migration 4306 creates them).
    /// </summary>
    public class SharepointOnlineOneDriveShortcutOverrideEntity
    {
        [Key]
        public int Id { get; set; }
        public string UserPrincipalName { get; set; }
        public int ShortcutId { get; set; }
        public string Name { get; set; }

        /// <summary>The shortcut sync reads the Name column under this name.</summary>
        [NotMapped]
        public string ShortcutName { get => Name; set => Name = value; }
    }
}
