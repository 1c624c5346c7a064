/*
 * One compliance history change for a column, given by ID and name, with old value, new value and
 * creation time.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class SecurityComplianceHistoryEntry
    {
        public int ColumnId { get; set; }
        public string ColumnName { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
