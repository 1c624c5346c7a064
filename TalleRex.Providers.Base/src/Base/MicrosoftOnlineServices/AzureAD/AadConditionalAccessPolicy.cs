using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Conditional access policy flattened for display. The list and array members have no
    /// initializers, so each may be null when the source omitted it.
    /// </summary>
    public class AadConditionalAccessPolicy
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public AadConditionalAccessPolicyState State { get; set; }
        public string GrantControlsOperator { get; set; }
        public List<AadConditionalAccessGrantControl> BuiltInControls { get; set; }
        public List<string> IncludeApplications { get; set; }

        /// <summary>
        /// Entra user object GUIDs (or <c>All</c>) that the policy's
        /// <c>conditions.users.includeUsers</c> array contains.
        /// </summary>
        public string[] IncludeUsers { get; set; }
        public List<string> IncludeGroups { get; set; }
        public List<string> ClientAppTypes { get; set; }

        /// <summary>
        /// User GUIDs the policy explicitly exempts.
        /// </summary>
        public List<string> ExcludeUsers { get; set; }

        /// <summary>
        /// Guest/external-user exemptions of the policy.
        /// </summary>
        public AadConditionalAccessPolicyGuestsOrExternalUsers ExcludeGuestsOrExternalUsers { get; set; }
        public AadConditionalAccessPolicyRiskLevel[] ConditionUserRiskLevels { get; set; }
        public AadConditionalAccessPolicyRiskLevel[] ConditionSignInRiskLevels { get; set; }
    }

    /// <summary>
    /// Guests or external users container - see
    /// https://learn.microsoft.com/en-us/graph/api/resources/conditionalaccessguestsorexternalusers.
    /// </summary>
    public class AadConditionalAccessPolicyGuestsOrExternalUsers
    {
        /// <summary>
        /// Null or empty when the policy names no guest types.
        /// </summary>
        public List<AadConditionalAccessGuestOrExternalUserTypes> GuestOrExternalUserTypes { get; set; }
        public AadConditionalAccessPolicyExternalTenants ExternalTenants { get; set; }
    }

    public class AadConditionalAccessPolicyExternalTenants
    {
        /// <summary>
        /// Says how ExternalTenants is scoped.
        /// </summary>
        public AadConditionalAccessExternalTenantsMembershipKind MembershipKind { get; set; }
    }
}
