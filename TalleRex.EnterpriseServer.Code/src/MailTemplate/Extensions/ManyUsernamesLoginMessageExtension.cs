/*
 * Builds the alert model for one IP that tried several login names. The recipient comes from
 * passing 1 to GetUserByIdInternally and resolving the result through the user controller; if no
 * user results, null is returned and no whois or geolocation calls are made. Otherwise both are
 * fetched for the IP, and the login names are joined with ", ".
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Servers;
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

public static class ManyUsernamesLoginMessageExtension
{
    public static ManyUsernamesLoginMessage GetModel(string[] loginNames, string ip, IUserController userController, Defer<IServerController> serverController, IDataProvider dataProvider)
    {
        var loginNamesString = String.Join(", ", loginNames);

        // Detect system user that is not visible from external providers
        var user = userController.GetUser((dataProvider.GetUserByIdInternally(1)));
        if (user == null)
        {
            return null;
        }

        var whois = serverController.Value.GetWhois(ip, true);
        var ipLocation = serverController.Value.GetIPGelocationDataForMailTemplate(ip);

        return new ManyUsernamesLoginMessage
        {
            IP = ip,
            User = user,
            Whois = whois,
            LoginNames = loginNamesString,
            Location = ipLocation
        };
    }
}
