using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Virtualization;
using TalleRex.EnterpriseServer.Base.Virtualization;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>The calls of the portal's VPS2016 machine grid and its actions, speaking TalleRex.EnterpriseServer's esVirtualizationServer
    /// actions of the same names.</summary>
    public partial class esVirtualizationServer : ServiceProxy
    {
        public VirtualMachineMetaItemsPaged GetVirtualMachines(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<VirtualMachineMetaItemsPaged, object>(EnviromentHelper.GetUri("esVirtualizationServer/GetVirtualMachines"), new { packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public VirtualMachine GetVirtualMachineItem(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<VirtualMachine, object>(EnviromentHelper.GetUri("esVirtualizationServer/GetVirtualMachineItem"), new { itemId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public VirtualMachine[] GetVirtualMachinesByServiceId(int serviceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<VirtualMachine[], object>(EnviromentHelper.GetUri("esVirtualizationServer/GetVirtualMachinesByServiceId"), new { serviceId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public bool AnyVmTemplate()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esVirtualizationServer/AnyVmTemplate"), new { }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public ResultObject ChangeVirtualMachineState(int itemId, VirtualMachineRequestedState state)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esVirtualizationServer/ChangeVirtualMachineState"), new { itemId, state }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public ResultObject CreateSnapshot(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esVirtualizationServer/CreateSnapshot"), new { itemId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
    }
}
