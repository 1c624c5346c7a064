using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class SharepointOnlineOneDriveShortcutsEntity
    {
        /// <summary>The shortcut sync reads the Name column under this name.</summary>
        [NotMapped]
        public string ShortcutName { get => Name; set => Name = value; }
    }
}
