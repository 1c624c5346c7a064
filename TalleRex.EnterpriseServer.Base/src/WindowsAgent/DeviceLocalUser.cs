using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A user account of a device's Windows (as its agent reports LocalUsersInfo_User), with the panel's own fields.
    /// </summary>
    public class DeviceLocalUser
    {
        public Guid Id { get; set; }
        public int DeviceId { get; set; }
        public DateTime LastUpdate { get; set; }
        public int AccountType { get; set; }

        /// <summary>
        /// The type of the organization account the local account matches; 0 when none.
        /// </summary>
        public int OrgAccountType { get; set; }

        public string Caption { get; set; }
        public string Description { get; set; }
        public bool Disabled { get; set; }
        public string Domain { get; set; }
        public string FullName { get; set; }
        public DateTime? InstallDate { get; set; }
        public bool LocalAccount { get; set; }
        public bool Loaded { get; set; }
        public bool Lockout { get; set; }
        public string Name { get; set; }
        public bool PasswordChangeable { get; set; }
        public bool PasswordExpires { get; set; }
        public bool PasswordRequired { get; set; }
        public bool PasswordExpired { get; set; }
        public DateTime? LastLogin { get; set; }
        public DateTime? LastPasswordSet { get; set; }
        public string SID { get; set; }
        public string Status { get; set; }

        /// <summary>LastLogin (stored in UTC) in the server's local time, as the local users report shows it.</summary>
        public DateTime? LastLoginLocalTime => LastLogin?.ToLocalTime();

        /// <summary>LastPasswordSet (stored in UTC) in the server's local time, as the local users report shows it.</summary>
        public DateTime? LastPasswordSetLocalTime => LastPasswordSet?.ToLocalTime();

        public DeviceLocalUser() { }

        /// <summary>The row for a user the agent reports (TalleRex.EnterpriseServer.Code's WindowsAgentController.LocalUsersAndGroups stores the report with it).</summary>
        public DeviceLocalUser(Infos.LocalUsersInfo_User user)
        {
            AccountType = user.AccountType;
            Caption = user.Caption;
            Description = user.Description;
            Disabled = user.Disabled;
            Domain = user.Domain;
            FullName = user.FullName;
            InstallDate = user.InstallDate;
            LocalAccount = !user.IsDomainAccount;
            Loaded = user.Loaded;
            Lockout = user.Lockout;
            Name = user.Name;
            PasswordChangeable = user.PasswordChangeable;
            PasswordExpires = user.PasswordExpires;
            PasswordRequired = user.PasswordRequired;
            PasswordExpired = user.PasswordExpired;
            LastLogin = user.LastLogin;
            LastPasswordSet = user.LastPasswordSet;
            SID = user.SID;
            Status = user.Status;
        }
    }
}
