/*
 * Asks the server how a given public link should be treated, sending the link together with an IP
 * address. A blocking GetPublicLinkType and an awaitable GetPublicLinkTypeAsync post the same body
 * to the same route. Both throw the response's own exception when IsSuccess is false and return
 * its Data otherwise.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.Reports;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.Providers.Base.ResultObjects;
namespace TalleRex.EnterpriseServer.Client
{
	// Public Links related service methods
	public class esPublicLinks : ServiceProxy
	{
		public PublicLinkTypeResponse GetPublicLinkType(string link, string ipAddress)
		{
			// The two strings travel as the properties link and ipAddress of one anonymous object.
			// Renaming either C# parameter leaves the posted names as they are, but renaming the
			// anonymous members changes them.
			ApiResponse<PublicLinkTypeResponse> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PublicLinkTypeResponse, object>(EnviromentHelper.GetUri("esPublicLinks/GetPublicLinkType"), new { link = link, ipAddress = ipAddress }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<PublicLinkTypeResponse> GetPublicLinkTypeAsync(string link, string ipAddress)
		{
			ApiResponse<PublicLinkTypeResponse> response = await SendPostRequestAsync<PublicLinkTypeResponse, object>(EnviromentHelper.GetUri("esPublicLinks/GetPublicLinkType"), new { link = link, ipAddress = ipAddress });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

	}
}
