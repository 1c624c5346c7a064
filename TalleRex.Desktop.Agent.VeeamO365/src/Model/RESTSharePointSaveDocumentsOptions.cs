using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointDocumentApi.SharePointDocumentSaveDocumentsAction sends.
    /// </summary>
    [DataContract]
    public class RESTSharePointSaveDocumentsOptions
    {
    }
}
