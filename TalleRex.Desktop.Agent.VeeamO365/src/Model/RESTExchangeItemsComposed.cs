using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTExchangeItemsComposed
    {
    }
}
