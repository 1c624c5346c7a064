/*
 * Builds the alert model for a sign-in to an organization account from a given IP. The login is
 * resolved as a user principal name; when no account matches, null is returned and no whois or
 * geolocation calls are made. Otherwise both are fetched for the IP and stored alongside the
 * login.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

public static class OrganizationLoginMessageExtension
{
    public static OrganizationLoginMessage GetModel(string login, string ip, IOrganizationController organizationController, Defer<IServerController> serverController)
    {
        var user = organizationController.GetAccountByUserPrincipalName(login);
        if (user == null)
        {
            return null;
        }

        var whois = serverController.Value.GetWhois(ip, true);
        var ipLocation = serverController.Value.GetIPGelocationDataForMailTemplate(ip);

        return new OrganizationLoginMessage
        {
            IP = ip,
            User = user,
            Whois = whois,
            Login = login,
            Location = ipLocation
        };
    }
}
