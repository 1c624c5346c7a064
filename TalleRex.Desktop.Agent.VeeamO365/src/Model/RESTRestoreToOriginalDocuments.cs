using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveDocumentApi.OneDriveDocumentRestoreDocumentsAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToOriginalDocuments
    {
    }
}
