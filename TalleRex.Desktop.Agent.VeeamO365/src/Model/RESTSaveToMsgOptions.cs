using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemSaveItems sends.
    /// </summary>
    [DataContract]
    public class RESTSaveToMsgOptions
    {
    }
}
