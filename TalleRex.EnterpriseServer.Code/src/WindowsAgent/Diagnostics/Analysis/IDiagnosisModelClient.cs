using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>Asks the language model configured for the user a diagnosis question (AnthropicDiagnosisModelClient).</summary>
    public interface IDiagnosisModelClient
    {
        Task<DiagnosisModelAnswer> AskAsync(int userId, string systemPrompt, string userPrompt, CancellationToken cancellationToken);
    }
}
