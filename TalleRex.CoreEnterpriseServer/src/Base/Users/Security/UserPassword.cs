/*
 * Pairs a password hash with its salt.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Users.Security
{
    public class UserPassword
    {
        public string PasswordHash { get; set; }
        public string Salt { get; set; }
    }
}
