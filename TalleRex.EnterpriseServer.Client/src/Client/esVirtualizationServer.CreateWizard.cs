using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Virtualization;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The calls of the portal's VPS 2016 create-by-template wizard, posted as TalleRex.EnterpriseServer's esVirtualizationServer actions of the
    /// same names take them.
    /// </summary>
    public partial class esVirtualizationServer : ServiceProxy
    {
        public string[] GetServers(int packageId) => PostWizard<string[]>("esVirtualizationServer/GetServers", new { packageId });

        public bool IsScVmmEnabled(int packageId) => PostWizard<bool>("esVirtualizationServer/IsScVmmEnabled", new { packageId });

        public string[] GetAvailabilitySets(int packageId) => PostWizard<string[]>("esVirtualizationServer/GetAvailabilitySets", new { packageId });

        public VmTemplate[] GetVmTemplatesByPackageId(int packageId) => PostWizard<VmTemplate[]>("esVirtualizationServer/GetVmTemplatesByPackageId", new { packageId });

        public NetworkAdapterDetails GetPrivateNetworkDetails(int packageId) => PostWizard<NetworkAdapterDetails>("esVirtualizationServer/GetPrivateNetworkDetails", new { packageId });

        /// <summary>The wizard's form (answer read as its Providers.ResultObjects IntResult, the same JSON): TalleRex.EnterpriseServer also takes skipAddManagementNetwork, which the wizard never sets (false).</summary>
        public IntResult CreateVirtualMachine(int packageId, string server, string hostname, string osTemplateFile, string password, string summaryLetterEmail,
            int cpuCores, int ramMB, int hddGB, int hddIOPSmin, int hddIOPSmax, int snapshots, bool dvdInstalled, bool bootFromCD, bool numLock,
            int externalAddressesNumber, bool randomExternalAddresses, int[] externalAddresses, int privateAddressesNumber, bool randomPrivateAddresses,
            string[] privateAddresses, VirtualMachine otherSettings, string[] availabilitySets, string scvmmTemplateId)
            => PostWizard<IntResult>("esVirtualizationServer/CreateVirtualMachine", new
            {
                packageId, server, hostname, osTemplateFile, password, summaryLetterEmail, cpuCores, ramMB, hddGB, hddIOPSmin, hddIOPSmax, snapshots,
                dvdInstalled, bootFromCD, numLock, externalAddressesNumber, randomExternalAddresses, externalAddresses, privateAddressesNumber,
                randomPrivateAddresses, privateAddresses, skipAddManagementNetwork = false, otherSettings, availabilitySets, scvmmTemplateId
            });

        private T PostWizard<T>(string route, object body)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<T, object>(EnviromentHelper.GetUri(route), body));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
    }
}
