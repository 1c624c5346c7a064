using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemOperatorRestore sends.
    /// </summary>
    [DataContract]
    public class RESTOperatorRestoreOptions
    {
    }
}
