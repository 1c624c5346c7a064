/*
 * Groups local users, groups and membership links as three arrays, each null until set.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class LocalUsersInfo
    {
        public LocalUsersInfo_User[] Users { get; set; }
        public LocalUsersInfo_Group[] Groups { get; set; }
        public LocalUsersInfo_MemberOfGroup[] MembersOfGroups { get; set; }
    }
}
