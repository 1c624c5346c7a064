/*
 * Describes an Active Directory user account by name, principal name, path and dates, and derives
 * display strings from those values.
 */
using System;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class OrphanedAdUser
    {
        public string DisplayName { get; set; }
        public string AccountName { get; set; }
        public string UserPrincipalName { get; set; }
        public DateTimeOffset? LastLogon { get; set; }
        /// <summary>
        /// Treats a value at or before 1900-01-01 UTC as no logon. A LastLogon of 1899-12-31
        /// therefore gives a null LastLogonStr.
        /// </summary>
        private DateTimeOffset? LastLogonExt => LastLogon.HasValue && LastLogon > new DateTimeOffset(1900, 1, 1, 0, 0, 0, TimeSpan.Zero) ? LastLogon : null;
        public string LastLogonStr => LastLogonExt?.ToString("G", CultureInfo.CurrentCulture);
        public string CreatedDateTimeStr => CreatedDateTime?.ToString("G", CultureInfo.CurrentCulture);
        public DateTimeOffset? CreatedDateTime { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Removes every case-sensitive "CN=&lt;AccountName&gt;," from Path. For example,
        /// "CN=user1,OU=Staff,DC=corp" with AccountName "user1" gives "OU=Staff,DC=corp".
        /// </summary>
        public string OrganizationPath => Path.Replace("CN=" + AccountName + ",", string.Empty);
        public string PathOrigin { get; set; }
    }
}
