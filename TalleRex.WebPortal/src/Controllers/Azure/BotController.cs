/*
 * Returns the role of the user with the given email for a caller that sends a BotApiKey header.
 * Without that header the action returns BotUserRole.Unknown and never contacts the enterprise
 * server. Otherwise only the first header value is forwarded, through a proxy configured without
 * the current user's auth data.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.ReportingServices.Diagnostics.Utilities;
using TalleRex.Core;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.Portal;
using TalleRex.WebPortal.Models;
using Newtonsoft.Json.Linq;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.Azure
{
    public class BotController : ApiController
    {
        [HttpGet]
        public BotUserRole GetBotUserRoleByEmail(string email)
        {
            var headers = this.Request.Headers;
            if (!headers.Contains("BotApiKey")) return BotUserRole.Unknown;
            var botApiKey = headers.GetValues("BotApiKey").First();

            var service = new esBotService();
            PortalUtils.ConfigureEnterpriseServerProxyWithoutAuthData(service);
            return service.GetBotUserRoleByEmail(email,botApiKey);
        }
    }
}
