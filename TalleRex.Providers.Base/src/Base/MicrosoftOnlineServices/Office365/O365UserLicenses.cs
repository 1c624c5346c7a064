/*
 * Pairs an account with its licenses. The constructor starts Licenses as an empty list, while
 * Account stays null until set.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    public class O365UserLicenses
    {
        public O365UserLicenses()
        {
            this.Licenses = new List<O365UserLicense>();
        }

        public HostedSolution.ExchangeAccount Account { get; set; }

        public List<O365UserLicense> Licenses { get; set; }
    }
}
