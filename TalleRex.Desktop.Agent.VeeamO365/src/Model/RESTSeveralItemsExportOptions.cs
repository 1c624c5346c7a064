using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemExportItemsToPstAction sends.
    /// </summary>
    [DataContract]
    public class RESTSeveralItemsExportOptions
    {
    }
}
