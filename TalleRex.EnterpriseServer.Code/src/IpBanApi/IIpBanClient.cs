/*
 * Declares asynchronous calls to read the IP whitelist, to unban an address with a note and a
 * whitelist duration in days, and to delete a whitelist entry. It also declares a synchronous
 * CleanUpCache.
 */
using TalleRex.EnterpriseServer.Base.IpBan;
using TalleRex.EnterpriseServer.Code.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.IpBanApi
{
	using TalleRex.Providers.Base.HostedSolution;
	using Polly;
	using global::System.Collections.Generic;
	using global::System.Net.Http;

	public interface IIpBanClient
	{
		Task<List<IpBanWhitelistItem>> GetIpWhitelist();
		Task UnbanIpAddress(string ipAddress, string note, int whitelistDurationDays);
		Task DeleteIpWhitelist(string ipAddress);
		void CleanUpCache();
	}
}
