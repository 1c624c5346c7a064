using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// One licensing gap for a member against the Service Level's required licenses:
    /// the stored <see cref="OfferId"/> (and its friendly name) plus its superseding
    /// upgrade ids (and their friendly names).
    /// </summary>
    public class ServiceLevelMissingLicense
    {
        /// <summary>The stored SkuId (OfferId) of the required license the member is missing.</summary>
        public string OfferId { get; set; }

        /// <summary>Friendly display name for <see cref="OfferId"/>.</summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Superseding upgrade SkuIds for <see cref="OfferId"/>.
        /// </summary>
        public string[] UpgradeOfferIds { get; set; } = Array.Empty<string>();

        /// <summary>
        /// Friendly display names for <see cref="UpgradeOfferIds"/>.
        /// </summary>
        public string[] UpgradeDisplayNames { get; set; } = Array.Empty<string>();
    }
}
