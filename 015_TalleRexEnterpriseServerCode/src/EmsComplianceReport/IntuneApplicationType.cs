namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    /// <summary>
    /// The kind an IntuneApps row's Type column holds, as EmsComplianceReportLogic filters on it:
    /// only Provisioning apps count toward an organization's Intune deployment status. No line
    /// gives the stored number; Provisioning is taken as the first value.
    /// </summary>
    public enum IntuneApplicationType
    {
        Provisioning = 0
    }
}
