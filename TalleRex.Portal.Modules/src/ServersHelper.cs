using System.Data;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
	/// <summary>
	/// The menus' service and policy checks (cached for the request) and the paged domains grid, read through
	/// ES.Services.Servers and ES.Services.Users.
	/// </summary>
	public class ServersHelper
	{
		/// <summary>
		/// Whether a service of the named resource group exists; asked once a request for each group.
		/// </summary>
		public static bool CheckRequiredServiceCached(string groupName)
		{
			return PortalUtils.GetPerRequest("RequiredService." + groupName, () => ES.Services.Servers.CheckServiceExists(groupName));
		}

		/// <summary>
		/// Whether the boolean property of the selected user's policy (user settings of that name) is on; asked
		/// once a request for each policy and property. A missing policy or property is off.
		/// </summary>
		public static bool CheckRequiredPolicyCached(string policyName, string propertyName)
		{
			return PortalUtils.GetPerRequest("RequiredPolicy." + policyName + "." + propertyName, () =>
			{
				var settings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, policyName);
				return settings != null && Utils.ParseBool(settings[propertyName], false);
			});
		}

		/// <summary>
		/// The domains of a hosting space (and its sub-spaces when recursive): the rows of the second table
		/// that the server returns.
		/// </summary>
		public DataTable GetDomainsPaged(int maximumRows, int startRowIndex, string sortColumn, int packageId, int serverId,
			bool recursive, string filterColumn, string filterValue)
		{
			return ES.Services.Servers.GetDomainsPaged(packageId, serverId, recursive, filterColumn, filterValue,
				sortColumn, startRowIndex, maximumRows).Tables[1];
		}

		/// <summary>
		/// The total row count that the server returns in the first table.
		/// </summary>
		public int GetDomainsPagedCount(int packageId, int serverId, bool recursive, string filterColumn, string filterValue)
		{
			return (int)ES.Services.Servers.GetDomainsPaged(packageId, serverId, recursive, filterColumn, filterValue,
				null, 0, 0).Tables[0].Rows[0][0];
		}

		/// <summary>
		/// The records of a domain's DNS zone as the server reads them (its first table); cached for the request when asked.
		/// </summary>
		public DataSet GetRawDnsZoneRecords(int domainId, bool cached)
		{
			return cached
				? PortalUtils.GetPerRequest("RawDnsZoneRecords." + domainId, () => ES.Services.Servers.GetRawDnsZoneRecords(domainId))
				: ES.Services.Servers.GetRawDnsZoneRecords(domainId);
		}
	}
}
