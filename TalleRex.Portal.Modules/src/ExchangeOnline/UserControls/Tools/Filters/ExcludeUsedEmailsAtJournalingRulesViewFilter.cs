/*
 * Hides accounts already used as a journaling rule recipient. Apply fetches the rules for
 * PanelRequest.ItemID once per call and drops any account whose PrimaryEmailAddress equals a rule
 * recipient's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.QuotaClasses;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters
{
    [Serializable]
    public class ExcludeUsedEmailsAtJournalingRulesViewFilter : IViewFilter<ExchangeOnlineAccount>
    {
        public IEnumerable<ExchangeOnlineAccount> Apply(IEnumerable<ExchangeOnlineAccount> items)
        {
            var used = ES.Services.ExchangeOnline.GetJournalingRules(PanelRequest.ItemID);
            return items.Where(x => !used.Any(z => z.Recipient?.PrimaryEmailAddress == x.PrimaryEmailAddress));
        }

        public IEnumerable<ExchangeOnlineAccount> Unapply(IEnumerable<ExchangeOnlineAccount> items, IEnumerable<ExchangeOnlineAccount> oldValues)
        {
            // Hidden accounts are not restored; the edited items pass through unchanged.
            return items;
        }
    }
}
