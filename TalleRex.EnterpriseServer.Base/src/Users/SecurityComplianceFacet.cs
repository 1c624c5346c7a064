/*
 * Facet results for one compliance column, named by ID and name; each bucket pairs a value string
 * with an integer count.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class SecurityComplianceFacetBucket
    {
        public string Value { get; set; }
        public int Count { get; set; }
    }

    public class SecurityComplianceFacet
    {
        public int ColumnId { get; set; }
        public string ColumnName { get; set; }
        public SecurityComplianceFacetBucket[] Buckets { get; set; }
    }
}
