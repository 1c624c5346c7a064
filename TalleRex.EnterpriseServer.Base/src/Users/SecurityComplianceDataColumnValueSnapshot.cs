/*
 * Read view of a compliance column's value, joined with the column's name, its descriptions and
 * its last update date.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class SecurityComplianceDataColumnValueSnapshot
    {
        public int ColumnId { get; set; }
        public string ColumnName { get; set; }
        public string Value { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public DateTime LastUpdatedDate { get; set; }
    }
}
