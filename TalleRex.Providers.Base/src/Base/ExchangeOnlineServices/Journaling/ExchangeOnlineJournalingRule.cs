/*
 * Journaling rule with a name, a recipient account, a journal address, a scope and an enabled
 * flag.
 */
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.HostedSolution.Journaling;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Journaling
{
    public class ExchangeOnlineJournalingRule
    {
        [PsObjectProperty(null)]
        public string Name { get; set; }

        /// <summary>
        /// Recipient is account-typed and uses PsObjectPropertyName. The plain-valued members here
        /// use PsObjectProperty instead.
        /// </summary>
        [PsObjectPropertyName(null)]
        public ExchangeOnlineAccount Recipient { get; set; }

        [PsObjectProperty(null)]
        public string JournalEmailAddress { get; set; }

        [PsObjectProperty(null)]
        public JournalingRuleScope Scope { get; set; }

        [PsObjectProperty(null)]
        public bool Enabled { get; set; }
    }
}
