/*
 * Links one user to one group by domain, name and SID on each side. It has a case-insensitive
 * Equals and two computed keys that serialization ignores.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class LocalUsersInfo_MemberOfGroup
    {
        public string GroupDomain { get; set; }
        public string GroupName { get; set; }
        public string GroupSID { get; set; }
        public string UserDomain { get; set; }
        public string UserName { get; set; }
        public string UserSID { get; set; }

        /// <summary>
        /// True when all six strings match ignoring case under the invariant culture, so "Admin"
        /// and "ADMIN" still match. Two nulls are equal, and a null argument throws. It does not
        /// override object.Equals.
        /// </summary>
        public bool Equals(LocalUsersInfo_MemberOfGroup userMemberOf)
        {
            return
                string.Equals(this.GroupDomain, userMemberOf.GroupDomain, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.GroupName, userMemberOf.GroupName, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.GroupSID, userMemberOf.GroupSID, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.UserDomain, userMemberOf.UserDomain, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.UserName, userMemberOf.UserName, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(this.UserSID, userMemberOf.UserSID, StringComparison.InvariantCultureIgnoreCase);
        }

        // The membership's key under the names TalleRex.EnterpriseServer.Code's WindowsAgentController.LocalUsersReportAndLogAnalytics compares it by: the group and the member.
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Xml.Serialization.XmlIgnore]
        public string ClassName => GroupSID;
        /// <summary>
        /// Alias for UserSID, recomputed on each read and skipped by both JSON and XML serializers,
        /// so payloads carry only the six stored strings.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Xml.Serialization.XmlIgnore]
        public string Sid => UserSID;
    }
}
