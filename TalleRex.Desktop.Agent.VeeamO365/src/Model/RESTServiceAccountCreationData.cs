using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureServiceAccountsApi.AzureServiceAccountsAdd sends.
    /// </summary>
    [DataContract]
    public class RESTServiceAccountCreationData
    {
    }
}
