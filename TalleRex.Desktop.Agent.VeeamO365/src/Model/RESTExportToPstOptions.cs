using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeItemApi.ExchangeItemExportItemToPstAction sends.
    /// </summary>
    [DataContract]
    public class RESTExportToPstOptions
    {
    }
}
