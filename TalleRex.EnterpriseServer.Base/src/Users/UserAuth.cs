/*
 * Username and password pair with an integer authentication result code.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class UserAuth
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public int AuthResult { get; set; }
    }
}
