using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IRestoreSessionApi.RestoreSessionDeviceCodeAction sends.
    /// </summary>
    [DataContract]
    public class RESTDeviceCodeRequestOptions
    {
    }
}
