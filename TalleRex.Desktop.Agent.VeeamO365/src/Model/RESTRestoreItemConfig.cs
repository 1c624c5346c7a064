using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointDocumentApi.SharePointDocumentRestoreDocumentAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreItemConfig
    {
    }
}
