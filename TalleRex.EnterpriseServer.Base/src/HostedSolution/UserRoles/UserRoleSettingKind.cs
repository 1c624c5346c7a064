namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    /// <summary>
    /// Stable setting kinds used by role templates, template generation, and tenant comparison.
    /// Persisted values must not be renumbered without a data migration plan.
    /// </summary>
    public enum UserRoleSettingKind
    {
        /// <summary>
        /// Numbers 11 to 19 are unused, so 20 and 21 form their own group for scalar settings.
        /// </summary>
        SecurityGroup = 0,

        DistributionList = 1,

        Microsoft365Group = 2,

        RdsCollection = 3,

        SharedFolder = 4,

        SharePointPermission = 5,

        License = 6,

        IntuneApp = 7,

        FullAccessDelegate = 8,

        SendAsDelegate = 9,

        SendOnBehalfDelegate = 10,

        /// <summary>
        /// Starts a separate range at 20.
        /// </summary>
        Flag = 20,

        Value = 21,

        /// <summary>
        /// The outbound-delivery settings, which PendingMailboxAutoFix never applies; no requirement
        /// of TalleRex.EnterpriseServer.Base's kinds carries it.
        /// </summary>
        OutboundDelivery = 22
    }
}
