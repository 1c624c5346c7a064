/*
 * Request body giving a diagnostic setting name, a workspace identifier, and the arrays of log and
 * metric entries to configure.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class CreateOrUpdateDiagnosticSettingsRequest
    {
        public string Name { get; set; }
        public string WorkspaceId { get; set; }
        public DiagnosticSettingsModelLog[] Logs { get; set; }
        public DiagnosticSettingsModelMetric[] Metrics { get; set; }
    }
}
