using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureServiceAccountsApi.AzureServiceAccountsGetResourceGroupByName answers with.
    /// </summary>
    [DataContract]
    public class RESTAzureResourceGroup
    {
    }
}
