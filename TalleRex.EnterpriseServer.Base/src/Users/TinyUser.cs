/*
 * Minimal user record implementing ITinyUser: ID, role, user name and a peer flag.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class TinyUser: ITinyUser
    {
        public int UserId { get; set; }
        public UserRole Role { get; set; }
        public string UserName { get; set; }
        public bool IsPeer { get; set; }
    }
}
