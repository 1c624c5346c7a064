/*
 * A journaling rule with its name, recipient account, journal address, scope and enabled flag.
 */
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.HostedSolution.Journaling;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Journaling
{
    [AutoDataContract]
    public class ExchangeOnlineJournalingRule
    {
        [PsObjectProperty]
        public string Name { get; set; }

        /// <summary>
        /// Tagged PsObjectPropertyName and typed as an account object, unlike the plainly tagged
        /// fields around it.
        /// </summary>
        [PsObjectPropertyName]
        public ExchangeOnlineAccount Recipient { get; set; }

        [PsObjectProperty]
        public string JournalEmailAddress { get; set; }

        [PsObjectProperty]
        public JournalingRuleScope Scope { get; set; }

        [PsObjectProperty]
        public bool Enabled { get; set; }
    }
}
