namespace TalleRex.Portal.VPS2016
{
    public partial class VdcAuditLog
    {
        protected global::TalleRex.Portal.UserControls.AuditLogControl auditLog;
    }
}
