using System;

// Named by the provider contract and the label deployment result.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels
{
    [Serializable]
    public class TenantSensitivityLabel
    {
        // The label's name as the tenant shows it (ReportController lists them).
        public string DisplayName { get; set; }
    }
}
