using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Exceptions;
using TalleRex.EnterpriseServer.Base.Head;
using TalleRex.EnterpriseServer.Base.IpBan;
using TalleRex.EnterpriseServer.Base.Sentinelv2;
using TalleRex.EnterpriseServer.Code.Data.Entities.Servers;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Log.Types;
using TalleRex.EnterpriseServer.Code.Security;
using TalleRex.EnterpriseServer.Code.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.IpBanApi
{
	using TalleRex.EnterpriseServer.Code.SystemLibrary;
	using TalleRex.Providers.Base.HostedSolution;
	using Polly;
	using System.Collections.Generic;
	using System.Net.Http;

	/// <summary>
	/// Whitelist access for the IP ban service.
	/// </summary>
	public interface IIpBanClient
	{
		Task<List<IpBanWhitelistItem>> GetIpWhitelist();
		/// <summary>
		/// Unbans the address and keeps it whitelisted for whitelistDurationDays, with a note.
		/// </summary>
		Task UnbanIpAddress(string ipAddress, string note, int whitelistDurationDays);
		Task DeleteIpWhitelist(string ipAddress);
		/// <summary>
		/// Clears the client's cached data.
		/// </summary>
		void CleanUpCache();
	}
}
