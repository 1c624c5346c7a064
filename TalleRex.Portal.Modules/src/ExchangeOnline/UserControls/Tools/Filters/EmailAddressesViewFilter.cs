using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters
{
    [Serializable]
    public class EmailAddressesViewFilter : IViewFilter<string>
    {
        private const string smtpProtocol = "smtp:";
        public IEnumerable<string> Apply(IEnumerable<string> items)
        {
            return items.Where(x => x.ToLowerInvariant().Contains(smtpProtocol)).Select(x=> x.Substring(smtpProtocol.Length));
        }

        public IEnumerable<string> Unapply(IEnumerable<string> items, IEnumerable<string> oldValues)
        {
            var list = items.ToList();
            // Edited items come back without a prefix. Old entries without "smtp:" are appended so
            // that they survive the edit.
            list.AddRange(oldValues.Where(x => !x.ToLowerInvariant().Contains(smtpProtocol)));
            return list;
        }
    }
}
