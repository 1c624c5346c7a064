using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// The type of RESTOperatorRestoreSharePointItemsConfig.ItemsRestoreConfigs.
    /// </summary>
    [DataContract]
    public class RESTRestoreSharePointItemConfig
    {
    }
}
