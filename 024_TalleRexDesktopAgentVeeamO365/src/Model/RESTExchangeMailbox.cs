using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeMailboxApi.ExchangeMailboxGetById answers with. No line of the code reads or sets its members, so it declares none.
    /// </summary>
    [DataContract]
    public class RESTExchangeMailbox
    {
    }
}
