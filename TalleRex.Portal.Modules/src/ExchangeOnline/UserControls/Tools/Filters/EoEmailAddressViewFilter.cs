/*
 * Converts ExchangeOnlineEmailAddress lists between stored and editable form. Apply strips
 * "smtp:", and Unapply adds it back and restores entries with other prefixes. Both rewrite
 * EmailAddress on the passed objects in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Journaling;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters
{
    [Serializable]
    public class EoEmailAddressViewFilter : IViewFilter<ExchangeOnlineEmailAddress>
    {
        public const string SmtpProtocol = "smtp:";

        public IEnumerable<ExchangeOnlineEmailAddress> Apply(IEnumerable<ExchangeOnlineEmailAddress> items)
        {
            var smtpList = (items.Where(x => x.EmailAddress.ToLowerInvariant().Contains(SmtpProtocol))).ToList();
            // Built before prefixes are stripped; after stripping, the SMTP entries would have no
            // colon and appear twice. Entries with other prefixes are dropped.
            var list = items.Where(x => !x.EmailAddress.Contains(":")).ToList();
            smtpList.ForEach(x => x.EmailAddress = x.EmailAddress.Substring(SmtpProtocol.Length));
            smtpList.AddRange(list);

            return smtpList;
        }

        public IEnumerable<ExchangeOnlineEmailAddress> Unapply(IEnumerable<ExchangeOnlineEmailAddress> items, IEnumerable<ExchangeOnlineEmailAddress> oldValues)
        {
            var list = items.ToList();

            list.ForEach(x => x.EmailAddress = SmtpProtocol + x.EmailAddress);

            // Every item gets a lowercase "smtp:" prefix, and then old entries that have a colon
            // but no "smtp:" are appended: ["a@x"] with old ["sip:a@x"] gives
            // ["smtp:a@x","sip:a@x"].
            list.AddRange(oldValues.Where(x => !x.EmailAddress.ToLowerInvariant().Contains(SmtpProtocol) && x.EmailAddress.ToLowerInvariant().Contains(":")));
            return list;
        }
    }
}
