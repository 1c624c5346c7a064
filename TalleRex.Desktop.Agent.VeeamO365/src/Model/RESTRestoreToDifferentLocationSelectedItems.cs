using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemRestoreItemsToAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToDifferentLocationSelectedItems
    {
    }
}
