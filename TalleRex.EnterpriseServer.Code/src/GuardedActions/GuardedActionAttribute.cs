namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
    /// <summary>
    /// How much a guarded action needs before it runs: a high-tier or personal-data action needs an
    /// approved request.
    /// </summary>
    public enum ActionTier
    {
        Low,
        High,
        PersonalDataChange
    }

    /// <summary>
    /// The contract of a guarded action: its tier, the Bot Policy switch that allows it, the parameters
    /// that name its target, and where its approval and ticket ids come from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public sealed class GuardedActionAttribute(ActionTier tier, string botPolicyKey) : Attribute
    {
        public ActionTier Tier { get; } = tier;

        public string BotPolicyKey { get; } = botPolicyKey;

        /// <summary>
        /// The parameters whose values, in this order, make the target's identity.
        /// </summary>
        public string[] TargetParameters { get; set; } = [];

        public string[] TargetAliases { get; set; }

        /// <summary>
        /// Comma-separated names of the actions this one undoes.
        /// </summary>
        public string Reverses { get; set; }

        public bool ReadOnlyTenantGate { get; set; } = true;

        public string ApprovalIdParameter { get; set; } = "approvalId";

        public string TicketIdParameter { get; set; } = "ticketId";
    }
}
