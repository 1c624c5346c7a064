using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureServiceAccountsApi.AzureServiceAccountsGetLocationByName answers with.
    /// </summary>
    [DataContract]
    public class RESTAzureLocation
    {
    }
}
