using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureServiceAccountsApi.AzureServiceAccountsGetDeviceCode answers with.
    /// </summary>
    [DataContract]
    public class RESTDeviceCodeInfo
    {
    }
}
