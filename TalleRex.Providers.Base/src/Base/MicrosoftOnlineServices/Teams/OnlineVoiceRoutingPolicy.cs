/*
 * A voice routing policy that holds an ordered list of PSTN usages. Two policies are equal when
 * their descriptions match and their usages match by name in list order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class OnlineVoiceRoutingPolicy : TeamsPolicyBase, IEquatable<OnlineVoiceRoutingPolicy>
    {
        public OnlineVoiceRoutingPolicy()
        {
            // Starts with an empty list because Equals reads Count on it, so it must not be set to
            // null.
            OnlinePstnUsages = new List<OnlinePstnUsage>();
            CanBeDefinedOnlyInsideOrg = false;
        }
        [PsObjectProperty]
        public string Description { get; set; }
        public List<OnlinePstnUsage> OnlinePstnUsages { get; set; }

        /// <summary>
        /// A null Description on either side counts as empty, and a null list on other counts as
        /// empty. The counts must match; then each usage is compared by name with the other list's
        /// entry at the index IndexOf returns for it. For example, [A, B] equals [A, B] but not [B,
        /// A].
        /// </summary>
        public bool Equals(OnlineVoiceRoutingPolicy other)
        {
            if(other == null) return false;

            var otherOnlinePstnUsages = other.OnlinePstnUsages ?? new List<OnlinePstnUsage>();

            if(OnlinePstnUsages.Count != otherOnlinePstnUsages.Count)
                return false;

            return (Description ?? "").Equals(other.Description ?? "")
                   && OnlinePstnUsages.TrueForAll(s =>
                   {
                       var i = OnlinePstnUsages.IndexOf(s);
                       return s.Equals(otherOnlinePstnUsages[i]);
                   });
        }
        protected override void NameBuilder(StringBuilder sb) => sb.Append($"_VoiceRoutingPolicy");
    }

    public class OnlinePstnUsage : IEquatable<OnlinePstnUsage>
    {
        public int Id { get; set; }
        public int Rank { get; set; }
        public string Name { get; set; }
        public int OnlineVoiceRoutingPolicyId { get; set; }
        public OnlineVoiceRoutingPolicy OnlineVoiceRoutingPolicy { get; set; }

        /// <summary>
        /// Compares Name only, ordinal and case-sensitive; Id, Rank and the policy link are
        /// ignored, and this instance's Name must be non-null.
        /// </summary>
        public bool Equals(OnlinePstnUsage other)
        {
            if(other == null) return false;

            return Name.Equals(other.Name);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
