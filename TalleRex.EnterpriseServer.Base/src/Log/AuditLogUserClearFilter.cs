/*
 * Selects audit log records to clear by user, package, item, customer and organization, a date
 * range and three severity flags. Its item, source and task name texts default to empty strings.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Log
{
    public class AuditLogUserClearFilter
    {
        public int UserId { get; set; }
        public int PackageId { get; set; }
        public int ItemId { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset EndDate { get; set; }
        public int CustomerId { get; set; }
        public int CustomerOrganizationId { get; set; }
        public bool IsInformation { get; set; }
        public bool IsWarning { get; set; }
        public bool IsError { get; set; }
        public string ItemName { get; set; } = string.Empty;
        public string SourceName { get; set; } = string.Empty;
        public string TaskName { get; set; } = string.Empty;
    }
}
