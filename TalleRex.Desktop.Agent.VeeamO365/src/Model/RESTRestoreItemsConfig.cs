using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointItemApi.SharePointItemRestoreItemsAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreItemsConfig
    {
    }
}
