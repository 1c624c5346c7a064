using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What ISharePointItemApi.SharePointItemRestoreItemsActionTo sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToItemsConfig
    {
    }
}
