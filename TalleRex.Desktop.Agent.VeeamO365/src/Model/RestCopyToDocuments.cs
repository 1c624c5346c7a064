using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveDocumentApi.OneDriveDocumentCopyToDocumentsAction sends.
    /// </summary>
    [DataContract]
    public class RestCopyToDocuments
    {
    }
}
