/*
 * Exposes FTP site and account operations as HTTP POST actions under esFtpServers/{action},
 * forwarding each call to the injected IFtpServerController. All actions are marked HostingSpace
 * with Read, Create, Write or Delete access, and GetFtpSites is further limited to ServiceOnly
 * account types. Accounts are addressed by a PackageId-marked package id, a ServiceItemId-marked
 * item id, or a whole FtpAccount body. One action first asks the package controller for the
 * package's FTP service id and passes that on instead of the package id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.FtpServers;
using TalleRex.Providers.Base.FTP;

using Microsoft.AspNetCore.Mvc;
using System.Data;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Route("[controller]/[action]")]
    public class esFtpServersController : ControllerBase
    {
        private readonly IFtpServerController _ftpServerController;
        /// <summary>
        /// Used only to turn a package id into its FTP service id for the enabled-status lookup.
        /// </summary>
        private readonly TalleRex.EnterpriseServer.Code.Packages.IPackageController _packageController;
        public esFtpServersController(IFtpServerController ftpServerController, TalleRex.EnterpriseServer.Code.Packages.IPackageController packageController)
        {
            _ftpServerController = ftpServerController;
            _packageController = packageController;
        }
        /// <summary>
        /// Takes a service id directly and has no PackageId parameter.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.HostingSpace, RoleAccessType.Read, AccountTypes = PeerPermContext.ServiceOnly)]
        [AiExposed]
        public FtpSite[] GetFtpSites(int serviceId) => _ftpServerController.GetFtpSites(serviceId);

        /// <summary>
        /// Filter, sort and paging values pass through unchecked, and the result is an untyped
        /// DataSet rather than FtpAccount objects.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.HostingSpace, RoleAccessType.Read)]
        public DataSet GetRawFtpAccountsPaged([PackageId(false)] int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
            => _ftpServerController.GetRawFtpAccountsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.HostingSpace, RoleAccessType.Read)]
        [AiExposed]
        public List<FtpAccount> GetFtpAccounts([PackageId(false)] int packageId, bool recursive) => _ftpServerController.GetFtpAccounts(packageId, recursive);

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.HostingSpace, RoleAccessType.Read)]
        [AiExposed]
        public int GetFtpAccountsCount([PackageId(false)] int packageId) => _ftpServerController.GetFtpAccountsCount(packageId);

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.HostingSpace, RoleAccessType.Read)]
        [AiExposed]
        public FtpAccount GetFtpAccount([ServiceItemId] int itemId) => _ftpServerController.GetFtpAccount(itemId);

        /// <summary>
        /// Runs in two steps. GetPackageServiceId(packageId, "FTP") runs synchronously first, and
        /// its result, not the package id, goes to the FTP controller. The returned Task is passed
        /// back for ASP.NET Core to await. Unlike the other actions, accountNames comes before
        /// packageId here.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.HostingSpace, RoleAccessType.Read)]
        [AiExposed]
        public Task<bool[]> GetFtpAccountsIsEnabledList(string[] accountNames, [PackageId(false)] int packageId) => _ftpServerController.GetFtpAccountsIsEnabledList(accountNames, _packageController.GetPackageServiceId(packageId, "FTP"));

        /// <summary>
        /// The account object is the only argument, carries no parameter attribute, and is
        /// forwarded whole.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.HostingSpace, RoleAccessType.Create)]
        public int AddFtpAccount(FtpAccount item) => _ftpServerController.AddFtpAccount(item);

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.HostingSpace, RoleAccessType.Write)]
        public int UpdateFtpAccount(FtpAccount item) => _ftpServerController.UpdateFtpAccount(item);

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.HostingSpace, RoleAccessType.Delete)]
        public int DeleteFtpAccount([ServiceItemId] int itemId) => _ftpServerController.DeleteFtpAccount(itemId);
    }
}
