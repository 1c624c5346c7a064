/*
 * Flat record of one directory user: name, contact and address strings, account identifiers, and
 * account-state flags. Manager nests a whole AdSyncUser rather than an id, so one record can carry
 * a chain of managers as full objects.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public class AdSyncUser
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string DisplayName { get; set; }

        public string Initials { get; set; }

        public string JobTitle { get; set; }

        public string Company { get; set; }

        public string Department { get; set; }

        public string Office { get; set; }

        public string BusinessPhone { get; set; }

        public string Fax { get; set; }

        public string HomePhone { get; set; }

        public string MobilePhone { get; set; }

        public string Pager { get; set; }

        public string WebPage { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Country { get; set; }

        public string Notes { get; set; }

        public string ExternalEmail { get; set; }

        /// <summary>
        /// Disabled, Locked, UserMustChangePassword and PasswordNeverExpires are plain bools, so an
        /// unset value reads as false rather than unknown.
        /// </summary>
        public bool Disabled { get; set; }

        public AdSyncUser Manager { get; set; }

        /// <summary>
        /// SamAccountName, DistinguishedName, UserPrincipalName and AccountName are independent
        /// strings; nothing in this class derives one from another or keeps them consistent.
        /// </summary>
        public string SamAccountName { get; set; }

        public string DistinguishedName { get; set; }

        public bool Locked { get; set; }

        public string UserPrincipalName { get; set; }

        public bool UserMustChangePassword { get; set; }

        public bool PasswordNeverExpires { get; set; }

        public string AccountName { get; set; }
    }
}
