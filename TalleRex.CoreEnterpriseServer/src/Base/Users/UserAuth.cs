/*
 * Carries a username and password with an integer authentication result.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    public class UserAuth
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public int AuthResult { get; set; }
    }
}
