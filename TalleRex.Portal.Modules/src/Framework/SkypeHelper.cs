using System;

namespace TalleRex.Portal.Code.Helpers
{
    /// <summary>
    /// The Lync / Skype for Business generation a hosting space runs, for the organization menu (under 6 it is
    /// titled Lync, from 6 on Skype).
    /// </summary>
    public static class SkypeHelper
    {
        /// <summary>
        /// The product's major version of the space's Lync provider: 4 for Lync 2010, 5 for Lync 2013, 6 for Skype
        /// for Business; 0 where the space has no Lync service.
        /// </summary>
        public static int GetSkypeVersion(int packageId)
        {
            var provider = ES.Services.Servers.GetPackageServiceProvider(packageId, "Lync");
            var name = provider?.ProviderName ?? string.Empty;
            if (name.StartsWith("Lync2010", StringComparison.OrdinalIgnoreCase)) return 4;
            if (name.StartsWith("Lync2013", StringComparison.OrdinalIgnoreCase)) return 5;
            if (name.StartsWith("SkypeForBusiness", StringComparison.OrdinalIgnoreCase)) return 6;
            return 0;
        }

        /// <summary>Whether the space runs Skype for Business (version 6 on) rather than Lync.</summary>
        public static bool isSkype(int packageId)
        {
            return GetSkypeVersion(packageId) >= 6;
        }
    }
}
