/*
 * Exposes ODBC data source management and a file-services check as HTTP POST actions that forward
 * unchanged to the injected IOperatingSystemController. Read, add or update, and delete actions
 * declare Read, Manage and Delete access respectively under access_virtual_services. Listing
 * actions take a package id, single-source read and delete take a service item id, and add and
 * update take a whole SystemDSN.
 */
using System.Collections.Generic;
using System.Data;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.OperatingSystems;
using TalleRex.Providers.Base.OS;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// The route resolves to esOperatingSystems/{MethodName}, and every action requires an
    /// authenticated caller.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esOperatingSystemsController : ControllerBase
    {
        /// <summary>
        /// This is the only dependency, and it is assigned once in the constructor.
        /// </summary>
        private readonly IOperatingSystemController _operatingSystemController;
        public esOperatingSystemsController(IOperatingSystemController operatingSystemController)
        {
            _operatingSystemController = operatingSystemController;
        }

        /// <summary>
        /// Returns all ODBC sources in a raw paginated (with filters,sort etc) format
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_virtual_services, RoleAccessType.Read)]
        public DataSet GetRawOdbcSourcesPaged(
            [PackageId(false)]
            int packageId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows)
        {
            // This action returns an untyped DataSet instead of SystemDSN objects, so clients must
            // read the results by column. Paging and filter arguments pass through without checks.
            return _operatingSystemController.GetRawOdbcSourcesPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// This action returns the installed drivers for the package as a string array.
        /// PackageId(false) is the same marker used on every package-scoped action in this class.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_virtual_services, RoleAccessType.Read)]
        [AiExposed]
        public string[] GetInstalledOdbcDrivers(
            [PackageId(false)]
            int packageId)
        {
            return _operatingSystemController.GetInstalledOdbcDrivers(packageId);
        }

        [HttpPost]
        [Access(PeerPerm.access_virtual_services, RoleAccessType.Read)]
        [AiExposed]
        public List<SystemDSN> GetOdbcSources(
            [PackageId(false)]
            int packageId,
            bool recursive)
        {
            // recursive is forwarded as given, and the implementation decides which sources it
            // includes.
            return _operatingSystemController.GetOdbcSources(packageId, recursive);
        }

        /// <summary>
        /// This action looks up one source by the id marked ServiceItemId, the same marker
        /// DeleteOdbcSource uses.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_virtual_services, RoleAccessType.Read)]
        [AiExposed]
        public SystemDSN GetOdbcSource(
            [ServiceItemId]
            int itemId)
        {
            return _operatingSystemController.GetOdbcSource(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.access_virtual_services, RoleAccessType.Manage)]
        public int AddOdbcSource(SystemDSN item)
        {
            // The full SystemDSN is bound from the request body, and the implementation's int
            // result is returned unchanged.
            return _operatingSystemController.AddOdbcSource(item);
        }

        [HttpPost]
        [Access(PeerPerm.access_virtual_services, RoleAccessType.Manage)]
        public int UpdateOdbcSource(SystemDSN item)
        {
            // Like AddOdbcSource, this action needs only Manage access and passes the whole
            // SystemDSN and the int result straight through.
            return _operatingSystemController.UpdateOdbcSource(item);
        }

        [HttpPost]
        [Access(PeerPerm.access_virtual_services, RoleAccessType.Delete)]
        public int DeleteOdbcSource(
            [ServiceItemId]
            int itemId)
        {
            // Deleting requires the Delete access type. The int result from the implementation is
            // passed back as is.
            return _operatingSystemController.DeleteOdbcSource(itemId);
        }

        /// <summary>
        /// serviceId has no parameter marker, unlike the package and item ids above. Its AiExposed
        /// attribute carries its own description text.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.access_virtual_services, RoleAccessType.Read)]
        [AiExposed("Operating system file services — Returns whether file services are installed on the specified operating system service.")]
        public bool CheckFileServicesInstallation(int serviceId)
        {
            return _operatingSystemController.CheckFileServicesInstallation(serviceId);
        }
    }
}
