using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureServiceAccountsApi.AzureServiceAccountsGetVirtualNetworkByName answers with.
    /// </summary>
    [DataContract]
    public class RESTAzureVirtualNetwork
    {
    }
}
