/*
 * A local user account's details: identity strings, account flags, password state and login times.
 * Its Equals lets two user records be compared field by field, with strings compared without
 * regard to case.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class LocalUsersInfo_User
    {
        public int AccountType { get; set; }
        public string Caption { get; set; }

        public string Description { get; set; }

        public bool Disabled { get; set; }

        public string Domain { get; set; }

        public string FullName { get; set; }

        public DateTime? InstallDate { get; set; }

        public bool IsDomainAccount { get; set; }

        public bool Lockout { get; set; }

        public string Name { get; set; }

        public bool PasswordChangeable { get; set; }

        public bool PasswordExpires { get; set; }

        public bool PasswordRequired { get; set; }

        public bool PasswordExpired { get; set; }

        public DateTime? LastLogin { get; set; }

        public DateTime? LastPasswordSet { get; set; }
        public string SID { get; set; }

        public int SIDType { get; set; }

        public string Status { get; set; }

        public bool PasswordExists { get; set; }

        public bool Loaded { get; set; }

        /// <summary>
        /// Compares nineteen of the twenty-one properties; PasswordExists and Loaded are left out,
        /// so records that differ only there count as equal. Strings ignore case under the
        /// invariant culture and two nulls match, while the nullable dates must be identical to the
        /// tick, so a LastLogin one second later makes the users unequal. A null argument throws,
        /// and object.Equals and GetHashCode stay reference-based.
        /// </summary>
        public bool Equals(LocalUsersInfo_User user)
        {
            return
                this.AccountType == user.AccountType &&
                string.Equals(this.Caption, user.Caption, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.Description, user.Description, StringComparison.InvariantCultureIgnoreCase) &&
                this.Disabled == user.Disabled &&
                string.Equals(this.Domain, user.Domain, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.FullName, user.FullName, StringComparison.InvariantCultureIgnoreCase) &&
                this.InstallDate == user.InstallDate &&
                this.IsDomainAccount == user.IsDomainAccount &&
                this.Lockout == user.Lockout &&
                string.Equals(this.Name, user.Name, StringComparison.InvariantCultureIgnoreCase) &&
                this.PasswordChangeable == user.PasswordChangeable &&
                this.PasswordExpires == user.PasswordExpires &&
                this.PasswordRequired == user.PasswordRequired &&
                this.PasswordExpired == user.PasswordExpired &&
                this.LastLogin == user.LastLogin &&
                this.LastPasswordSet == user.LastPasswordSet &&
                string.Equals(this.SID, user.SID, StringComparison.InvariantCultureIgnoreCase) &&
                this.SIDType == user.SIDType &&
                string.Equals(this.Status, user.Status, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
