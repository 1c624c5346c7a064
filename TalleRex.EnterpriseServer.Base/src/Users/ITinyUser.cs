/*
 * Minimal user shape: a settable id, role, name and peer flag.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public interface ITinyUser
    {
        int UserId { get; set; }
        UserRole Role { get; set; }
        string UserName { get; set; }
        bool IsPeer { get; set; }
    }
}
