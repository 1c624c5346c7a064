/*
 * Tag kinds; because NotSet is -1, the zero default is Default rather than NotSet.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Tags
{
    public enum TagType
    {
        NotSet = -1,
        Default = 0,
        Location = 1,
        Device = 2,
        User = 3,
        PeerAccess = 4,
        PeerAccessGroups = 5,
        Note = 6
    }
}
