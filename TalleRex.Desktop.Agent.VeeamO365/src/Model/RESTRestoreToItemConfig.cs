using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointDocumentApi.SharePointDocumentRestoreDocumentActionByVersionIdTo sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToItemConfig
    {
    }
}
