/*
 * Change record for one item's compliance column, holding the new and old values and the time the
 * change was recorded.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class SecurityComplianceDataColumnValueHistory
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int ColumnId { get; set; }
        public string NewValue { get; set; }
        public string OldValue { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
