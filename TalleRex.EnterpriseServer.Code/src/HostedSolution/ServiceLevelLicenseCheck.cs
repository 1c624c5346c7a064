using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Whether an organization holds the license offers a service level requires.
    /// </summary>
    public static class ServiceLevelLicenseCheck
    {
        /// <summary>
        /// The license offers an organization lacks for a service level. Each entry is a pipe separated group: the
        /// first offer of a group is the required one, and the rest are its upgrades. An organization meets a
        /// requirement by holding any of a group's offers. A null array means nothing is required.
        /// </summary>
        public static List<ServiceLevelMissingLicense> FindMissing(string[] licenseOffersWithUpgrades, IEnumerable<string> heldOfferIds)
        {
            var missing = new List<ServiceLevelMissingLicense>();

            if (licenseOffersWithUpgrades == null)
            {
                return missing;
            }

            // Case-insensitive set; null, empty and blank held ids are dropped, and a null
            // sequence counts as holding nothing.
            var held = new HashSet<string>(
                (heldOfferIds ?? Enumerable.Empty<string>()).Where(offerId => !string.IsNullOrWhiteSpace(offerId)),
                StringComparer.OrdinalIgnoreCase);

            foreach (string group in licenseOffersWithUpgrades)
            {
                // "A| B |" becomes ["A","B"]; a null or blank group yields no offers and is
                // skipped as no requirement.
                string[] offers = (group ?? string.Empty).Split('|').Select(offer => offer.Trim()).Where(offer => offer.Length > 0).ToArray();

                if (offers.Length == 0 || offers.Any(held.Contains))
                {
                    continue;
                }

                // Display names are left empty here and are not filled in by this method.
                missing.Add(new ServiceLevelMissingLicense
                {
                    OfferId = offers[0],
                    DisplayName = string.Empty,
                    UpgradeOfferIds = offers.Skip(1).ToArray(),
                    UpgradeDisplayNames = Array.Empty<string>()
                });
            }

            return missing;
        }
    }
}
