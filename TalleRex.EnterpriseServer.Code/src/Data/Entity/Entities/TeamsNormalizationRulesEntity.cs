using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsNormalizationRules (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    [Table("TeamsNormalizationRules")]
    public partial class TeamsNormalizationRulesEntity
    {
        [Key]
        public int Id { get; set; }
        public string Description { get; set; }
        public string Pattern { get; set; }
        public string Translation { get; set; }
        public bool IsInternalExtension { get; set; }
        public int DialPlanId { get; set; }
        public int? BeginWith { get; set; }
        public int? Length { get; set; }
        public bool LengthExactly { get; set; }
        public int? RemoveFromStart { get; set; }
        public string AddToBegin { get; set; }
    }
}
