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
    }
}
