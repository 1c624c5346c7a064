/*
 * Generates float embedding vectors for text, and also counts tokens, checks a threshold, builds
 * partial content and refreshes a client queue.
 */
namespace TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;

public interface IEmbeddingService
{
    Task<List<float>> GenerateEmbeddings(string text);

    bool CheckIfThresholdExceeded(string text);
    int GetTokensLength(string text);
    string BuildPartialContent(string text);
    void RefreshClientQueue();
}
