using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.Providers.Virtualization;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The proxy of the enterprise server's esVirtualizationServer service (the portal's ES.Services.VPS2016): the calls
    /// the portal's VPS 2016 grids make, posted as TalleRex.EnterpriseServer's actions of the same names take them.
    /// </summary>
    public partial class esVirtualizationServer : ServiceProxy
    {
        public NetworkAdapterDetails GetExternalNetworkAdapterDetails(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<NetworkAdapterDetails, object>(EnviromentHelper.GetUri("esVirtualizationServer/GetExternalNetworkAdapterDetails"), new { itemId = itemId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public NetworkAdapterDetails GetPrivateNetworkAdapterDetails(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<NetworkAdapterDetails, object>(EnviromentHelper.GetUri("esVirtualizationServer/GetPrivateNetworkAdapterDetails"), new { itemId = itemId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public PrivateIPAddressesPaged GetPackagePrivateIPAddressesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PrivateIPAddressesPaged, object>(EnviromentHelper.GetUri("esVirtualizationServer/GetPackagePrivateIPAddressesPaged"), new { packageId = packageId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public VmTemplate[] GetVmTemplates()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<VmTemplate[], object>(EnviromentHelper.GetUri("esVirtualizationServer/GetVmTemplates"), new object()));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public VmTemplate GetVmTemplateById(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<VmTemplate, object>(EnviromentHelper.GetUri("esVirtualizationServer/GetVmTemplateById"), id));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public int SetVmTemplate(VmTemplate template)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esVirtualizationServer/SetVmTemplate"), template));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public void DeleteVmTemplate(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esVirtualizationServer/DeleteVmTemplate"), id));
            if (!response.IsSuccess) throw response.GetException();
        }

        public ScvmmVmTemplate[] GetScVmmTemplatesByServiceId(int serviceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ScvmmVmTemplate[], object>(EnviromentHelper.GetUri("esVirtualizationServer/GetScVmmTemplatesByServiceId"), serviceId));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public LibraryItem[] GetOperatingSystemTemplatesByServiceId(int serviceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<LibraryItem[], object>(EnviromentHelper.GetUri("esVirtualizationServer/GetOperatingSystemTemplatesByServiceId"), serviceId));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
    }
}
