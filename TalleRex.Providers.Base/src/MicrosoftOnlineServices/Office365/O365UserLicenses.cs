/*
 * Pairs an Exchange account with its licenses; the list starts empty, so licenses can be added
 * without a null check.
 */
using System.Collections.Generic;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    public class O365UserLicenses
    {
        public ExchangeAccount Account { get; set; }

        public List<O365UserLicense> Licenses { get; set; }

        public O365UserLicenses()
        {
            Licenses = new List<O365UserLicense>();
        }
    }
}
