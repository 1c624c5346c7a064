using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceLocalUser (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class DeviceLocalUserEntity
    {
        [Key]
        public Guid Id { get; set; }
        public int DeviceId { get; set; }
        public string Name { get; set; }
        public int AccountType { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public bool Disabled { get; set; }
        public string Domain { get; set; }
        public string FullName { get; set; }
        public DateTime? InstallDate { get; set; }
        public bool LocalAccount { get; set; }
        public bool Lockout { get; set; }
        public bool PasswordChangeable { get; set; }
        public bool PasswordExpires { get; set; }
        public bool PasswordRequired { get; set; }
        public bool PasswordExpired { get; set; }
        public DateTime? LastLogin { get; set; }
        public DateTime? LastPasswordSet { get; set; }
        public string SID { get; set; }
        public string Status { get; set; }
        public DateTime LastUpdate { get; set; }
        public bool Loaded { get; set; }
        public int OrgAccountType { get; set; }
    }
}
