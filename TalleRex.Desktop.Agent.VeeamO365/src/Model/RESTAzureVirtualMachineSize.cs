using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IAzureServiceAccountsApi.AzureServiceAccountsGetVirtualMachineSizeByName answers with.
    /// </summary>
    [DataContract]
    public class RESTAzureVirtualMachineSize
    {
    }
}
