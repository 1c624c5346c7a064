/*
 * Holds an OpenAI embedding client together with a deployment name string.
 */
using OpenAI.Embeddings;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models
{
	public class OpenAIClientInfo
	{
		public EmbeddingClient Client { get; set; }
		public string DeploymentName { get; set; }
	}
}
