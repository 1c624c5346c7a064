using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureServiceAccountsApi.AzureServiceAccountsGetSubnetByName answers with.
    /// </summary>
    [DataContract]
    public class RESTAzureSubnet
    {
    }
}
