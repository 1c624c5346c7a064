using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureServiceAccountsApi.AzureServiceAccountsGetDeviceCode sends.
    /// </summary>
    [DataContract]
    public class RESTDeviceCodeInfoRequest
    {
    }
}
