/*
 * Builds the login notification model for a login name and IP by resolving the user, then
 * attaching whois and geolocation data for that IP.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class WebDevLoginMessageExtension
    {
        public static WebDevLoginMessage GetModel(
            string login,
            string ip,
            IUserController userController,
            Defer<IServerController> serverController,
            IDataProvider dataProvider)
        {
            var user = userController.GetUser(dataProvider.GetUserByUsernameInternally(login));
            if (user == null)
            {
                // An unknown login gives null instead of a model, and no whois or geolocation
                // lookup is made.
                return null;
            }
            // The server controller is reached only after the user check has passed.
            var whois = serverController.Value.GetWhois(ip, true);
            var geoData = serverController.Value.GetIPGelocationDataForMailTemplate(ip);
            return new WebDevLoginMessage
            {
                IP = ip,
                User = user,
                Whois = whois,
                Login = login,
                Location = geoData
            };

        }
    }
}
