using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointDocumentApi.SharePointDocumentRestoreDocumentsActionTo sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToDocumentsConfig
    {
    }
}
