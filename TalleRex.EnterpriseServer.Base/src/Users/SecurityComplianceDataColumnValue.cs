/*
 * Stored value of one compliance column for one item, linked by item and column IDs, with a
 * creation date and an optional update date.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class SecurityComplianceDataColumnValue
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int ColumnId { get; set; }
        public string Value { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
    }
}
