using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IDataRetrievalApi.DataRetrievalCreate sends.
    /// </summary>
    [DataContract]
    public class RESTDataRetrievalFromClient
    {
    }
}
