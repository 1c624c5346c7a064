using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemRestoreItemAction answers with.
    /// </summary>
    [DataContract]
    public class RESTItemsRestoreStatistics
    {
    }
}
