using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemRestoreItemsAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToOriginalLocationSelectedItems
    {
    }
}
