using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemSendItemToDifferentAddressAction sends.
    /// </summary>
    [DataContract]
    public class RESTSendAsMsgOptions
    {
    }
}
