using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IDataRetrievalApi.DataRetrievalUpdate sends.
    /// </summary>
    [DataContract]
    public class RESTDataRetrievalUpdateFromClient
    {
    }
}
