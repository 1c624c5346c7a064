using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoles (the columns EsMapper copies to and from UserRoleDefinition).
    /// </summary>
    public partial class UserRolesEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string JobTitle { get; set; }
        public string Department { get; set; }
        public int? LocationId { get; set; }
        public int? ServiceLevelId { get; set; }
        public bool IsVip { get; set; }
        public bool SendPasswordRequestToEmail { get; set; }
        public bool SendPasswordRequestToMobile { get; set; }
        public bool PasswordNeverExpired { get; set; }
        public bool UserMustChangePassword { get; set; }
        public bool AutoRenewPassword { get; set; }
        public bool SavePassword { get; set; }
        public bool ExcludeFromInactivityReport { get; set; }
        public bool ExcludeFromMailchimpSyncing { get; set; }
        public bool NewAzureAdUser { get; set; }
        public bool ExcludeFromMfaCompliance { get; set; }
        public bool ExcludeFromMailboxLogonBlocking { get; set; }
        public int? MailboxType { get; set; }
        public int? DeclaimerId { get; set; }
        public int? EmailSignatureId { get; set; }
        public int? ReplySignatureId { get; set; }
        public bool BlockLocalSignatures { get; set; }
        public int? DeviceProfileOverride { get; set; }
        public string SharedFoldersPermission { get; set; }
        public int AssignedUsersCount { get; set; }
        public int? TemplateId { get; set; }
        public string TemplateName { get; set; }
        public DateTime? TemplateAppliedDate { get; set; }
        public bool? MatchesTemplate { get; set; }
        public bool AllowOrgSelfService { get; set; }
        public int? OwnerUserId { get; set; }
        public string TemplateAppliedHash { get; set; }
        /// <summary>The role's settings, each a row pointing back at the role.</summary>
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleGroupsEntity.UserRoleId))] public ICollection<UserRoleGroupsEntity> UserRoleGroups { get; set; } = new List<UserRoleGroupsEntity>();
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleMicrosoft365GroupsEntity.UserRoleId))] public ICollection<UserRoleMicrosoft365GroupsEntity> UserRoleMicrosoft365Groups { get; set; } = new List<UserRoleMicrosoft365GroupsEntity>();
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleDListsEntity.UserRoleId))] public ICollection<UserRoleDListsEntity> UserRoleDLists { get; set; } = new List<UserRoleDListsEntity>();
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleRdsCollectionsEntity.UserRoleId))] public ICollection<UserRoleRdsCollectionsEntity> UserRoleRdsCollections { get; set; } = new List<UserRoleRdsCollectionsEntity>();
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleShareFoldersEntity.UserRoleId))] public ICollection<UserRoleShareFoldersEntity> UserRoleShareFolders { get; set; } = new List<UserRoleShareFoldersEntity>();
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleLicensesEntity.UserRoleId))] public ICollection<UserRoleLicensesEntity> UserRoleLicenses { get; set; } = new List<UserRoleLicensesEntity>();
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleSharePointPermissionsEntity.UserRoleId))] public ICollection<UserRoleSharePointPermissionsEntity> UserRoleSharePointPermissions { get; set; } = new List<UserRoleSharePointPermissionsEntity>();
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleIntuneAppsOrgsEntity.UserRoleId))] public ICollection<UserRoleIntuneAppsOrgsEntity> UserRoleIntuneAppsOrgs { get; set; } = new List<UserRoleIntuneAppsOrgsEntity>();
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleFullAccessUsersEntity.UserRoleId))] public ICollection<UserRoleFullAccessUsersEntity> UserRoleFullAccessUsers { get; set; } = new List<UserRoleFullAccessUsersEntity>();
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleSendAsUsersEntity.UserRoleId))] public ICollection<UserRoleSendAsUsersEntity> UserRoleSendAsUsers { get; set; } = new List<UserRoleSendAsUsersEntity>();
        [global::System.ComponentModel.DataAnnotations.Schema.ForeignKey(nameof(UserRoleSendOnBehalfUsersEntity.UserRoleId))] public ICollection<UserRoleSendOnBehalfUsersEntity> UserRoleSendOnBehalfUsers { get; set; } = new List<UserRoleSendOnBehalfUsersEntity>();
    }
}
