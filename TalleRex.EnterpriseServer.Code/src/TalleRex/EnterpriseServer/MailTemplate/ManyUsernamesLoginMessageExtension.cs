/*
 * Builds the model for a login message that lists several user names and goes to the user with id
 * 1, adding the caller's IP and its whois lookup.
 */
using System;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class ManyUsernamesLoginMessageExtension
    {
        public static ManyUsernamesLoginMessage GetModel(string[] loginNames, string ip)
        {
            // Names "a" and "b" become the single string "a, b".
            var joinedLoginNames = String.Join(", ", loginNames);

            UserInfoInternal owner = UserController.GetUser(DataProvider.GetUserByIdInternally(1));
            // If user 1 is missing, null is returned before any whois lookup.
            if (owner == null)
            {
                return null;
            }

            string whois = ServerController.GetWhois(ip, true);

            return new ManyUsernamesLoginMessage()
            {
                IP = ip,
                User = owner,
                Whois = whois,
                LoginNames = joinedLoginNames
            };
        }
    }
}
