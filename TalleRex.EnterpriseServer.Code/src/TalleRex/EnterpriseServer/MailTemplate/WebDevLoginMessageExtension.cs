/*
 * Builds the model for a login notice about a user found by user name, attaching the caller's IP
 * and its whois lookup.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class WebDevLoginMessageExtension
    {
        public static WebDevLoginMessage GetModel(string login, string ip)
        {
            UserInfoInternal user = UserController.GetUser(DataProvider.GetUserByUsernameInternally(login));
            // A name with no matching user returns null before any whois call.
            if (user == null)
            {
                return null;
            }

            string whois = ServerController.GetWhois(ip, true);

            return new WebDevLoginMessage()
            {
                IP = ip,
                User = user,
                Whois = whois,
                Login = login
            };
        }
    }
}
