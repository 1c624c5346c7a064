using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceDiagnosticAnalysisFeedback (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class DeviceDiagnosticAnalysisFeedbackEntity
    {
        [Key]
        public int Id { get; set; }
        public int? AnalysisId { get; set; }
        public int? BundleId { get; set; }
        public int DeviceId { get; set; }
        public int? OrgItemId { get; set; }
        public byte Verdict { get; set; }
        public string ActualCause { get; set; }
        public string JudgedCause { get; set; }
        public string ModelName { get; set; }
        public string PromptVersion { get; set; }
        public int? UserId { get; set; }
        public DateTime CreatedAtUtc { get; set; }
    }
}
