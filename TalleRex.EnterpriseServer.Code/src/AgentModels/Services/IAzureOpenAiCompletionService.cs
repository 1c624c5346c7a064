/*
 * Sends one prompt for a user; the Azure implementation returns null instead of throwing.
 */
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.AgentModels.Services
{
	public interface IAzureOpenAiCompletionService
	{
		Task<string> CompleteAsync(int userId, string prompt);
	}
}
