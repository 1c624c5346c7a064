using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SmileBackDataHistory: the satisfaction figures fetched from SmileBack for one company and period.
    /// </summary>
    [Table("SmileBackDataHistory")]
    public partial class SmileBackDataHistoryEntity
    {
        [Key]
        public int Id { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset EndDate { get; set; }
        public string CompanyName { get; set; }
        public DateTimeOffset FetchedDate { get; set; }
        public int RatedReviewsCount { get; set; }
        public int TotalReviewsCount { get; set; }
        public double RatedPercentage { get; set; }
        public double Score { get; set; }
        public bool IsDataComplete { get; set; }
    }
}
