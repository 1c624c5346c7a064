using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Virtualization;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>The virtual machines of a storage space, which the portal's storage spaces list asks before a delete
    /// (esVirtualizationServer/GetVirtualMachinesBySpaceId; the server names its argument serviceId).</summary>
    public partial class esVirtualizationServer : ServiceProxy
    {
        public VirtualMachineMetaItem[] GetVirtualMachinesBySpaceId(int serviceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<VirtualMachineMetaItem[], object>(EnviromentHelper.GetUri("esVirtualizationServer/GetVirtualMachinesBySpaceId"), new { serviceId = serviceId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
    }
}
