/*
 * Declares four asynchronous sync operations: a SyncIpAddresses overload taking report items,
 * another taking address ids, one for a single agent address, and one taking a list of addresses.
 */
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Servers;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.IpBanApi
{
	using TalleRex.EnterpriseServer.Base.Common;
	using TalleRex.Providers.Base.HostedSolution;

	public interface IIpBanService
	{
		Task SyncIpAddresses(List<LocationsIPAddressesReportItem> reportData);
		Task SyncIpAddresses(int[] addressesIds);
		Task SyncAgentIpAddress(string ipAddress);
		Task SyncWithDeleteIpAddresses(List<string> ipAddresses);
	}
}
