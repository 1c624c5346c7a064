/*
 * Turns text into embedding vectors through Azure OpenAI embedding deployments taken in
 * round-robin order, and measures or trims text by token count. The client queue is built on first
 * use from the endpoints of the default embedding agent model, one client per endpoint, and
 * RefreshClientQueue can rebuild it later. Each attempt in GenerateEmbeddings takes the next
 * client in the queue, and a failed attempt is retried after a growing delay. Trimming and
 * checking both use the text-embedding-3-large tokenizer and the shared Threshold.
 */
using TalleRex.EnterpriseServer.Base.AgentModel;
using TalleRex.EnterpriseServer.Code.AgentModels;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Users;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;
using OpenAI.Embeddings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Azure;
using Azure.AI.OpenAI;
using OpenAI;

using System.ClientModel;
using System.Linq;
using TiktokenSharp;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public class EmbeddingService(IUserController userController, IAgentModelsController agentModelsController) : IEmbeddingService
    {
        /// <summary>
        /// Token limit shared by the trimming and checking methods. A text of exactly 8000 tokens
        /// is not over the limit and is kept whole.
        /// </summary>
        public const int Threshold = 8000;

        private readonly IUserController _userController = userController;
        private readonly IAgentModelsController _agentModelsController = agentModelsController;

        /// <summary>
        /// Null until first use. Clients rotate by dequeue and re-enqueue, and a refresh replaces
        /// the whole queue.
        /// </summary>
        private ConcurrentQueue<OpenAIClientInfo> _clientQueue;
        private readonly object _initializationLock = new ();

        private const int MaxRetries = 3;

        public void RefreshClientQueue()
        {
            // Uses the same lock as first-use initialization, so a refresh and a lazy
            // initialization cannot both build a queue at once.
            lock (_initializationLock)
            {
                InitializeEmbeddingClients();
            }
        }
        
        private void InitializeEmbeddingClients()
        {
            // Blocks on the async lookup, and uses only the first default embedding model
            // returned.
            var agentModelSettings = _agentModelsController.GetDefaultAgentModel(1, AgentModelType.Embedding).GetAwaiter().GetResult().FirstOrDefault();

            // When no settings are found, an existing non-empty queue is kept as is. The method
            // throws only when there is no usable queue at all.
            if (agentModelSettings != null)
            {
                // If the model has no endpoints, this queue stays empty and
                // GetOpenAIEmbeddingClient later throws "Client queue is empty".
                _clientQueue = new ConcurrentQueue<OpenAIClientInfo>();

                foreach (var endpoint in agentModelSettings.AgentModelEndpoints.ToList())
                {
                    var tokenCredential = new AzureKeyCredential(endpoint.ApiKey);
                    var azureOpenAiClient = new AzureOpenAIClient(new Uri(endpoint.ApiUrl), tokenCredential);
                    var embeddingClient = azureOpenAiClient.GetEmbeddingClient(endpoint.DeployemntName);
                    
                    _clientQueue.Enqueue(new OpenAIClientInfo
                    {
                        Client = embeddingClient,
                        DeploymentName = endpoint.DeployemntName
                    });
                }
            }
            else if(_clientQueue == null || _clientQueue.IsEmpty)
                throw new InvalidOperationException("No valid Azure Embedding settings found in Settings -> Policies -> Bot policy");
        }

        /// <summary>
        /// Uses double-checked locking so initialization runs once. The head of the queue is then
        /// moved to the tail, so calls cycle through the endpoints: with queue A,B,C this returns A
        /// and leaves B,C,A, and the next call returns B.
        /// </summary>
        private OpenAIClientInfo GetOpenAIEmbeddingClient()
        {
            if (_clientQueue == null)
            {
                lock (_initializationLock)
                {
                    if (_clientQueue == null)
                    {
                        InitializeEmbeddingClients();
                    }
                }
            }

            if (!_clientQueue.TryDequeue(out var clientInfo))
            {
                throw new InvalidOperationException("Client queue is empty. No clients are available for embedding.");
            }

            // Re-enqueue the client for load balancing
            _clientQueue.Enqueue(clientInfo);

            return clientInfo;
        }

        public async Task<List<float>> GenerateEmbeddings(string text)
        {
            int retryCount = 0;
            // Makes at most three attempts, each on the next client, so with several endpoints a
            // retry goes to a different one. The waits are 2 s after the first failure and 4 s
            // after the second, and the third failure rethrows the original exception.
            while (retryCount < MaxRetries)
            {
                try
                {
                    var clientInfo = GetOpenAIEmbeddingClient();
                    var companyMemories = new List<string> { text };

                    var companyMemoriesEmbeddings = await clientInfo.Client.GenerateEmbeddingsAsync(companyMemories);

                    // Only one input is sent, so the result holds exactly one embedding, at index
                    // 0.
                    return companyMemoriesEmbeddings.Value[0].ToFloats().ToArray().ToList();
                }
                catch (Exception)
                {
                    retryCount++;
                    if (retryCount >= MaxRetries)
                    {
                        throw;
                    }
                    await Task.Delay(TimeSpan.FromSeconds(2 * retryCount));
                }
            }
            throw new InvalidOperationException("Failed to generate embeddings after multiple retries.");
        }

        /// <summary>
        /// Encodes the text, keeps the first 8000 tokens and decodes them back to text. A shorter
        /// text is returned as a decode of all its tokens.
        /// </summary>
        public string BuildPartialContent(string text)
        {
            var tikToken = TikToken.EncodingForModel("text-embedding-3-large");
            var tokens = tikToken.Encode(text, null, null).Take(Threshold).ToList();

            return tikToken.Decode(tokens);
        }

        public int GetTokensLength(string text)
        {
            var tikToken = TikToken.EncodingForModel("text-embedding-3-large");

            return tikToken.Encode(text, null, null).Count;
        }

        public bool CheckIfThresholdExceeded(string text)
        {
            // The check is strictly greater than, so 8001 tokens exceeds the limit and 8000 does
            // not.
            return GetTokensLength(text) > Threshold;
        }
    }
}
