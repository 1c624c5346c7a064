using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeFolderApi.ExchangeFolderGetByFolderId answers with.
    /// </summary>
    [DataContract]
    public class RESTExchangeFolder
    {
    }
}
