/*
 * Wraps three esPublicSuffixList server routes: one that returns list information, one that
 * validates local additions, and one that triggers a sync. Each route has a blocking method, which
 * runs the request through AsyncHelpers.RunSync, and an Async counterpart that awaits it. Both
 * throw the exception carried by an unsuccessful ApiResponse and otherwise return Data. The class
 * keeps nothing between calls.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.DatabaseServers;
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
	public class esPublicSuffixList : ServiceProxy
	{
		public PublicSuffixListInfo GetPublicSuffixListInfo()
		{
			ApiResponse<PublicSuffixListInfo> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PublicSuffixListInfo, object>(EnviromentHelper.GetUri("esPublicSuffixList/GetPublicSuffixListInfo"), new {}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<PublicSuffixListInfo> GetPublicSuffixListInfoAsync()
		{
			ApiResponse<PublicSuffixListInfo> response = await SendPostRequestAsync<PublicSuffixListInfo, object>(EnviromentHelper.GetUri("esPublicSuffixList/GetPublicSuffixListInfo"), new {});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public string[] ValidatePublicSuffixLocalAdditions(string additions)
		{
			// additions is posted as a single raw string rather than as a named field, and the
			// reply is a string array. That array is returned exactly as received, with no check
			// on its length or contents here.
			ApiResponse<string[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esPublicSuffixList/ValidatePublicSuffixLocalAdditions"), additions));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<string[]> ValidatePublicSuffixLocalAdditionsAsync(string additions)
		{
			ApiResponse<string[]> response = await SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esPublicSuffixList/ValidatePublicSuffixLocalAdditions"), additions);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public PublicSuffixSyncResult SyncPublicSuffixList()
		{
			// This route is sent the same empty body as the read call above. Apart from an
			// exception, the returned PublicSuffixSyncResult is all the caller learns of the
			// outcome.
			ApiResponse<PublicSuffixSyncResult> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PublicSuffixSyncResult, object>(EnviromentHelper.GetUri("esPublicSuffixList/SyncPublicSuffixList"), new {}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<PublicSuffixSyncResult> SyncPublicSuffixListAsync()
		{
			// This is the Async form of the sync call. A caller that never awaits the Task also
			// never observes any exception it carries.
			ApiResponse<PublicSuffixSyncResult> response = await SendPostRequestAsync<PublicSuffixSyncResult, object>(EnviromentHelper.GetUri("esPublicSuffixList/SyncPublicSuffixList"), new {});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

	}
}
