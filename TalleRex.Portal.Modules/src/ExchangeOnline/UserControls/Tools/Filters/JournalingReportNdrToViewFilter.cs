/*
 * Apply fetches the transport configuration for PanelRequest.ItemID on each call and drops any
 * account whose PrimaryEmailAddress equals its JournalingReportNdrTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters
{
    [Serializable]
    public class JournalingReportNdrToViewFilter : IViewFilter<ExchangeOnlineAccount>
    {
        public IEnumerable<ExchangeOnlineAccount> Apply(IEnumerable<ExchangeOnlineAccount> items)
        {
            var config = ES.Services.ExchangeOnline.GetTransportConfig(PanelRequest.ItemID);
            return items.Where(x => x.PrimaryEmailAddress != config.JournalingReportNdrTo);
        }

        public IEnumerable<ExchangeOnlineAccount> Unapply(IEnumerable<ExchangeOnlineAccount> items,
            IEnumerable<ExchangeOnlineAccount> oldValues)
        {
            // There is nothing to restore, so the edited items pass through.
            return items;
        }
    }
}
