using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeMailboxApi.ExchangeMailboxGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTExchangeMailbox
    {
    }
}
