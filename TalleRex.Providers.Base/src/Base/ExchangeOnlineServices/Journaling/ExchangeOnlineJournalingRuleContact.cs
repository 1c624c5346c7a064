/*
 * Name and journal address pair for a journaling rule contact, both mapped with a null attribute
 * argument.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Journaling
{
    public class ExchangeOnlineJournalingRuleContact
    {
        [PsObjectProperty(null)]
        public string Name { get; set; }

        [PsObjectProperty(null)]
        public string JournalEmailAddress { get; set; }
    }
}
