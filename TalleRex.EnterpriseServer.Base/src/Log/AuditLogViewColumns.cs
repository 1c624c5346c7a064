/*
 * Columns of the audit-log view, numbered in declaration order from Id at 0 to
 * UsernameCustomerOrganization at 10.
 */
namespace TalleRex.EnterpriseServer.Base.Log
{
    public enum AuditLogViewColumns
    {
        Id = 0,
        UserId,
        SeverityId,
        StartDate,
        FinishDate,
        ItemId,
        SourceName,
        TaskName,
        ItemName,
        Username,
        UsernameCustomerOrganization,
    }
}
