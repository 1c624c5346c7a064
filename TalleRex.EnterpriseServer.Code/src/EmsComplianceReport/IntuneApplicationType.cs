namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    /// <summary>
    /// The kind an IntuneApps row's Type column holds, as EmsComplianceReportLogic filters on it:
    /// only Provisioning apps count toward an organization's Intune deployment status; Provisioning
    /// is stored as 0.
    /// </summary>
    public enum IntuneApplicationType
    {
        Provisioning = 0
    }
}
