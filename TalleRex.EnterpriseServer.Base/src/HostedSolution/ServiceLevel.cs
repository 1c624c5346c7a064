using System;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class ServiceLevel
    {
        public int LevelId { get; set; }
        public string LevelName { get; set; }
        public string LevelDescription { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// Re-parsed on every read. Color must be bare hex with no leading '#', or parsing throws.
        /// Values with the high bit set come out negative, e.g. "FF336699" gives -13408615.
        /// </summary>
        public int ColorArgb => int.Parse(Color, NumberStyles.HexNumber);
        public string ConnectWiseContactTypeName { get; set; }
        public bool ConnectWiseContactsSyncDisabled { get; set; }
        public bool EnforceLicenseAssignment { get; set; }
        /// <summary>
        /// OfferIds (SkuIds) of the licenses that every member must hold once
        /// <see cref="EnforceLicenseAssignment"/> is on.
        /// </summary>
        public string[] LicenseOffers { get; set; } = Array.Empty<string>();

        /// <summary>
        /// A view of <see cref="LicenseOffers"/> where every stored entry is expanded to itself
        /// plus its superseding upgrade ids.
        /// </summary>
        public string[] LicenseOffersWithUpgrades { get; set; } = Array.Empty<string>();
    }
}
