using System;
using System.Collections.Generic;
using System.IO;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices
{
    public enum DocumentType
    {
        All,
        Pdf,
        Doc,
        Jpg
    }
    /// <summary>
    /// Each file is addressed by propertyName, id, name and albumName together; the same set is
    /// needed to delete or update it.
    /// </summary>
    public interface IBlobService
    {
        string UpLoadFile(string propertyName, Stream stream, Guid id, string name, string albumName, IDictionary<string, string> metadata = null);
        bool DeleteFile(string propertyName, Guid id, string name, string albumName);
        /// <summary>
        /// Deletes a file by the path returned at upload, without the parts that make it up.
        /// </summary>
        bool DeleteFile(string externalPath);
        void UpdateMetaData(IDictionary<string, string> metadata, string propertyName, Guid id, string name, string albumName);

        /// <summary>
        /// Uploads an image for use in HTML e-mails.
        /// </summary>
        string UploadHtmlEditorImage(Stream stream, string userName, string organizationName);

        /// <summary>
        /// Downloads a blob by its externalPath and returns the raw bytes and MIME type.
        /// </summary>
        (byte[] Bytes, string MimeType) DownloadByExternalPath(string externalPath);
    }
}
