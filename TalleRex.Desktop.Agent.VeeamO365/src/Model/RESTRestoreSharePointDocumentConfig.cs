using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// The type of RESTOperatorRestoreSharePointDocumentsConfig.DocumentsRestoreConfigs.
    /// </summary>
    [DataContract]
    public class RESTRestoreSharePointDocumentConfig
    {
    }
}
