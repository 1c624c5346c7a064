namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// Numbered from 1, so 0 is not a named finding.
    /// </summary>
    public enum ConnectWiseDomainEmailSecurityConfigType
    {
        MXRecordsMismatch = 1,
        RejectListMisconfig = 2,
        EnhancedFilterMisconfig = 3,
        NoConnector = 4,
        // The names the mail-flow (routing bypass) findings give the same ticket types (stored as TypeId).
        MailFlowMXDomian = MXRecordsMismatch,
        MailFlowSenderIP = RejectListMisconfig,
        MailFlowOriginationIP = EnhancedFilterMisconfig,
        MailFlowConnector = NoConnector,
        // The names the unprotected domains report gives them.
        MX_RECORDS_MISMATCH = MXRecordsMismatch,
        REJECT_LIST_MISCONFIGURATION = RejectListMisconfig,
        ENHANCED_FILTERS_MISMATCH = EnhancedFilterMisconfig,
        NO_O365_MAIL_CONNECTOR = NoConnector
    }
}
