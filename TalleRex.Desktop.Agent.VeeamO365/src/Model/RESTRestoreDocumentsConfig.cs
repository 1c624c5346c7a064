using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointDocumentApi.SharePointDocumentRestoreDocumentsAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreDocumentsConfig
    {
    }
}
