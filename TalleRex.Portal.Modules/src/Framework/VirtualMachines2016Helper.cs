using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Virtualization;

namespace TalleRex.Portal
{
    /// <summary>
    /// The hosting space's IP address grids (a pool's addresses allotted to the space and its sub-spaces), paged by
    /// the enterprise server; the count is the server's total for the same filter.
    /// </summary>
    public class VirtualMachines2016Helper
    {
        public PackageIPAddress[] GetPackageIPAddresses(int packageId, IPAddressPool pool, string filterColumn, string filterValue,
            string sortColumn, int maximumRows, int startRowIndex)
        {
            var addresses = ES.Services.Servers.GetPackageIPAddresses(packageId, 0, pool, filterColumn, filterValue, sortColumn,
                startRowIndex, maximumRows, true);
            return addresses != null && addresses.Items != null ? addresses.Items : new PackageIPAddress[0];
        }

        public int GetPackageIPAddressesCount(int packageId, IPAddressPool pool, string filterColumn, string filterValue)
        {
            return ES.Services.Servers.GetPackageIPAddresses(packageId, 0, pool, filterColumn, filterValue, null, 0, 0, true).Count;
        }

        /// <summary>
        /// The space's private network addresses (VdcPrivateNetworkDataTable), paged by the enterprise server; the count is
        /// the server's total for the same filter.
        /// </summary>
        public PrivateIPAddress[] GetPackagePrivateIPAddresses(int packageId, string filterColumn, string filterValue,
            string sortColumn, int maximumRows, int startRowIndex)
        {
            var addresses = ES.Services.VPS2016.GetPackagePrivateIPAddressesPaged(packageId, filterColumn, filterValue, sortColumn,
                startRowIndex, maximumRows);
            return addresses != null && addresses.Items != null ? addresses.Items : new PrivateIPAddress[0];
        }

        public int GetPackagePrivateIPAddressesCount(int packageId, string filterColumn, string filterValue)
        {
            return ES.Services.VPS2016.GetPackagePrivateIPAddressesPaged(packageId, filterColumn, filterValue, null, 0, 0).Count;
        }

        /// <summary>The machines of the space and its sub-spaces (VmGrid), paged by the enterprise server.</summary>
        public VirtualMachineMetaItem[] GetVirtualMachines(int packageId, string filterColumn, string filterValue,
            string sortColumn, int maximumRows, int startRowIndex)
        {
            var machines = ES.Services.VPS2016.GetVirtualMachines(packageId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows, true);
            return machines != null && machines.Items != null ? machines.Items : new VirtualMachineMetaItem[0];
        }

        public int GetVirtualMachinesCount(int packageId, string filterColumn, string filterValue)
        {
            var machines = ES.Services.VPS2016.GetVirtualMachines(packageId, filterColumn, filterValue, null, 0, 0, true);
            return machines == null ? 0 : machines.Count;
        }

        /// <summary>Whether the space's users may create and import machines: its "VPS2016.ManagingAllowed" quota (TalleRex.EnterpriseServer.DataBase's "Allow user to create VPS").</summary>
        public static bool IsVirtualMachineManagementAllowed(int packageId)
        {
            return Utils.CheckQouta("VPS2016.ManagingAllowed", PackagesHelper.GetCachedPackageContext(packageId));
        }
    }
}
