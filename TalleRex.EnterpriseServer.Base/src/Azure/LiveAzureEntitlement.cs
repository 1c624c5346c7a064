namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// A live (not cancelled) Azure subscription of an organization's Azure plan.
    /// </summary>
    public class LiveAzureEntitlement
    {
        public int OrganizationId { get; set; }

        public string OrganizationName { get; set; }

        public string AzurePlanId { get; set; }

        public string EntitlementId { get; set; }

        public string FriendlyName { get; set; }

        public string StatusStr { get; set; }

        /// <summary>Set when Partner Center accepted the entitlement's cancellation.</summary>
        public bool Accepted { get; set; }

        /// <summary>Why the cancellation failed, when it did.</summary>
        public string Error { get; set; }
    }
}
