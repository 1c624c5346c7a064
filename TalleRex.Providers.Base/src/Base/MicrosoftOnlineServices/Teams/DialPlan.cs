/*
 * Models a dial plan as a description, an external access prefix and an ordered list of
 * normalization rules; equality depends only on the rules.
 */
using TalleRex.Providers.Base.Common.Attributes;
using System;
using System.Collections.Generic;
using System.Text;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class DialPlan : TeamsPolicyBase, IEquatable<DialPlan>
    {
        [PsObjectProperty]
        public string Description { get; set; }
        [PsObjectProperty]
        public string ExternalAccessPrefix { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list, so two newly created plans compare equal.
        /// </summary>
        public List<NormalizationRule> NormalizationRules { get; set; } = new List<NormalizationRule>();

        public bool Equals(DialPlan? other)
        {
            if (other == null)
                return false;

            // Counts are checked first so the indexer below stays in range; each rule is then
            // located with IndexOf and compared through NormalizationRule.Equals with the rule at
            // that index in the other plan.
            return NormalizationRules.Count.Equals(other.NormalizationRules.Count) && NormalizationRules
                    .TrueForAll(r =>
                    {
                        var index = NormalizationRules.IndexOf(r);
                        return r.Equals(other.NormalizationRules[index]);
                    });
        }

        protected override void NameBuilder(StringBuilder sb)
        {
            sb.Append($"-DialPlan");
        }
    }
}
