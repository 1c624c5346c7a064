using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureServiceAccountsApi.AzureServiceAccountsUpdate sends.
    /// </summary>
    [DataContract]
    public class RESTServiceAccountUpdateData
    {
    }
}
