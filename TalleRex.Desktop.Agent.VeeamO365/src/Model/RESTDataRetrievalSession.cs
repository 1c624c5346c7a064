using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IDataRetrievalSessionApi.DataRetrievalSessionGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTDataRetrievalSession
    {
    }
}
