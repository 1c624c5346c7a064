namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics
{
    /// <summary>
    /// Stable category of a diagnosis component.
    /// </summary>
    public enum DiagnosisComponentKind
    {
        /// <summary>
        /// Unknown is 0, so an unset kind reads as Unknown rather than as a real category.
        /// </summary>
        Unknown = 0,
        Hardware = 1,
        Software = 2,
        Configuration = 3,
        Environment = 4
    }

    /// <summary>
    /// Technician verdict recorded on the diagnosis feedback row.
    /// </summary>
    public enum DiagnosisFeedbackVerdict
    {
        /// <summary>
        /// Agree is 0, so a feedback row with no verdict set reads as Agree, not Undecided.
        /// </summary>
        Agree = 0,
        Disagree = 1,
        PartlyRight = 2,
        Undecided = 3
    }

    public enum DiagnosisImpact
    {
        /// <summary>
        /// Unknown is 0 here and in the cause-state and urgency lists, so an unset field never
        /// reads as a real value.
        /// </summary>
        Unknown = 0,
        AffectsUser = 1,
        Risk = 2,
        Hygiene = 3
    }

    public enum DiagnosisPriorCauseState
    {
        Unknown = 0,
        StillPresent = 1,
        Resolved = 2,
        Changed = 3,
        // "Could not tell": a prior cause the model answers without a claim, so without a citation.
        Uncertain = 4
    }

    public enum DiagnosisUrgency
    {
        Unknown = 0,
        Now = 1,
        Soon = 2,
        Monitor = 3
    }

    public enum DiagnosticAnalysisStatus
    {
        /// <summary>
        /// Pending is 0, so a default status reads as Pending.
        /// </summary>
        Pending = 0,
        Completed = 1,
        Failed = 2,
        Rejected = 3,
        /// <summary>DiagnosisValidation's name for Rejected: an answer that failed validation and is stored without a result.</summary>
        Partial = Rejected,
        InsufficientEvidence = 4,
        Healthy = 5
    }

    public enum DiagnosticAnalysisTrigger
    {
        Manual = 0,
        Automatic = 1
    }

    public enum DiagnosticBundleRedemptionStatus
    {
        /// <summary>
        /// Granted is 0, so an unset result reads as Granted rather than as a failure.
        /// </summary>
        Granted = 0,
        Invalid = 1,
        Expired = 2,
        PincodeRequired = 3,
        BundleUnavailable = 4
    }

    public enum DiagnosticBundleStatus
    {
        /// <summary>
        /// Pending is 0, so a default bundle status reads as Pending.
        /// </summary>
        Pending = 0,
        Available = 1,
        Failed = 2,
        Expired = 3
    }

    public enum DiagnosticBundleTriggerSource
    {
        Manual = 0,
        Automatic = 1
    }

    public enum DiagnosticCollectionProfile
    {
        /// <summary>
        /// AgentLogs is 0, so an unset profile selects it rather than Standard.
        /// </summary>
        AgentLogs = 0,
        Standard = 1,
        Full = 2,
        /// <summary>The profile that the server's SendLogs uses by default.</summary>
        Screenshot = 3,
        // The names TalleRex.EnterpriseServer.Client's esWindowsAgent.DrivesAndRemoteAdUsers gives the profiles: Complete is Full (as TalleRex.EnterpriseServer reads it); Quick, the lighter
        // diagnostics request, is Standard.
        Complete = Full,
        Quick = Standard
    }

    /// <summary>
    /// Outcome of resolving a service-desk ticket and issuing a matching
    /// device-diagnostics instruction.
    /// </summary>
    public enum TicketDeviceDiagnosticsOutcome
    {
        /// <summary>
        /// Requested is 0, so a default outcome reads as success; every other value names why no
        /// instruction was issued.
        /// </summary>
        Requested = 0,
        AlreadyRequested = 1,
        TicketNotFound = 2,
        TicketClosed = 3,
        NoContact = 4,
        NoOrganization = 5,
        AmbiguousOrganization = 6,
        ContactNotFound = 7,
        NoManagedDevice = 8,
        AgentNotActive = 9,
        DeviceBusy = 10,
        NoDiagnosticsStorage = 11,
        Failed = 12
    }
}
