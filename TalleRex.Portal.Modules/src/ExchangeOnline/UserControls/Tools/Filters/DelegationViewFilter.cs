/*
 * Hides the NT AUTHORITY\SELF delegation entry from the view and keeps it on save. Apply drops
 * accounts with that Id, and Unapply re-adds the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters
{
    [Serializable]
    public class DelegationViewFilter : IViewFilter<ExchangeOnlineAccount>
    {
        private const string NtAuthoritySelf = @"NT AUTHORITY\SELF";
        public IEnumerable<ExchangeOnlineAccount> Apply(IEnumerable<ExchangeOnlineAccount> items)
        {
            return items.Where(x=> x.Id != NtAuthoritySelf);
        }

        public IEnumerable<ExchangeOnlineAccount> Unapply(IEnumerable<ExchangeOnlineAccount> items, IEnumerable<ExchangeOnlineAccount> oldValues)
        {
            var list = items.ToList();

            // Re-adds only when the edited list lacks the entry and the old values held it. For
            // example, old [SELF, bob] with edited [bob] gives [bob, SELF], with the constant in
            // all three fields.
            if (list.All(x => x.Id != NtAuthoritySelf))
            {
                if (oldValues.Any(x => x.Id == NtAuthoritySelf))
                {
                    list.Add(new ExchangeOnlineAccount
                    {
                        Id = NtAuthoritySelf,
                        DisplayName = NtAuthoritySelf,
                        PrimaryEmailAddress = NtAuthoritySelf
                    });
                }
            }

            return list;
        }
    }
}
