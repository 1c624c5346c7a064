/*
 * Filters and pages the audit log table by user, package, item, customer, organization, date
 * range, severity flags and name texts. It sorts by StartDate descending unless changed, and the
 * name texts default to empty strings.
 */
using System;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.Log
{
    public class AuditLogTablePagedFilter
    {
        public int UserId { get; set; }
        public int PackageId { get; set; }
        public int ItemId { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset EndDate { get; set; }
        public int CustomerId { get; set; }
        public AuditLogViewColumns SortColumn { get; set; } = AuditLogViewColumns.StartDate;
        public OrderDirection SortDirection { get; set; } = OrderDirection.Desc;
        public int CustomerOrganizationId { get; set; }
        /// <summary>
        /// Severity is chosen by three separate flags, each off by default.
        /// </summary>
        public bool IsInformation { get; set; }
        public bool IsWarning { get; set; }
        public bool IsError { get; set; }
        public bool WithExecutionLog { get; set; }
        public int PageIndex { get; set; }
        /// <summary>
        /// Defaults to int.MaxValue, so unless it is set the page size is as large as an int
        /// allows.
        /// </summary>
        public int PageSize { get; set; } = int.MaxValue;
        public string ItemName { get; set; } = string.Empty;
        public string SourceName { get; set; } = string.Empty;
        public string TaskName { get; set; } = string.Empty;
    }
}
