using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SharepointOnlineOneDriveShortcuts (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class SharepointOnlineOneDriveShortcutsEntity
    {
        [Key]
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public string SiteUrl { get; set; }
        public Guid? ListId { get; set; }
        public string ListName { get; set; }
        public string Name { get; set; }
        public DateTime? DeletedAt { get; set; }
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(OrgItemId))] public ServiceItemsEntity Item { get; set; }
        /// <summary>The user the shortcut was made for; the row holds no user column, so it stays unmapped.</summary>
        [global::System.ComponentModel.DataAnnotations.Schema.NotMapped] public UsersEntity EsUser { get; set; }
    }
}
