using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A device's local user as a member of one of its local groups, as the agent reports it (a row of
    /// DeviceLocalUserMemberOf).
    /// </summary>
    public class DeviceLocalUserMemberOf
    {
        public Guid Id { get; set; }
        public int DeviceId { get; set; }
        public string UserSID { get; set; }
        public string UserName { get; set; }
        public string GroupSID { get; set; }
        public string GroupName { get; set; }
        public DateTime LastUpdate { get; set; }

        public DeviceLocalUserMemberOf() { }

        /// <summary>The row for a membership the agent reports (TalleRex.EnterpriseServer.Code's WindowsAgentController.LocalUsersReportAndLogAnalytics stores the report with it).</summary>
        public DeviceLocalUserMemberOf(Infos.LocalUsersInfo_MemberOfGroup memberOf)
        {
            UserSID = memberOf.UserSID;
            UserName = memberOf.UserName;
            GroupSID = memberOf.GroupSID;
            GroupName = memberOf.GroupName;
        }

        /// <summary>The stored membership as the agent's report shape (.24 compares the two by their ClassName/Sid key).</summary>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Xml.Serialization.XmlIgnore]
        public Infos.LocalUsersInfo_MemberOfGroup MemberOfGroup => new Infos.LocalUsersInfo_MemberOfGroup
        {
            UserSID = UserSID,
            UserName = UserName,
            GroupSID = GroupSID,
            GroupName = GroupName
        };
    }
}
