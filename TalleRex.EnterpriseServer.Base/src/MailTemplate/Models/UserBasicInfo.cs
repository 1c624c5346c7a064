/*
 * A user's login name, email, and first and last names, all strings.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class UserBasicInfo
    {
        public string UserName { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
