/*
 * Calls the server's peer username migration route, in a blocking form and an awaitable form. Both
 * methods post the dryRun flag to the same route. Each turns an unsuccessful ApiResponse into a
 * thrown exception and otherwise hands back the response Data.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.HostedSolution;
namespace TalleRex.EnterpriseServer.Client
{
	public class esPeerUsernameMigration : ServiceProxy
	{
		public PeerUsernameMigrationResult MigratePeerUsernames(
			bool dryRun = false
			)
		{
			// The dryRun flag is posted as the bare body value, not wrapped in a named field, and
			// leaving out the argument sends false.
			ApiResponse<PeerUsernameMigrationResult> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PeerUsernameMigrationResult, object>(EnviromentHelper.GetUri("esPeerUsernameMigration/MigratePeerUsernames"), dryRun));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<PeerUsernameMigrationResult> MigratePeerUsernamesAsync(
			bool dryRun = false
			)
		{
			ApiResponse<PeerUsernameMigrationResult> response = await SendPostRequestAsync<PeerUsernameMigrationResult, object>(EnviromentHelper.GetUri("esPeerUsernameMigration/MigratePeerUsernames"), dryRun);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

	}
}
