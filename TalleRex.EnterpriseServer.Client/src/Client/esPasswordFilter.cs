/*
 * Client proxy that posts password filter checks and password change notifications to two
 * esPasswordFilter endpoints and returns the server's boolean answer. Each operation has a
 * blocking form, which wraps the same post in AsyncHelpers.RunSync, and an awaitable form with
 * identical logic; both throw the exception carried by an unsuccessful ApiResponse.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.PasswordFilter;
using System;
using System.Threading.Tasks;
namespace TalleRex.EnterpriseServer.Client
{
	public class esPasswordFilter : ServiceProxy
	{
		//Sync functions
		#region Request Sync functions
		public bool PasswordChangeNotify(PasswordChangeNotifyRequestModel request)
		{
			// This route string is repeated in PasswordChangeNotifyAsync, so a route change must
			// update both.
			ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esPasswordFilter/PasswordChangeNotify"), request, true, default));
			if (!response.IsSuccess)
			{
				// A failed call throws rather than returning false, so false only ever comes from
				// the server's own answer.
				throw response.GetException();
			}
			return response.Data;
		}
		public bool PasswordFilter(PasswordFilterRequestModel request)
		{
			// This route string is shared with PasswordFilterAsync.
			ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esPasswordFilter/PasswordFilter"), request, true, default));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}




		#endregion

		//Async functions
		#region Request Async functions
		public async Task<bool> PasswordChangeNotifyAsync(PasswordChangeNotifyRequestModel request)
		{
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esPasswordFilter/PasswordChangeNotify"), request, true, default);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}
		public async Task<bool> PasswordFilterAsync(PasswordFilterRequestModel request)
		{
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esPasswordFilter/PasswordFilter"), request, true, default);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			// Reached only when IsSuccess is true.
			return response.Data;
		}




		#endregion

	}
}
