/*
 * Builds the model for a login message about an organization account, found by its user principal
 * name, with the caller's IP and its whois lookup attached.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class OrganizationLoginMessageExtension
    {
        public static OrganizationLoginMessage GetModel(string login, string ip)
        {
            OrganizationUser user = OrganizationController.GetAccountByUserPrincipalName(login);
            // An unknown principal name yields null and skips the whois lookup.
            if (user == null)
            {
                return null;
            }

            string whois = ServerController.GetWhois(ip, true);

            return new OrganizationLoginMessage()
            {
                IP = ip,
                User = user,
                Whois = whois,
                Login = login
            };
        }
    }
}
