using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointItemApi.SharePointItemGetById answers with.
    /// </summary>
    [DataContract]
    public class RESTSharePointItem
    {
    }
}
