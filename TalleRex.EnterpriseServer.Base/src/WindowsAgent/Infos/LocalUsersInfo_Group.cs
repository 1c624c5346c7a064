/*
 * A local group's details, with a field-by-field Equals for comparing two group records.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class LocalUsersInfo_Group
    {
        public string Caption { get; set; }

        public string Description { get; set; }

        public string Domain { get; set; }

        public DateTime? InstallDate { get; set; }

        public bool LocalAccount { get; set; }

        public string Name { get; set; }

        public string SID { get; set; }

        public int SIDType { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// True when all nine fields match. Strings ignore case under the invariant culture, so
        /// "Users" equals "USERS" and two nulls are equal, while InstallDate, LocalAccount and
        /// SIDType must match exactly. A null argument throws. This overload does not override
        /// object.Equals or GetHashCode, so List.Contains and hash sets still compare references.
        /// </summary>
        public bool Equals(LocalUsersInfo_Group group)
        {
            return
                string.Equals(this.Caption, group.Caption, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.Description, group.Description, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.Domain, group.Domain, StringComparison.InvariantCultureIgnoreCase) &&
                this.InstallDate == group.InstallDate &&
                this.LocalAccount == group.LocalAccount &&
                string.Equals(this.Name, group.Name, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.SID, group.SID, StringComparison.InvariantCultureIgnoreCase) &&
                this.SIDType == group.SIDType &&
                string.Equals(this.Status, group.Status, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
