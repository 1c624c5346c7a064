using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveDocumentApi.OneDriveDocumentSaveDocumentsAction sends.
    /// </summary>
    [DataContract]
    public class RESTSaveDocumentsOptions
    {
    }
}
