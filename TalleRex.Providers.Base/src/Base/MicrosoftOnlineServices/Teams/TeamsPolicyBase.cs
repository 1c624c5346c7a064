/*
 * Common base for Teams policies, holding ids, the owning plan and flags. Name is rebuilt on every
 * read by passing a fresh StringBuilder to the subclass's NameBuilder.
 */
using System.Text;
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public abstract class TeamsPolicyBase
    {
        protected abstract void NameBuilder(StringBuilder sb);
        public int Id { get; set; }

        public int TeamsUserPlanId { get; set; }
        /// <summary>
        /// Kept out of JSON, so serializing a plan's policies does not lead back into the plan.
        /// </summary>
        [JsonIgnore]
        public TeamsUserPlan TeamsUserPlan { get; set; }

        public bool UseDefault { get; set; }
        public string OriginName { get; set; }
        public bool CanBeDefinedOnlyInsideOrg { get; set; }

        public string Name
        {
            get
            {
                var sb = new StringBuilder("");
                NameBuilder(sb);
                return sb.ToString();
            }
        }
    }
}
