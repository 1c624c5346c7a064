using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemSendItemsToDefaultAddressAction sends.
    /// </summary>
    [DataContract]
    public class RESTSendToDefaultAddressOptions
    {
    }
}
