using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IReportsApi.ReportsGenerateStorageConsumptionAction sends.
    /// </summary>
    [DataContract]
    public class RESTStorageConsumptionOptions
    {
    }
}
