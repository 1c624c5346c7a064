using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IExchangeFolderApi.ExchangeFolderRestoreAction sends.
    /// </summary>
    [DataContract]
    public class RESTRestoreToOriginalLocation
    {
    }
}
