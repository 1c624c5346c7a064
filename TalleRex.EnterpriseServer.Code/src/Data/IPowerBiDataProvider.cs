/*
 * Declares six list queries, each scoped by the acting user's id, returning customers, devices,
 * organization users, package addons, packages and device info.
 */
using TalleRex.EnterpriseServer.Base.PowerBi;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public interface IPowerBiDataProvider
    {
        List<Customer> GetCustomers(int actorId);
        List<Device> GetDevices(int actorId);
        List<OrgUser> GetOrgUsers(int actorId);
        List<PackageAddon> GetPackageAddons(int actorId);
        List<Package> GetPackages(int actorId);
        List<DeviceInfo> GetDeviceInfos(int actorId);
    }
}
