using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IDataRetrievalApi.DataRetrievalCreate answers with.
    /// </summary>
    [DataContract]
    public class RESTDataRetrievalComposed
    {
    }
}
