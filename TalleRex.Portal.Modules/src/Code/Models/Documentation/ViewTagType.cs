/*
 * Documentation view tag kinds; NotSet is -1, so an unset default value 0 reads as Default, not
 * NotSet.
 */
namespace TalleRex.Portal.Code.Models.Documentation
{
    public enum ViewTagType
    {
        NotSet = -1, 
        Default = 0,
        Location = 1,
        Device = 2,
        User = 3,
        PeerAccess = 4,
        LocationMain = 5,
        DeviceMain = 6,
        UserMain = 7,
        PeerAccessMain = 8,
        PeerAccessAdmin = 9,
        PeerAccessAdminMain = 10,
        Note = 11
    }
}
