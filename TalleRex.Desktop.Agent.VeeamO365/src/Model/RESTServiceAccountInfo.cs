using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureServiceAccountsApi.AzureServiceAccountsAdd answers with.
    /// </summary>
    [DataContract]
    public class RESTServiceAccountInfo
    {
    }
}
