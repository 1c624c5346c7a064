using TalleRex.EnterpriseServer.Code.DocumentIndexing.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces
{
    /// <summary>
    /// Service interface that converts a collection of DocumentIndex into a collection of vectors (Float array).
    /// </summary>
    public interface IDocumentVectorizeService
    {
        /// <summary>
        /// Vectorizes DocumentIndex instance making generating embeddings.
        /// </summary>
        /// <param name="document">Document to be vectorized</param>
        Task<List<DocumentIndex>> VectorizeDocumentAsync(DocumentIndex document);

        /// <summary>
        /// Vectorizes DocumentIndex instances making generating embeddings.
        /// </summary>
        /// <param name="documents">Documents to be vectorized</param>
        Task<List<DocumentIndex>> VectorizeDocumentsAsync(List<DocumentIndex> documents);
    }
}
