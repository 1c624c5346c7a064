/*
 * A name and journal address pair, tagged PsObjectProperty but, unlike the rule type, without
 * AutoDataContract.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Journaling
{
    public class ExchangeOnlineJournalingRuleContact
    {
        [PsObjectProperty]
        public string Name { get; set; }

        [PsObjectProperty]
        public string JournalEmailAddress { get; set; }
    }
}
