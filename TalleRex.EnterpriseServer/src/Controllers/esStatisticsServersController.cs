/*
 * Exposes statistics-site and statistics-server operations as HTTP POST actions, each forwarding
 * its arguments unchanged to the injected IStatisticsServerController and returning that service's
 * result. No state is kept between requests beyond the injected service reference. Each action
 * declares a PeerPerm permission with a read, create, update or delete access type. Parameter
 * attributes mark which argument carries the package id or item id.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using RoleAccessType = TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType;
using TalleRex.EnterpriseServer.BaseApiService;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.StatisticsServers;
using TalleRex.Providers.Statistics;
using System.Collections.Generic;
using System.Data;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Authorize on the class covers every action, and the route template builds paths from
    /// controller and action names, e.g. esStatisticsServers/GetSite.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esStatisticsServersController : ControllerBase
    {
        /// <summary>
        /// Set once in the constructor. Every action's result, including any exception, comes from
        /// this service.
        /// </summary>
        private readonly IStatisticsServerController _statisticsServerController;

        public esStatisticsServersController(IStatisticsServerController statisticsServerController)
        {
            _statisticsServerController = statisticsServerController;
        }


        [HttpPost]
        [Access(PeerPerm.ProviderConsumer_Statistics_Management, RoleAccessType.Read)]
        public DataSet GetRawStatisticsSitesPaged([PackageId(false)] int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Filter, sort and paging values pass straight through; how startRow and maximumRows
            // bound the rows is decided by the service.
            return _statisticsServerController.GetRawStatisticsSitesPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.ProviderConsumer_Statistics_Management, RoleAccessType.Read)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public List<StatsSite> GetStatisticsSites([PackageId(false)] int packageId, bool recursive)
        {
            // The recursive flag is passed to the service as received.
            return _statisticsServerController.GetStatisticsSites(packageId, recursive);
        }

        /// <summary>
        /// Statistics servers — Returns all statistics servers associated with the specified service.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.ProviderConsumer_Statistics_Management, RoleAccessType.Read, AccountTypes =PeerPermContext.User)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed("Statistics servers — Returns all statistics servers associated with the specified service.")]
        public StatsServer[] GetServers(int serviceId)
        {
            // Unlike the other actions, no argument here carries PackageId or OrgItemId, and the
            // Access attribute adds AccountTypes set to User.
            return _statisticsServerController.GetServers(serviceId);
        }

        [HttpPost]
        [Access(PeerPerm.ProviderConsumer_Statistics_Management, RoleAccessType.Read)]
        [TalleRex.Base.MvcWebApi.Attributes.AiExposed]
        public StatsSite GetSite([OrgItemId] int itemId)
        {
            return _statisticsServerController.GetSite(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.ProviderConsumer_Statistics_Management, RoleAccessType.Read)]
        [ReturnsSecrets]
        public EnterpriseServer.Base.StatisticsServers.StatsSiteLogin GetSiteLogin([OrgItemId] int itemId)
        {
            // ReturnsSecrets is attached because this action returns a site login object.
            return _statisticsServerController.GetSiteLogin(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.ProviderConsumer_Statistics_Management, RoleAccessType.Create)]
        public int AddSite([PackageId(false)] StatsSite item)
        {
            // PackageId is attached to the whole StatsSite body here, not to an int argument.
            return _statisticsServerController.AddSite(item);
        }

        [HttpPost]
        [Access(PeerPerm.ProviderConsumer_Statistics_Management, RoleAccessType.Update)]
        public int UpdateSite([PackageId(false)] StatsSite item)
        {
            return _statisticsServerController.UpdateSite(item);
        }

        [HttpPost]
        [Access(PeerPerm.ProviderConsumer_Statistics_Management, RoleAccessType.Delete)]
        public int DeleteSite([OrgItemId] int itemId)
        {
            // Requires the Delete access type, whereas AddSite and UpdateSite require Create and
            // Update.
            return _statisticsServerController.DeleteSite(itemId);
        }
    }
}
