using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemSendItemsToDifferentAddressAction sends.
    /// </summary>
    [DataContract]
    public class RESTSendToDifferentAddressOptions
    {
    }
}
