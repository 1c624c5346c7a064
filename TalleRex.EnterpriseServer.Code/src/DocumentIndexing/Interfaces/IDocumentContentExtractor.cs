using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces
{
    /// <summary>
    /// Service for extracting textual content from OneDrive documents.
    /// </summary>
    public interface IDocumentContentExtractor
    {
        /// <summary>
        /// Extracts text content from a document.
        /// </summary>
        /// <param name="content">The document binary content.</param>
        /// <param name="mimeType">The MIME type of the document.</param>
        /// <param name="fileName">The file name of the document.</param>
        /// <returns>Extracted text content, or null if extraction isn't supported.</returns>
        Task<string> ExtractTextAsync(byte[] content, string mimeType, string fileName);

        /// <summary>
        /// Checks whether a given MIME type (or file extension) is supported for text extraction.
        /// </summary>
        /// <param name="mimeType">The MIME type to check. If not available, the file name is used to determine the extension.</param>
        /// <param name="fileName">The file name.</param>
        /// <returns>True if the file type is supported.</returns>
        bool IsSupportedFileType(string mimeType, string fileName);

        /// <summary>
        /// Gets the list of MIME types supported for text extraction.
        /// </summary>
        string[] GetSupportedMimeTypes();
        /// <summary>
        /// Extension-based counterpart of GetSupportedMimeTypes, used when no MIME type is
        /// available.
        /// </summary>
        string[] GetSupportedFileExtensions();
    }
}
