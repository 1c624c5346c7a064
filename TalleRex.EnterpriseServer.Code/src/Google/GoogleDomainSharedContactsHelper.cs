/*
 * Static helpers over an organization's shared-contacts sync settings: one decides whether a
 * location qualifies, the other parses the sync domain list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Google
{
	public static class GoogleDomainSharedContactsHelper
	{
		/// <summary>
		/// A null AllLocations flag counts as all locations. Otherwise an empty selection rejects
		/// every item, and a null itemLocationId is looked up as 0.
		/// </summary>
		public static bool CheckIfUserFitsOrgLocationSettings(OrganizationGeneralSettings settings, int? itemLocationId)
		{
			if (settings == null)
			{
				return false;
			}
			if (settings.GoogleDomainSharedContactsSyncAllLocations ?? true)
			{
				return true;
			}
			List<int> selectedLocationIds = settings.GoogleDomainSharedContactsSyncSelectedLocations ?? new List<int>();
			if (selectedLocationIds.Count == 0)
			{
				return false;
			}
			return selectedLocationIds.Contains(itemLocationId ?? 0);
		}

		/// <summary>
		/// Splits on commas and newlines, then trims, so "a.com, ,b.com" gives "a.com", "" and
		/// "b.com".
		/// </summary>
		public static List<string> GetSyncDomainsSettings(OrganizationGeneralSettings settings)
		{
			if (string.IsNullOrWhiteSpace(settings.GoogleDomainSharedContactsSyncDomains))
			{
				return new List<string>();
			}
			return (from x in settings.GoogleDomainSharedContactsSyncDomains.Split(new char[2] { ',', '\n' }, StringSplitOptions.RemoveEmptyEntries)
				select x.Trim()).ToList();
		}
	}
}
