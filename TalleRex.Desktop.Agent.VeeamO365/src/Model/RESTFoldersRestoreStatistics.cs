using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeFolderApi.ExchangeFolderRestoreAction answers with.
    /// </summary>
    [DataContract]
    public class RESTFoldersRestoreStatistics
    {
    }
}
