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
        NoConnector = 4
    }
}
