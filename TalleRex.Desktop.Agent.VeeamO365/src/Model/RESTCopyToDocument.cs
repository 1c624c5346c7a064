using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveDocumentApi.OneDriveDocumentCopyToDocumentAction sends.
    /// </summary>
    [DataContract]
    public class RESTCopyToDocument
    {
    }
}
