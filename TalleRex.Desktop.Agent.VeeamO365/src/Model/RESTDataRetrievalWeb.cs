using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IDataRetrievalApi.DataRetrievalGetWebs answers with.
    /// </summary>
    [DataContract]
    public class RESTDataRetrievalWeb
    {
    }
}
