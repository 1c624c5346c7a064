/*
 * Exposes server, service, IP address, phone number, DNS, domain, operating-system and IP
 * geolocation operations as POST endpoints routed as esServers/<action>. Almost every action is a
 * thin pass-through: attributes decide whether the caller may proceed, then the body hands its
 * arguments to IServerController or IOperatingSystemController and returns that result unchanged.
 * A few actions also filter what they return through the per-request SecurityContext. GetIPAddress
 * and GetPackageIPAddress hide addresses outside the caller's packages, GetDomainDnsRecordSet
 * checks domain ownership and the record name through IsNameInDomain, and the geolocation reads
 * mask or drop rows tied to unreachable organizations. The three injected fields, set once in the
 * constructor, are the only state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.Common;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.OperatingSystems;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.Providers.Base.DomainLookup;
using TalleRex.Providers.Base.DNS;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.Base.Core.Web;
using TalleRex.Providers.Base.EmailSecurity;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Every action needs an authenticated caller. Each action then adds its own Access or
    /// UnrestrictedAccess rule.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esServersController : ControllerBase
    {
        /// <summary>
        /// Back end for the server, service, IP address, phone number, cluster, DNS, domain,
        /// geolocation and PAM calls; most actions below return its result directly.
        /// </summary>
        private IServerController _serverController;
        /// <summary>
        /// Back end for reboot, health check, hosts-file edits, terminal sessions, processes,
        /// system services and event logs; every call made on it in this class passes a serverId.
        /// </summary>
        private IOperatingSystemController _operatingSystemController;
        /// <summary>
        /// Read by HasAccessToPackage, GetIPAddress, GetPackageIPAddress, GetDomainDnsRecordSet,
        /// ForCaller and GetIpGeolocationDataByIds; all other actions rely on their attributes
        /// alone.
        /// </summary>
        private SecurityContext _securityContext;

        /// <summary>
        /// Dependencies are supplied per request by the container. _securityContext identifies the
        /// caller for the checks in this class.
        /// </summary>
        public esServersController(IServerController serverController, IOperatingSystemController operatingSystemController, SecurityContext securityContext)
        {
            // The constructor only stores the three dependencies; nothing is called on them until
            // an action runs.
            _serverController = serverController;
            _operatingSystemController = operatingSystemController;
            _securityContext = securityContext;
        }

        /// <summary>
        /// Any exception from the access check counts as no access, not just a denial. The callers
        /// then return null instead of passing the error on.
        /// </summary>
        private bool HasAccessToPackage(int packageId)
        {
            // Called only from GetIPAddress and GetPackageIPAddress, and only after the
            // administrator and PackageId 0 cases have returned, so it never runs for package 0.
            try
            {
                // CheckAccessToPackage is used only for its side effect of throwing; its return,
                // if any, is ignored.
                _securityContext.CheckAccessToPackage(packageId);

                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        #region Operating System
        /// <summary>
        /// Reboot goes to the operating-system controller and its int result comes back unchanged;
        /// the same VPS_REBOOT_SYSTEM definition also guards UpgradeServer below.
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.VPS_REBOOT_SYSTEM, RoleAccessType.ITAdminPeerReadOnly)]
        public int RebootSystem(int serverId)
        {
            // The int status from the operating-system controller is returned without being
            // checked here.
            return _operatingSystemController.RebootSystem(serverId);
        }

        /// <summary>
        /// Shares the reboot permission with RebootSystem, but the work is done by the server
        /// controller rather than the operating-system controller.
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.VPS_REBOOT_SYSTEM, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpgradeServer(int serverId)
        {
            return _serverController.UpgradeServer(serverId);
        }

        #endregion

        #region Virtual Machines PAM
        /// <summary>
        /// Filter, sort, paging, status and date-range values pass through in the order received,
        /// and dateFrom or dateTo may be null. Both userId and customerId carry the UserId marker.
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_ADMIN, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public PAMRequestsPaged GetPAMRequestsPaged(string filterColumn, string filterValue, string sortColumn,
                                                    int startRow, int maximumRows, [UserId] int userId, int accessStatusId, int currentAccessStatusId,
                                                    DateTime? dateFrom, DateTime? dateTo, [UserId] int customerId = 0)
        {
            // customerId defaults to 0 when it is not supplied.
            return _serverController.GetPAMRequestsPaged(filterColumn, filterValue, sortColumn, startRow, maximumRows, userId,
                accessStatusId, currentAccessStatusId, dateFrom, dateTo, customerId);
        }

        /// <summary>
        /// Same shape as GetPAMRequestsPaged plus a trailing requestType, but customerId has no
        /// default value here.
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_ADMIN, RoleAccessType.ITAdminPeer)]
        public AccessRequestsPaged GetAccessRequestsPaged(string filterColumn, string filterValue, string sortColumn,
                                                         int startRow, int maximumRows, [UserId] int userId, int accessStatusId, int currentAccessStatusId,
                                                         DateTime? dateFrom, DateTime? dateTo, [UserId] int customerId, int requestType)
        {
            // The argument order matches the action signature exactly, with requestType last.
            return _serverController.GetAccessRequestsPaged(filterColumn, filterValue, sortColumn, startRow, maximumRows, userId,
                accessStatusId, currentAccessStatusId, dateFrom, dateTo, customerId, requestType);
        }

        /// <summary>
        /// Only text filter, sort, paging, userId and actionId are taken; there are no status or
        /// date arguments here, unlike the two request lists above.
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_ADMIN, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public PAMUserActionsHistoryPaged GetPAMAccessUserActionsHistoryPaged(string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, [UserId] int userId, int actionId)
        {
            // The paged history object from the server controller is returned as is.
            return _serverController.GetPAMAccessUserActionsHistoryPaged(filterColumn, filterValue, sortColumn,
                startRow, maximumRows, userId, actionId);
        }

        #endregion

        #region Servers
        /// <summary>Each server with the services it runs (the portal's top menu lists them).</summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public List<ServerServicesInfo> GetServersWithServices()
        {
            // This read names only the read-only level of the managed-servers permission, while
            // GetAllServers below names ITAdminPeer.
            return _serverController.GetServersWithServices();
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<ServerInfo> GetAllServers()
        {
            // Returns a typed list; the Raw* actions in this class return a DataSet instead.
            return _serverController.GetAllServers();
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawAllServers()
        {
            // The DataSet from the server controller is returned without conversion.
            return _serverController.GetRawAllServers();
        }

        /// <summary>
        /// Two Access attributes are listed, one for managed servers and one for the
        /// operating-system area.
        /// </summary>
        [HttpPost]
        [AiExposed("Managed/infrastructure servers — Returns all physical (non-virtual) managed servers in the system. Use this when you need only the physical server list, excluding virtual servers.")]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeer)]
        public List<ServerInfo> GetServers()
        {
            // The list from the server controller goes back unchanged.
            return _serverController.GetServers();
        }

        /// <summary>
        /// This is reachable by any signed-in user, because menus are built from its answer.
        /// </summary>
        [UnrestrictedAccess("To build menu we should know abilities")]
        [HttpPost]
        public List<string> GetSupportedProviders()
        {
            // A list of strings is returned straight from the server controller.
            return _serverController.GetSupportedProviders();
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawServers()
        {
            // DataSet form of a server read, under the same managed-servers ITAdminPeer rule as
            // GetServers.
            return _serverController.GetRawServers();
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawServersWithInfo()
        {
            // Returns the DataSet as built by the server controller.
            return _serverController.GetRawServersWithInfo();
        }

        /// <summary>
        /// The second attribute uses default(PeerPerm), the default value of that type, instead of
        /// a named definition. Both attributes pass the CheckAccessToServerByUser type, and the
        /// parameter is marked ServerIdHelper.
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer, typeof(CheckAccessToServerByUser))]
        [Access(default(PeerPerm), RoleAccessType.ITAdminPeer, typeof(CheckAccessToServerByUser))]
        [AiExposed]
        public ServerInfo GetServerShortDetails([ServerIdHelper]int serverId)
        {
            // The serverId goes to the short-details read unchanged.
            return _serverController.GetServerShortDetails(serverId);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public ServerInfo GetServerById(int serverId)
        {
            // -1 is passed as the first argument, unlike GetVirtualServerById, which calls the
            // one-argument overload.
            return _serverController.GetServerById(-1, serverId);
        }

        /// <summary>
        /// Named CheckHealth, but the call made is AuthenticationCheck on the operating-system
        /// controller.
        /// </summary>
        [AiExposed]
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeer)]
        public void CheckHealth(int serverId)
        {
            // Nothing is returned. Any exception thrown by the check propagates out of the action,
            // so that is the only way a failure reaches the caller.
            _operatingSystemController.AuthenticationCheck(serverId);
        }

        /// <summary>
        /// Attribute order differs from the call below: the action takes serverId first, the
        /// operating-system controller takes it last.
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpdateHostsEntry(int serverId, string oldEntry, string newEntry)
        {
            // Arguments are reordered on the way through, so oldEntry and newEntry go first and
            // serverId last. Swapping them would send the server id into an entry parameter, but
            // not with a type error, only for the two strings.
            return _operatingSystemController.UpdateHostsEntry(oldEntry, newEntry, serverId);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.FullAccess)]
        public int AddHostsEntry(int serverId, string entry)
        {
            // The entry goes first and serverId second, the reverse of the action's own parameter
            // order.
            return _operatingSystemController.AddHostsEntry(entry, serverId);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.Delete)]
        public int RemoveHostsEntry(int serverId, string entry)
        {
            // Same reordering as AddHostsEntry: entry first, serverId second.
            return _operatingSystemController.RemoveHostsEntry(entry, serverId);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public ServerInfo GetServerByName(string serverName)
        {
            // Whatever the name lookup returns, null included, goes back as is.
            return _serverController.GetServerByName(serverName);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.FullAccess)]
        public int AddServer(ServerInfo server, bool autoDiscovery)
        {
            // autoDiscovery is forwarded as given. AddVirtualServer calls this same routine.
            return _serverController.AddServer(server, autoDiscovery);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public int CheckServerAvailable(string serverUrl, string password)
        {
            // The URL and password reach the availability check as received, and its int result is
            // returned.
            return _serverController.CheckServerAvailable(serverUrl, password);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpdateServer(ServerInfo server)
        {
            // The ServerInfo is passed whole. UpdateVirtualServer calls this same routine.
            return _serverController.UpdateServer(server);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpdateServerConnectionPassword(int serverId, string password)
        {
            // The new connection password is forwarded without change; no hashing or checks happen
            // in this method.
            return _serverController.UpdateServerConnectionPassword(serverId, password);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpdateServerADPassword(int serverId, string adPassword)
        {
            // Same pattern as UpdateServerConnectionPassword, for the AD password.
            return _serverController.UpdateServerADPassword(serverId, adPassword);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.Delete)]
        public int DeleteServer(int serverId)
        {
            // DeleteVirtualServer reaches this same delete routine under VPS_MANAGE_SERVERS.
            return _serverController.DeleteServer(serverId);
        }
        #endregion

        #region Virtual Servers
        // virtual servers
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.FullAccess)]
        public int AddVirtualServer(ServerInfo server, bool autoDiscovery)
        {
            // Virtual servers are added through the same routine as physical ones. Only the
            // required permission differs.
            return _serverController.AddServer(server, autoDiscovery);
        }

        /// <summary>
        /// Calls the one-argument GetServerById overload, while GetServerById above calls the
        /// two-argument one with -1.
        /// </summary>
        [HttpPost]
        [AiExposed]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.ITAdminPeer)]
        public ServerInfo GetVirtualServerById(int serverId)
        {
            return _serverController.GetServerById(serverId);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpdateVirtualServer(ServerInfo server)
        {
            // This uses the same update routine as UpdateServer, under the virtual-server
            // permission.
            return _serverController.UpdateServer(server);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.Delete)]
        public int DeleteVirtualServer(int serverId)
        {
            // This uses the same delete routine as DeleteServer, under the virtual-server
            // permission.
            return _serverController.DeleteServer(serverId);
        }

        /// <summary>
        /// DataSet form; GetVirtualServersList below returns a typed list. Both use
        /// VPS_MANAGE_SERVERS with ITAdminPeer.
        /// </summary>
        [HttpPost]
        [AiExposed]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.ITAdminPeer)]
        public DataSet GetVirtualServers()
        {
            return _serverController.GetVirtualServers();
        }

        [HttpPost]
        [AiExposed]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.ITAdminPeer)]
        public List<ServerInfo> GetVirtualServersList()
        {
            // The list from the server controller is returned as is.
            return _serverController.GetVirtualServersList();
        }

        [HttpPost]
        [AiExposed]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.ITAdminPeer)]
        public DataSet GetAvailableVirtualServices(int serverId)
        {
            // Both this and GetVirtualServices take a serverId and return a DataSet from different
            // server controller reads.
            return _serverController.GetAvailableVirtualServices(serverId);
        }

        [HttpPost]
        [AiExposed]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.ITAdminPeer)]
        public DataSet GetVirtualServices(int serverId)
        {
            // Returns the DataSet unchanged.
            return _serverController.GetVirtualServices(serverId);
        }

        /// <summary>
        /// The id array is passed whole. Add and delete both require ITAdminPeerReadOnly on
        /// VPS_MANAGE_SERVERS.
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int AddVirtualServices(int serverId, int[] ids)
        {
            return _serverController.AddVirtualServices(serverId, ids);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int DeleteVirtualServices(int serverId, int[] ids)
        {
            // The same array shape as AddVirtualServices goes to the delete routine.
            return _serverController.DeleteVirtualServices(serverId, ids);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.VPS_MANAGE_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpdateVirtualGroups(int serverId, VirtualGroupInfo[] groups)
        {
            // The group array is passed whole with the server id.
            return _serverController.UpdateVirtualGroups(serverId, groups);
        }
        #endregion

        #region Services
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawServicesByServerId(int serverId)
        {
            // DataSet form of the per-server service read; GetServicesByServerId below returns a
            // typed list.
            return _serverController.GetRawServicesByServerId(serverId);
        }

        [AiExposed]
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public List<ServiceInfo> GetServicesByServerId(int serverId)
        {
            // Returns the list as built by the server controller.
            return _serverController.GetServicesByServerId(serverId);
        }

        [AiExposed]
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public List<ServiceInfo> GetServicesByServerIdGroupName(int serverId, string groupName)
        {
            // The peer variant of the lookup is used here, not the plain group-name lookup.
            return _serverController.GetServicesByServerIdGroupNameAsPeer(serverId, groupName);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawServicesByGroupId(int groupId)
        {
            // Lookup by numeric group id; GetRawServicesByGroupName does the same by name.
            return _serverController.GetRawServicesByGroupId(groupId);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawServicesByGroupName(string groupName)
        {
            // The group name is passed unchanged.
            return _serverController.GetRawServicesByGroupName(groupName);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<ServiceInfo> GetServicesByGroupName(string groupName)
        {
            // Typed list by group name. It uses GetServicesByGroupName, not the AsPeer variant
            // used by GetServicesByServerIdGroupName.
            return _serverController.GetServicesByGroupName(groupName);
        }

        [HttpPost]
        [AiExposed]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public bool CheckServiceExists(string groupName)
        {
            // The bool comes straight from the server controller for the given group name.
            return _serverController.CheckServiceExists(groupName);
        }

        [HttpPost]
        [AiExposed]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public ServiceInfo GetServiceInfo(int serviceId)
        {
            // Calls GetServiceInfoAdmin, the Admin variant, as GetServiceSettings does with
            // GetServiceSettingsAdmin.
            return _serverController.GetServiceInfoAdmin(serviceId);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int AddService(ServiceInfo service)
        {
            // Add, update and delete of services all name ITAdminPeerReadOnly on managed servers.
            return _serverController.AddService(service);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpdateService(ServiceInfo service)
        {
            // The ServiceInfo is passed whole.
            return _serverController.UpdateService(service);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int DeleteService(int serviceId)
        {
            // The int from the delete routine is returned as is.
            return _serverController.DeleteService(serviceId);
        }

        /// <summary>
        /// Order matters: settings are read, converted to KeyValue pairs, and only then masked, so
        /// the masking call always sees the converted array.
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public KeyValue[] GetServiceSettings(int serviceId)
        {
            // Values of settings whose names count as secret are masked before they leave the
            // server. Keep this wrapper if the settings source changes.
            return TalleRex.EnterpriseServer.Code.Servers.ServiceSettingSecretNames.Mask(
                KeyValuerHelper.ToKeyValueArray(_serverController.GetServiceSettingsAdmin(serviceId)));
        }

        /// <summary>
        /// The write side takes a plain string array and does no conversion or masking, unlike
        /// GetServiceSettings.
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpdateServiceSettings(int serviceId, string[] settings)
        {
            return _serverController.UpdateServiceSettings(serviceId, settings);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public string[] InstallService(int serviceId)
        {
            // The string array produced by the install routine is returned unchanged.
            return _serverController.InstallService(serviceId);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public QuotaInfo GetProviderServiceQuota(int providerId)
        {
            // The quota object is returned as read by the server controller.
            return _serverController.GetProviderServiceQuota(providerId);
        }
        #endregion

        #region IIS
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public KeyValue[] GetAppPoolSettings(int serviceId)
        {
            // Unlike GetServiceSettings, these values are returned without masking.
            return KeyValuerHelper.ToKeyValueArray(_serverController.GetAppPoolSettings(serviceId));
        }
        #endregion

        #region Providers
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<ProviderInfo> GetInstalledProviders(int groupId)
        {
            // GetInstalledProviders and GetProvidersByGroupId both take a group id but call
            // different server controller methods.
            return _serverController.GetInstalledProviders(groupId);
        }
        #endregion

        #region Resource Groups
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<ResourceGroupInfo> GetResourceGroups()
        {
            // Returns every resource group the server controller provides, as a list.
            return _serverController.GetResourceGroups();
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public ResourceGroupInfo GetResourceGroup(int groupId)
        {
            // A single group by id, as returned by the server controller.
            return _serverController.GetResourceGroup(groupId);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public ProviderInfo GetProvider(int providerId)
        {
            // A single provider by id.
            return _serverController.GetProvider(providerId);
        }
        #endregion

        #region Providers
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<ProviderInfo> GetProviders()
        {
            // The full provider list, unfiltered here.
            return _serverController.GetProviders();
        }
        #endregion

        #region Resource Groups

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<ProviderInfo> GetProvidersByGroupId(int groupId)
        {
            // The controller method spells ID in capitals, GetProvidersByGroupID, while the action
            // uses Id.
            return _serverController.GetProvidersByGroupID(groupId);
        }

        /// <summary>
        /// Seven Access attributes list domain-name definitions for the resources, VDC and space
        /// areas. The packageId parameter carries PackageId(false).
        /// </summary>
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.ITAdminPeer)]
        [AccessAttribute(SecurityDefinitions.VDC_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [AccessAttribute(SecurityDefinitions.SPACE_DOMAIN_NAMES_PACKAGES, RoleAccessType.ITAdminPeer)]
        [AccessAttribute(SecurityDefinitions.VDC_DOMAIN_NAMES_PACKAGES_L, RoleAccessType.ITAdminPeer)]
        [AccessAttribute(SecurityDefinitions.SPACE_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [AccessAttribute(SecurityDefinitions.SPACE_DOMAIN_NAMES_L, RoleAccessType.ITAdminPeer)]
        [AccessAttribute(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L_PACKAGES_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public ProviderInfo GetPackageServiceProvider([PackageId(false)] int packageId, string groupName)
        {
            // Package id and group name pass through in the same order.
            return _serverController.GetPackageServiceProvider(packageId, groupName);
        }
        #endregion

        #region Helpers
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public BoolResult IsInstalled(int serverId, int providerId)
        {
            // The third argument is always true here; callers of this action cannot set it.
            return _serverController.IsInstalled(serverId, providerId, true);
        }
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public string GetServerVersion(int serverId)
        {
            // Returns the version string as produced by the server controller.
            return _serverController.GetServerVersion(serverId);
        }

        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public ServerConnectionInfoInstance GetServerConnectionInfo(int serverId)
        {
            // The connection info object is returned without change.
            return _serverController.GetServerConnectionInfo(serverId);
        }
        [HttpPost]
        [AccessAttribute(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public void ResetCache()
        {
            // No result; the reset happens inside the server controller.
            _serverController.ResetCache();
        }
        #endregion

        #region IP Addresses
        /// <summary>
        /// Two Access attributes, one for the network area and one for managed servers, while
        /// GetIPAddressesPaged below names only managed servers.
        /// </summary>
        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_NETWORK, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public List<IPAddressInfo> GetIPAddresses(IPAddressPool pool, int serverId)
        {
            // Pool and server id go through in that order.
            return _serverController.GetIPAddresses(pool, serverId);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_NETWORK, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public async Task<int> GetIPAddressesCountByUserId([UserId] int userId)
        {
            // The count is awaited and returned unchanged.
            return await _serverController.GetIPAddressesCountByUserId(userId);
        }

        /// <summary>
        /// The paged read adds text filter, sort and paging arguments to pool and serverId, all
        /// forwarded unchanged.
        /// </summary>
        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public IPAddressesPaged GetIPAddressesPaged(IPAddressPool pool, int serverId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _serverController.GetIPAddressesPaged(pool, serverId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }
       
        /// <summary>
        /// Returns an IntResult, while the range add below returns a ResultObject.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.FullAccess)]
        public IntResult AddIPAddress(IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // All address fields are forwarded as strings; no parsing happens here.
            return _serverController.AddIPAddress(pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_NETWORK, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        public IPAddressInfo GetIPAddress(int addressId)
        {
            // A missing address, a forbidden one and one held by no package all give null. A
            // caller without access cannot tell them apart.
            IPAddressInfo ipAddress = _serverController.GetIPAddress(addressId);

            // A null from the server controller is returned before any access check runs.
            if (ipAddress is null)
            {
                return null;
            }

            // Administrators see every address, including those allotted to no package.
            if (_securityContext.IsAdministrator)
            {
                // Returned before the PackageId test, so administrators also receive addresses
                // with PackageId 0.
                return ipAddress;
            }

            // For anyone else, an address with PackageId 0 belongs to no package and is hidden.
            // Otherwise the caller must have access to the owning package.
            if (ipAddress.PackageId == 0 || !HasAccessToPackage(ipAddress.PackageId))
            {
                // Example: an address with PackageId 42 reaches a non-administrator only if
                // CheckAccessToPackage(42) does not throw; with PackageId 0 the package check is
                // never made.
                return null;
            }

            return ipAddress;
        }

        /// <summary>
        /// The range runs from externalIP to endIP; the other fields are shared by every address in
        /// it.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.FullAccess)]

        public ResultObject AddIPAddressesRange(IPAddressPool pool, int serverId, string externalIP, string endIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // The ResultObject from the range routine is returned as is.
            return _serverController.AddIPAddressesRange(pool, serverId, externalIP, endIP, internalIP, subnetMask, defaultGateway, comments);
        }

        /// <summary>
        /// Needs RESOURCES_IP_ADDRESSES_L at FullAccess for hosted accounts. orgId allows zero
        /// here, unlike AddLocationIPAddresses.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.FullAccess, AccountTypes = PeerPermContext.Hosted)]
        public int[] AddCustomerIPAddressesRange([PackageId(false)] int packageId,[OrgItemId(AllowZero = true)] int orgId,
            IPAddressPool pool, int serverId, string externalIP, string endIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // packageId and orgId go first, ahead of the same pool, server and range fields as
            // AddIPAddressesRange.
            return _serverController.AddCustomerIPAddressesRange(packageId, orgId, pool, serverId, externalIP, endIP, internalIP, subnetMask, defaultGateway, comments);
        }

        /// <summary>
        /// Here orgId carries OrgItemId without AllowZero, and the range fields are named startIP,
        /// endIP and natIP.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.INF_LOCATION_IP_ADDRESSES, RoleAccessType.FullAccess)]
        public int[] AddLocationIPAddresses([PackageId(false)] int packageId, [OrgItemId] int orgId, int locationId, 
            string startIP, string endIP, string natIP, string subnetMask, string defaultGateway, string comments)
        {
            // locationId is forwarded third, after packageId and orgId.
            return _serverController.AddLocationIPAddresses(packageId, orgId, locationId, startIP, endIP, natIP, subnetMask, defaultGateway, comments);
        }

        [HttpPost]
        [Access(SecurityDefinitions.INF_LOCATION_IP_ADDRESSES, RoleAccessType.ITAdminPeerReadOnly)]
        public ResultObject UpdateLocationIPAddress([PackageId(false)] int packageId, [OrgItemId] int orgId, int addressId, string externalIP, string natIP, string subnetMask, string defaultGateway, string comments)
        {
            // Package, organization and address id are forwarded with the new values.
            return _serverController.UpdateLocationIPAddress(packageId, orgId, addressId, externalIP, natIP, subnetMask, defaultGateway, comments);
        }

        [HttpPost]
        [Access(SecurityDefinitions.INF_LOCATION_IP_ADDRESSES, RoleAccessType.Delete)]
        public ResultObject DeleteLocationIPAddresses([PackageId(false)] int packageId, [OrgItemId] int orgId, int[] addressIds)
        {
            // The whole address id array goes to the delete routine.
            return _serverController.DeleteLocationIPAddresses(packageId, orgId, addressIds);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeerReadOnly, AccountTypes = PeerPermContext.Hosted)]
        public ResultObject UpdateCustomerIPAddress([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId,
            int addressId, IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // packageId and orgId are bound only for the access attributes. The update itself gets
            // neither, and it matches UpdateIPAddress.
            return _serverController.UpdateIPAddress(addressId, pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments);
        }


        /// <summary>
        /// The general update; UpdateCustomerIPAddress and UpdatePhoneNumber call this same
        /// controller method.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public ResultObject UpdateIPAddress(int addressId, IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            return _serverController.UpdateIPAddress(addressId, pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments);
        }

        /// <summary>
        /// The bulk update has no externalIP or internalIP parameters; only pool, server, subnet
        /// mask, gateway and comments apply to every listed address.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeerReadOnly)]
        public ResultObject UpdateIPAddresses(int[] addresses, IPAddressPool pool, int serverId, string subnetMask, string defaultGateway, string comments)
        {
            return _serverController.UpdateIPAddresses(addresses, pool, serverId, subnetMask, defaultGateway, comments);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.Delete)]
        public ResultObject DeleteIPAddress(int addressId)
        {
            // Single delete by id; DeletePhoneNumber calls this same routine.
            return _serverController.DeleteIPAddress(addressId);
        }
        #endregion

        #region Phone Numbers
        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_PHONE_NUMBERS, RoleAccessType.FullAccess)]
        public IntResult AddPhoneNumber(IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // Phone numbers are stored through the IP address routines. The same parameters carry
            // the number data, and only the permission differs.
            return _serverController.AddIPAddress(pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.Delete)]
        [Access(SecurityDefinitions.RESOURCES_PHONE_NUMBERS_L, RoleAccessType.Delete, AccountTypes = PeerPermContext.Hosted)]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.Delete, AccountTypes = PeerPermContext.Hosted)]
        public ResultObject DeleteIPAddresses(int[] addresses)
        {
            // This is the same bulk delete that the phone-number endpoint uses, so the attributes
            // list both phone-number and IP-address permissions.
            return _serverController.DeleteIPAddresses(addresses);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_PHONE_NUMBERS, RoleAccessType.FullAccess)]
        public ResultObject AddPhoneNumbersRange(IPAddressPool pool, int serverId, string externalIP, string endIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // This uses the IP address range routine; see AddPhoneNumber.
            return _serverController.AddIPAddressesRange(pool, serverId, externalIP, endIP, internalIP, subnetMask, defaultGateway, comments);
        }

        /// <summary>
        /// Same argument list and order as UpdateIPAddress.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_PHONE_NUMBERS, RoleAccessType.ITAdminPeerReadOnly)]
        public ResultObject UpdatePhoneNumber(int addressId, IPAddressPool pool, int serverId, string externalIP, string internalIP, string subnetMask, string defaultGateway, string comments)
        {
            // This uses the IP address update routine, under the phone-number permission.
            return _serverController.UpdateIPAddress(addressId, pool, serverId, externalIP, internalIP, subnetMask, defaultGateway, comments);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_PHONE_NUMBERS, RoleAccessType.ITAdminPeerReadOnly)]
        public ResultObject UpdatePhoneNumbers(int[] addresses, IPAddressPool pool, int serverId, string subnetMask, string defaultGateway, string comments)
        {
            // Reuses UpdateIPAddresses unchanged, under the phone-number permission.
            return _serverController.UpdateIPAddresses(addresses, pool, serverId, subnetMask, defaultGateway, comments);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_PHONE_NUMBERS, RoleAccessType.Delete)]
        public ResultObject DeletePhoneNumber(int addressId)
        {
            // Reuses DeleteIPAddress, so a phone number is removed by its address id.
            return _serverController.DeleteIPAddress(addressId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_PHONE_NUMBERS, RoleAccessType.Delete)]
        public ResultObject DeletePhoneNumbers(int[] addresses)
        {
            // This uses the IP address bulk delete, under the phone-number permission.
            return _serverController.DeleteIPAddresses(addresses);
        }
        #endregion

        #region Packages IP Addresses
        /// <summary>
        /// orgId defaults to 0 and its OrgItemId marker allows zero.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<IPAddressInfo> GetUnallottedIPAddresses([PackageId(false)] int packageId, string groupName, IPAddressPool pool,
                [OrgItemId(AllowZero = true)] int orgId = 0)
        {
            // Package, group name, pool and orgId are passed in that order.
            return _serverController.GetUnallottedIPAddresses(packageId, groupName, pool, orgId);
        }

        /// <summary>
        /// The recursive flag is forwarded unchanged along with the filter, sort and paging
        /// arguments.
        /// </summary>
        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public PackageIPAddressesPaged GetPackageIPAddresses([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId,
            IPAddressPool pool, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
        {
            // GetLocationPackageIPAddresses below calls this same routine with a trailing
            // locationId.
            return _serverController.GetPackageIPAddresses(packageId, orgId, pool, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive);
        }

        
        /// <summary>
        /// Guarded by INF_LOCATION_IP_ADDRESSES rather than RESOURCES_IP_ADDRESSES_L.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.INF_LOCATION_IP_ADDRESSES, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public PackageIPAddressesPaged GetLocationPackageIPAddresses([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId,
           IPAddressPool pool, int locationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive)
        {
            // The only change from GetPackageIPAddresses is locationId appended as the last
            // argument.
            return _serverController.GetPackageIPAddresses(packageId, orgId, pool, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive, locationId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public int GetPackageIPAddressesCount([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId, IPAddressPool pool)
        {
            // Count for package, organization and pool; the location variant adds locationId.
            return _serverController.GetPackageIPAddressesCount(packageId, orgId, pool);
        }

        [HttpPost]
        [Access(SecurityDefinitions.INF_LOCATION_IP_ADDRESSES, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public int GetLocationPackageIPAddressesCount([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId, IPAddressPool pool, int locationId)
        {
            // Same count routine with locationId as a fourth argument.
            return _serverController.GetPackageIPAddressesCount(packageId, orgId, pool, locationId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]        
        [AiExposed]
        public PackageIPAddress GetPackageIPAddress(int packageAddressId)
        {
            // This follows the same rules as GetIPAddress. Null passes through, administrators see
            // everything, and others see only addresses in a package they can reach.
            PackageIPAddress address = _serverController.GetPackageIPAddress(packageAddressId);
            // Null from the server controller is returned before any access decision.
            if (address == null)
            {
                return null;
            }

            // Administrators receive the record even when its PackageId is 0.
            if (_securityContext.IsAdministrator)
            {
                return address;
            }

            // PackageId 0 means the address is in no package, so only administrators may see it.
            if (address.PackageId == 0 || !HasAccessToPackage(address.PackageId))
            {
                // A package the caller cannot reach gives the same null as an unknown id.
                return null;
            }

            // Reached only for administrators or callers with access to the owning package.
            return address;           
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]        
        [AiExposed]
        public List<PackageIPAddress> GetPackageUnassignedIPAddresses([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId, IPAddressPool pool)
        {
            // Returns the list of unassigned package addresses unchanged.
            return _serverController.GetPackageUnassignedIPAddresses(packageId, orgId, pool);
        }

        /// <summary>
        /// Here allocateRandom and addressesNumber come from the caller; the location variant fixes
        /// both.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeerReadOnly)]        
        public ResultObject AllocatePackageIPAddresses([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId, string groupName,
            IPAddressPool pool, bool allocateRandom, int addressesNumber, int[] addressId)
        {
            // No location is passed (null). The location variant below supplies one.
            return _serverController.AllocatePackageIPAddresses(packageId, orgId, groupName, pool, allocateRandom, addressesNumber,
                addressId, null);
        }

        /// <summary>
        /// Needs INF_LOCATION_IP_ADDRESSES, while AllocatePackageIPAddresses needs
        /// RESOURCES_IP_ADDRESSES_L.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.INF_LOCATION_IP_ADDRESSES, RoleAccessType.ITAdminPeerReadOnly)]
        public ResultObject AllocateLocationPackageIPAddresses([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId, string groupName,
            IPAddressPool pool, int[] addressId, int locationId)
        {
            // The number of addresses is always the length of the list, and random allocation is
            // always off, so exactly the listed addresses are requested. A null list throws here,
            // before the server controller is called.
            return _serverController.AllocatePackageIPAddresses(packageId, orgId, groupName, pool, false, addressId.Length,
                addressId, locationId);
        }

        /// <summary>
        /// Two Access attributes are listed, one for package IP addresses and one for location IP
        /// addresses.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeerReadOnly)]
        [Access(SecurityDefinitions.INF_LOCATION_IP_ADDRESSES, RoleAccessType.ITAdminPeerReadOnly)]     
        public void SyncIpAddresses(int[] addressId)
        {
            // No package or organization id is taken; the address id array goes straight to the
            // sync routine.
            _serverController.SyncIpAddresses(addressId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeerReadOnly)]        
        public ResultObject AllocateMaximumPackageIPAddresses([PackageId(false)] int packageId, string groupName, IPAddressPool pool)
        {
            // Only package, group name and pool are taken; there is no orgId or address list.
            return _serverController.AllocateMaximumPackageIPAddresses(packageId, groupName, pool);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeerReadOnly)]        
        public ResultObject DeallocatePackageIPAddresses([PackageId(false)] int packageId, int[] addressId)
        {
            // The package id and address ids go to the deallocation routine together.
            return _serverController.DeallocatePackageIPAddresses(packageId, addressId);
        }
        #endregion

        #region Clusters
        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<ClusterInfo> GetClusters()
        {
            // Cluster list from the server controller, returned unchanged.
            return _serverController.GetClusters();
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.FullAccess)]
        public int AddCluster(ClusterInfo cluster)
        {
            // The ClusterInfo is passed whole and the new int result returned.
            return _serverController.AddCluster(cluster);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MANAGED_SERVERS, RoleAccessType.Delete)]
        public int DeleteCluster(int clusterId)
        {
            // Deletes by cluster id and returns the routine's int.
            return _serverController.DeleteCluster(clusterId);
        }
        #endregion

        #region DNS
        /// <summary>
        /// The four Raw DNS reads return DataSet and all name RESOURCES_DNS_RECORDS_L at
        /// ITAdminPeer.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawDnsRecordsByService(int serviceId)
        {
            return _serverController.GetRawDnsRecordsByService(serviceId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawDnsRecordsByServer(int serverId)
        {
            // The server id goes to the server-wide DNS record read.
            return _serverController.GetRawDnsRecordsByServer(serverId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawDnsRecordsByPackage([PackageId(false)] int packageId)
        {
            // Here the package id carries PackageId(false), unlike the service, server and group
            // variants.
            return _serverController.GetRawDnsRecordsByPackage(packageId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawDnsRecordsByGroup(int groupId)
        {
            // Group variant of the raw DNS read.
            return _serverController.GetRawDnsRecordsByGroup(groupId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<GlobalDnsRecord> GetDnsRecordsByService(int serviceId)
        {
            // Typed list form of the per-service DNS read.
            return _serverController.GetDnsRecordsByService(serviceId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<GlobalDnsRecord> GetDnsRecordsByServer(int serverId)
        {
            // Typed list by server.
            return _serverController.GetDnsRecordsByServer(serverId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<GlobalDnsRecord> GetDnsRecordsByPackage([PackageId(false)] int packageId)
        {
            // Typed list by package.
            return _serverController.GetDnsRecordsByPackage(packageId);
        }

        /// <summary>
        /// Uses RESOURCES_DNS_RECORDS for hosted accounts, not the _L definition used by the other
        /// DNS reads.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS, RoleAccessType.ITAdminPeer, AccountTypes = PeerPermContext.Hosted)]
        [AiExposed]
        public List<GlobalDnsRecord> GetDnsRecordsByGroup(int groupId)
        {
            return _serverController.GetDnsRecordsByGroup(groupId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public GlobalDnsRecord GetDnsRecord(int recordId)
        {
            // A single global DNS record by id, returned as is.
            return _serverController.GetDnsRecord(recordId);
        }

        /// <summary>
        /// Add, update and delete of global records all name RESOURCES_DNS_RECORDS with
        /// PeerPermContext.All.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS, RoleAccessType.FullAccess, AccountTypes = PeerPermContext.All)]
        public int AddDnsRecord(GlobalDnsRecord record)
        {
            return _serverController.AddDnsRecord(record);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS, RoleAccessType.ITAdminPeerReadOnly, AccountTypes = PeerPermContext.All)]
        public int UpdateDnsRecord(GlobalDnsRecord record)
        {
            // The record object is passed whole.
            return _serverController.UpdateDnsRecord(record);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DNS_RECORDS, RoleAccessType.Delete, AccountTypes = PeerPermContext.All)]
        public int DeleteDnsRecord(int recordId)
        {
            // Deletes by record id.
            return _serverController.DeleteDnsRecord(recordId);
        }

        /// <summary>
        /// Passes straight through; the domain and name checks below exist only in
        /// GetDomainDnsRecordSet.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_PUBLIC_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public DnsRecord GetDomainDnsRecord(int domainId, string recordName, DnsRecordType recordType)
        {
            return _serverController.GetDomainDnsRecord(domainId, recordName, recordType);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_PUBLIC_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public ExternalDnsLookupResult GetDomainDnsRecordSet(int domainId, string recordName, DnsRecordType recordType)
        {
            // The caller must own the domain, and the record name must lie within it.
            if (!_securityContext.HasAccessToDomain(domainId))
            {
                // Checked before the domain is loaded, so a caller without access causes no domain
                // read.
                return null;
            }

            // The domain is loaded only to get its name, which bounds the record name. A missing
            // domain gives null, the same answer as a name outside the domain.
            DomainInfo domain = _serverController.GetDomain(domainId, false);
            if (domain is null || !IsNameInDomain(recordName, domain.DomainName))
            {
                return null;
            }

            // This is reached only when the caller owns the domain and the record name is the
            // domain itself or one of its subdomains.
            return _serverController.GetDomainDnsRecordSet(domainId, recordName, recordType);
        }

        // True when the name is the domain itself or a subdomain of it. The comparison ignores case
        // and a trailing dot; an empty name or domain never matches.
        public static bool IsNameInDomain(string name, string domainName)
        {
            // Null becomes empty. Surrounding whitespace and one or more trailing dots are
            // stripped, so "Example.COM." and "example.com" compare as the same name.
            string nameWithoutTrailingDot = (name ?? string.Empty).Trim().TrimEnd('.');
            // The domain is normalized the same way, so a stored "example.com." and a requested
            // "Example.com" compare as equal.
            string domainWithoutTrailingDot = (domainName ?? string.Empty).Trim().TrimEnd('.');
            // An empty name must not match. The suffix test below would otherwise accept any name
            // once the domain is empty, and a bare "." reduces to empty too.
            if (nameWithoutTrailingDot.Length == 0 || domainWithoutTrailingDot.Length == 0)
            {
                // For example, a name of "." trims to empty and is rejected here before any
                // comparison.
                return false;
            }

            // The leading dot in the suffix keeps "badexample.com" out of "example.com": that name
            // is not equal and does not end with ".example.com". "mail.example.com" ends with
            // ".example.com" and is accepted, as is "example.com" by the equality test.
            return string.Equals(nameWithoutTrailingDot, domainWithoutTrailingDot, StringComparison.OrdinalIgnoreCase)
                || nameWithoutTrailingDot.EndsWith("." + domainWithoutTrailingDot, StringComparison.OrdinalIgnoreCase);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_PUBLIC_DNS_RECORDS_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<DnsRecordInfo> GetDomainDnsRecords(int domainId)
        {
            // All records for the domain are returned without the name filtering used by
            // GetDomainDnsRecordSet.
            return _serverController.GetDomainDnsRecords(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<DomainInfo> GetDomains([PackageId(false)] int packageId)
        {
            // Domains for the package, as returned by the server controller.
            return _serverController.GetDomains(packageId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<DomainInfo> GetDomainPointers(int domainId)
        {
            // Domain pointers for the given domain id.
            return _serverController.GetDomainPointers(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<DomainInfo> GetDomainsByDomainId(int domainId)
        {
            // The action says DomainId, but the controller method called is
            // GetDomainsByDomainItemId.
            return _serverController.GetDomainsByDomainItemId(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<DomainInfo> GetMyDomains([PackageId(false)] int packageId)
        {
            // Same package id input as GetDomains, calling GetMyDomains instead.
            return _serverController.GetMyDomains(packageId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<DomainInfo> GetResellerDomains([PackageId(false)] int packageId)
        {
            // Reseller domains for the package.
            return _serverController.GetResellerDomains(packageId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<DomainInfo> GetDomainsForInstantAlias([PackageId(false)] int packageId)
        {
            // Uses RESOURCES_DOMAIN_NAMES_L, while GetDomainsForHyperV below uses
            // RESOURCES_DOMAIN_NAMES.
            return _serverController.GetDomainsForInstantAlias(packageId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public List<DomainInfo> GetDomainsForHyperV([PackageId(false)] int packageId)
        {
            // Domains for Hyper-V use, by package id.
            return _serverController.GetDomainsForHyperV(packageId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.FullAccess)]
        public int AddDomain(DomainInfo domain)
        {
            // The DomainInfo is passed whole; the returned int comes from the add routine.
            return _serverController.AddDomain(domain);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.ITAdminPeer)]
        public DataSet GetDomainsPaged([PackageId(false)] int packageId, int serverId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // Package, server and recursive flag come first, then filter, sort and paging, all
            // unchanged.
            return _serverController.GetDomainsPaged(packageId, serverId, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        public async Task<int> GetActiveDomainsCountByUserId([UserId] int userId)
        {
            // The count is awaited and returned as is.
            return await _serverController.GetActiveDomainsCountByUserId(userId);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        public DomainInfo GetDomain(int domainId)
        {
            // Passes false as the second argument, the same value GetDomainDnsRecordSet uses when
            // it loads a domain.
            return _serverController.GetDomain(domainId, false);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        public async Task<DomainStatus?> GetDomainStatus(int domainId)
        {
            // The nullable status is awaited and returned; null passes through.
            return await _serverController.GetDomainStatus(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.FullAccess)]
        public int AddDomainWithProvisioning([PackageId(false)] int packageId, string domainName, DomainType domainType, bool createWebSite, bool enableSSLForWebSite,
            int pointWebSiteId, int pointMailDomainId, bool createDnsZone, bool allowSubDomains, string hostName,
            bool isAutoRenew, bool isUseForInstanceAliasHostnames, bool allowHypervHostnames, bool allowHypervForAllCustomers,
            bool excludeDomainFromDmarcAutoCorrection, bool cwDisableTicketCreationDkimDnsMissing, bool cwDisableTicketCreationSpfDnsMissing,
            bool cwDisableTicketCreationDmarcDnsMissing, bool cwDisableTicketCreationDkimSignatureNotConfigured, bool cwDisableTicketCreationDmarcRecordIsNonCompliant)
        {
            // Every argument is passed by position in the same order as the action signature. Most
            // of them are bool, so reordering either signature would shift flags onto the wrong
            // settings without any compile error.
            return _serverController.AddDomainWithProvisioning(packageId, domainName, domainType, createWebSite, enableSSLForWebSite, pointWebSiteId, pointMailDomainId, createDnsZone,
                allowSubDomains, hostName, isAutoRenew, isUseForInstanceAliasHostnames, allowHypervHostnames, allowHypervForAllCustomers,
                excludeDomainFromDmarcAutoCorrection, cwDisableTicketCreationDkimDnsMissing, cwDisableTicketCreationSpfDnsMissing,
                cwDisableTicketCreationDmarcDnsMissing, cwDisableTicketCreationDkimSignatureNotConfigured, cwDisableTicketCreationDmarcRecordIsNonCompliant);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.FullAccess)]
        public int AddDomainWithBackgroundProvisioning([PackageId(false)] int packageId, AddDomainWithProvisioningModel addDomain)
        {
            // The background variant takes a single model object in place of the long parameter
            // list.
            return _serverController.AddDomainWithBackgroundProvisioning(packageId, addDomain);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpdateDomain(DomainInfo domain)
        {
            // The DomainInfo goes to the update routine whole.
            return _serverController.UpdateDomain(domain);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.Delete)]
        public int DeleteDomain(int domainId)
        {
            // Delete by domain id under RESOURCES_DOMAIN_NAMES_L.
            return _serverController.DeleteDomain(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.Delete, AccountTypes = PeerPermContext.Hosted)]
        public int DetachDomain(int domainId)
        {
            // Same Delete level as DeleteDomain but limited to hosted accounts, and it calls
            // DetachDomain instead.
            return _serverController.DetachDomain(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        public int EnableDomainDns(int domainId)
        {
            // Enable and disable both name RESOURCES_DOMAIN_NAMES at ITAdminPeerReadOnly.
            return _serverController.EnableDomainDns(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        public int DisableDomainDns(int domainId)
        {
            // The int from the disable routine is returned.
            return _serverController.DisableDomainDns(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.ITAdminPeerReadOnly)]
        public int SuspendDomainDns(int domainId)
        {
            // A suspension requested here is always recorded as manual.
            return _serverController.SuspendDomainDns(domainId, ServiceItemSuspendOrigin.Manual);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.ITAdminPeerReadOnly)]
        public int ResumeDomainDns(int domainId)
        {
            // Takes no origin, unlike SuspendDomainDns, which always passes Manual.
            return _serverController.ResumeDomainDns(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        public DnsZoneState GetDomainDnsState(int domainId)
        {
            // A single zone state for one domain.
            return _serverController.GetDomainDnsState(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        public Dictionary<int, DnsZoneState> GetDomainDnsStates([PackageId(false)] int packageId, int[] domainIds)
        {
            // Returns a dictionary with int keys for the given package and domain ids.
            return _serverController.GetDomainDnsStates(packageId, domainIds);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.ITAdminPeerReadOnly)]
        public int CreateDomainInstantAlias(int domainIdForInstantAlias, int domainId)
        {
            // Two ids in order: domainIdForInstantAlias first, then domainId.
            return _serverController.CreateDomainInstantAlias(domainIdForInstantAlias, domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.ITAdminPeerReadOnly)]
        public int DeleteDomainInstantAlias(int domainId)
        {
            // Deleting an instant alias needs only the domain id.
            return _serverController.DeleteDomainInstantAlias(domainId);
        }
        #endregion

        #region DNS Zones
        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.INF_DNS_ZONES, RoleAccessType.ITAdminPeer)]
        public DnsRecord[] GetDnsZoneRecords(int domainId)
        {
            // Array form of the zone records; GetRawDnsZoneRecords below is the DataSet form.
            return _serverController.GetDnsZoneRecords(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.INF_DNS_ZONES, RoleAccessType.ITAdminPeer)]
        public DataSet GetRawDnsZoneRecords(int domainId)
        {
            // DataSet of zone records, unchanged.
            return _serverController.GetRawDnsZoneRecords(domainId);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.INF_DNS_ZONES, RoleAccessType.ITAdminPeer)]
        public CloudflareZoneInfo GetCloudflareZoneInfo(int domainId)
        {
            // The Cloudflare zone info object is returned as the server controller builds it.
            return _serverController.GetCloudflareZoneInfo(domainId);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.INF_DNS_ZONES, RoleAccessType.ITAdminPeer)]
        public List<DnsRecord> GetDnsRecordsFromFile(byte[] fileData)
        {
            // The uploaded bytes go to the parser unchanged, and the parsed list is returned.
            return _serverController.GetDnsRecordsFromFile(fileData);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        public int AddDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData,
            uint timeToLive, int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags, string caaTag, string recordText = null)
        {
            // Fields used only by some record types (MX priority, SRV priority, weight and port,
            // CAA flags and tag) are always passed; recordText defaults to null.
            return _serverController.AddDnsZoneRecord(domainId, recordName, recordType, recordData, timeToLive,
                mxPriority, srvPriority, srvWeight, srvPortNumber, caaFlags, caaTag, recordText);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        public async Task<int> AddMultipleDnsZoneRecords(int domainId, List<DnsRecord> dnsRecords, bool overrideDuplicates)
        {
            // The overrideDuplicates flag is passed through unchanged. The return value is the
            // server controller's result.
            var result = await _serverController.AddMultipleDnsZoneRecords(domainId, dnsRecords, overrideDuplicates);

            return result;
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        [Access(SecurityDefinitions.INF_DNS_ZONES, RoleAccessType.ITAdminPeerReadOnly)]
        public async Task RepairDnsZone([PackageId(false)] int packageId, string zoneName, bool ignoreGlobalDNSRecords)
        {
            // Awaited and returns no value; ignoreGlobalDNSRecords is forwarded as given.
            await _serverController.RepairDnsZone(packageId, zoneName, ignoreGlobalDNSRecords);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        [Access(SecurityDefinitions.INF_DNS_ZONES, RoleAccessType.ITAdminPeerReadOnly)]
        public int UpdateDnsZoneRecord(int domainId, string originalRecordName, string originalRecordData, string recordName, DnsRecordType recordType,
            string recordData, uint timeToLive, int mxPriority, int srvPriority, int srvWeight, int srvPortNumber, int caaFlags, string caaTag, string recordText = null)
        {
            // Both the original name and data and the new values are passed, with recordText last.
            return _serverController.UpdateDnsZoneRecord(domainId, originalRecordName, originalRecordData, recordName,
                recordType, recordData, timeToLive, mxPriority, srvPriority, srvWeight, srvPortNumber, caaFlags, caaTag, recordText);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        [Access(SecurityDefinitions.INF_DNS_ZONES, RoleAccessType.ITAdminPeerReadOnly)]
        public int DeleteDnsZoneRecord(int domainId, string recordName, DnsRecordType recordType, string recordData)
        {
            // Name, type and data are all passed to the delete routine.
            return _serverController.DeleteDnsZoneRecord(domainId, recordName, recordType, recordData);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        [Access(SecurityDefinitions.INF_DNS_ZONES, RoleAccessType.ITAdminPeerReadOnly)]
        public int DeleteDnsZoneRecords(int domainId, List<DnsRecord> records)
        {
            // The record list is passed whole.
            return _serverController.DeleteDnsZoneRecords(domainId, records);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        public int DeleteAllDomainDnsZoneRecords(int domainId)
        {
            // Names only RESOURCES_DOMAIN_NAMES, not INF_DNS_ZONES, unlike the single and list
            // deletes above.
            return _serverController.DeleteAllDomainDnsZoneRecords(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        [AiExposed]
        public DnsSOARecord GetDnsSOARecord(int domainId)
        {
            // This read names ITAdminPeerReadOnly, the same level as SetDnsSOARecord.
            return _serverController.GetDnsSOARecord(domainId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeerReadOnly)]
        public int SetDnsSOARecord(int domainId, DnsSOARecord dnsSoa)
        {
            // The SOA object is passed with the domain id.
            return _serverController.SetDnsSOARecord(domainId, dnsSoa);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public ExportDnsRecord[] ExportDnsZoneRecord(int domainId)
        {
            // The endpoint name differs from the routine it calls, ExportDnsRecords.
            return _serverController.ExportDnsRecords(domainId);

        }
        #endregion

        #region Terminal Services
        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeer)]
        public TerminalSession[] GetTerminalServicesSessions(int serverId)
        {
            // Sessions array from the operating-system controller.
            return _operatingSystemController.GetTerminalServicesSessions(serverId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeerReadOnly)]
        public int CloseTerminalServicesSession(int serverId, int sessionId)
        {
            // Server id and session id are forwarded in that order.
            return _operatingSystemController.CloseTerminalServicesSession(serverId, sessionId);
        }
        #endregion

        #region System Services
        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeer)]
        public SystemProcess[] GetSystemProcesses(int serverId)
        {
            // Process list for the server.
            return _operatingSystemController.GetSystemProcesses(serverId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeerReadOnly)]
        public int TerminateSystemProcess(int serverId, int pid)
        {
            // The pid is forwarded with the server id.
            return _operatingSystemController.TerminateSystemProcess(serverId, pid);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeer)]
        public SystemService[] GetSystemServices(int serverId)
        {
            // Service list for the server.
            return _operatingSystemController.GetSystemServices(serverId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeerReadOnly)]
        public int ChangeSystemServiceStatus(int serverId, string id, SystemServiceStatus status)
        {
            // The service id is a string here, not an int.
            return _operatingSystemController.ChangeSystemServiceStatus(serverId, id, status);
        }
        #endregion

        #region EventLog
        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeer)]
        public string[] GetLogNames(int serverId)
        {
            // Log names for the server.
            return _operatingSystemController.GetLogNames(serverId);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeer)]
        public SystemLogEntry[] GetLogEntries(int serverId, string logName)
        {
            // All entries of the named log.
            return _operatingSystemController.GetLogEntries(serverId, logName);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeer)]
        public SystemLogEntriesPaged GetLogEntriesPaged(int serverId, string logName, int startRow, int maximumRows)
        {
            // Paged form, taking only startRow and maximumRows beyond server and log name.
            return _operatingSystemController.GetLogEntriesPaged(serverId, logName, startRow, maximumRows);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.ITAdminPeer)]
        public SystemLogEntriesPaged GetLogEntriesPagedExt( int serverId, string logName, SystemLogEntryType entryType,
           string filterColumn, string filterValue, int startRow, int maximumRows)
        {
            // Adds entry type and a column filter to the paged read.
            return _operatingSystemController.GetLogEntriesPagedExt(serverId, logName, entryType, filterColumn, filterValue, startRow, maximumRows);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_OPERATING_SYSTEM, RoleAccessType.Delete)]
        public int ClearLog(int serverId, string logName)
        {
            // Clearing a log needs the Delete level on the operating-system area.
            return _operatingSystemController.ClearLog(serverId, logName);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.APP_E2_JOURNALING, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.APP_E3_RETENTION_POLICIES, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.APP_E1_SETTINGS, RoleAccessType.ITAdminPeer)]
        public bool IsDailyJournalEmailsSettingsEnabled([PackageId(false)] int packageId)
        {
            // Three Access attributes name journaling, retention policies and settings
            // definitions.
            return _serverController.IsDailyJournalEmailsSettingsEnabled(packageId);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.APP_E2_JOURNALING, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.APP_E3_RETENTION_POLICIES, RoleAccessType.ITAdminPeer)]
        [Access(SecurityDefinitions.APP_E1_SETTINGS, RoleAccessType.ITAdminPeer)]
        public EmailSecurityRecipientProtectionReportFrequencyEnum GetDailyJournalEmailsSettingsFrequency([PackageId(false)] int packageId)
        {
            // The frequency enum is returned as read for the package.
            return _serverController.GetDailyJournalEmailsSettingsFrequency(packageId);
        }
        #endregion

        #region IP geolocation
        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public PackageIPAddressesPaged GetAllLocationsIPAddresses([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId,
            IPAddressPool pool, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId,
            bool includeGeolocationData = false)
        {
            // includeGeolocationData defaults to false and is forwarded with the location and
            // paging arguments.
            return _serverController.GetAllLocationsIPAddresses(packageId, orgId, pool, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive, locationId, includeGeolocationData);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public PackageIPAddress GetLocationIPAddressByExternalIP([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId, string externalIP)
        {
            // Lookup by external IP within the package and organization.
            return _serverController.GetLocationIPAddressByExternalIP(packageId, orgId, externalIP);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public IPAddressesPaged GetAllLocationsIPAddressesFormattedToGeneral([PackageId(false)] int packageId, [OrgItemId(AllowZero = true)] int orgId,
            IPAddressPool pool, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId)
        {
            // Same arguments as GetAllLocationsIPAddresses apart from the geolocation flag, but
            // returns IPAddressesPaged.
            return _serverController.GetAllLocationsIPAddressesFormattedToGeneral(packageId, orgId, pool, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive, locationId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeerReadOnly)]
        public ResultObject DeallocateLocationPackageIPAddresses([PackageId(false)] int packageId, int[] packageIPAddresses, bool remove)
        {
            // The remove flag is passed through with the package address ids.
            return _serverController.DeallocateLocationPackageIPAddresses(packageId, packageIPAddresses, remove);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public byte[] GenerateLocationsIPAddressesReportExcel([OrgItemId] int itemId)
        {
            // Returns the byte array produced by the report routine for the organization item.
            return _serverController.GenerateLocationsIPAddressesReportExcel(itemId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_NETWORK, RoleAccessType.ITAdminPeer)]
        public byte[] GenerateIPAddressesReportExcel(int serverId)
        {
            // Report for a server, under the network permission.
            return _serverController.GenerateIPAddressesReportExcel(serverId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_NETWORK, RoleAccessType.ITAdminPeer)]
        public byte[] GenerateSystemIPAddressesReportExcel(int serverId)
        {
	        // System address report for a server, also under the network permission.
	        return _serverController.GenerateSystemIPAddressesReportExcel(serverId);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public List<LocationsIPAddressesDeviceInfo> GetUnallocatedIPAddressesCommentsWithDevicesInfo([OrgItemId] int itemId, bool includeNotAssociatedDeviceIps)
        {
            // The flag for addresses without an associated device is forwarded unchanged.
            return _serverController.GetUnallocatedIPAddressesCommentsWithDevicesInfo(itemId, includeNotAssociatedDeviceIps);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public List<UnallocatedIPAddressComment> GetUnallocatedIPAddressesComments([OrgItemId] int itemId)
        {
            // All comments for the organization item.
            return _serverController.GetUnallocatedIPAddressesComments(itemId);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public UnallocatedIPAddressComment GetUnallocatedIPAddressesComment([OrgItemId] int itemId, int id, string externalIP)
        {
            // A single comment by item, id and external IP.
            return _serverController.GetUnallocatedIPAddressesComment(itemId, id, externalIP);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeerReadOnly)]
        public void AddUnallocatedIPAddressComment(UnallocatedIPAddressComment data)
        {
            // The whole comment object is passed, and no parameter here carries OrgItemId, unlike
            // the update actions.
            _serverController.AddUnallocatedIPAddressComment(data);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeerReadOnly)]
        public void UpdateUnallocatedIPAddressComment([OrgItemId] int itemId, int id, string comments, DateTime? lastSeen)
        {
            // lastSeen may be null and is forwarded as is.
            _serverController.UpdateUnallocatedIPAddressComment(itemId, id, comments, lastSeen);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeerReadOnly)]
        public void UpdateUnallocatedIPAddressCommentLastSeen([OrgItemId] int itemId, int id, DateTime? lastSeen)
        {
            // Only the last-seen value is changed through this action.
            _serverController.UpdateUnallocatedIPAddressCommentLastSeen(itemId, id, lastSeen);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public IpGeolocationDataDbModel GetIpGeolocation(string externalIp)
        {
            // The IP is passed alone here, while CheckAndUpdateIpGeolocationDataFromApi calls a
            // four-argument form.
            var data = _serverController.GetIpGeolocation(externalIp);
            // Example: a record with ItemId 12 and a caller without access to organization 12
            // comes back with ItemId 0 and all other fields intact.
            return ForCaller(data);
        }

        [HttpPost]
        [AiExposed]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public IpGeolocationDataDbModel GetIpGeolocationDataFromDb(string externalIp)
        {
            // Reads from the database only and then applies the same masking as GetIpGeolocation.
            var data = _serverController.GetIpGeolocationDataFromDb(externalIp);
            return ForCaller(data);
        }

        /// <summary>The record names its organization; hide it (ItemId 0) from callers who cannot
        /// reach that organization. Administrators keep it, as do records without an organization.</summary>
        private IpGeolocationDataDbModel ForCaller(IpGeolocationDataDbModel data)
        {
            // The object itself is changed, not a copy, so anything else holding this instance
            // also sees ItemId 0. Records with ItemId 0 and calls from administrators are returned
            // untouched.
            if (data != null && data.ItemId != 0 && !_securityContext.IsAdministrator && !_securityContext.HasAccessToOrganization(data.ItemId))
            {
                // The rest of the record is still returned; only the link to the organization is
                // removed.
                data.ItemId = 0;
            }

            // Returns the same instance it was given, null included.
            return data;
        }

        /// <summary>
        /// Marked Obsolete, so code that calls it directly gets a compiler warning.
        /// </summary>
        [System.Obsolete("Legacy only")]
        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeer)]
        public List<IpGeolocationDataDbModel> GetIpGeolocationDataByIds(List<int> ids)
        {
            // A null result from the server controller is treated as an empty list, so this method
            // never returns null.
            var rows = _serverController.GetIpGeolocationDataByIds(ids) ?? new List<IpGeolocationDataDbModel>();
            // Administrators receive every row, including rows with ItemId 0.
            if (_securityContext.IsAdministrator)
            {
                return rows;
            }

            // Each distinct organization is checked once, however many rows share it. For example,
            // rows with ItemIds 5, 5, 7 and 0 cause two access checks, for 5 and 7.
            var reachable = rows.Select(row => row.ItemId).Where(itemId => itemId != 0).Distinct()
                .Where(_securityContext.HasAccessToOrganization).ToHashSet();
            // Unlike ForCaller, rows are dropped here rather than masked. Rows with ItemId 0 never
            // reach a non-administrator, because 0 is never put in the reachable set. In the
            // example above, if only organization 5 is reachable, the two rows for 5 are returned
            // and the rows for 7 and 0 are dropped.
            return rows.Where(row => reachable.Contains(row.ItemId)).ToList();
        }

        [HttpPost]
        [AiExposed]
        [UnrestrictedAccess("Returns only Enabled")]
        public bool CheckIfIpGeolocationAPIEnabled()
        {
            // The bool from the server controller is returned unchanged.
            return _serverController.CheckIfIpGeolocationAPIEnabled();
        }

        [HttpPost]
        [UnrestrictedAccess("Any signed-in user may draw a map. The token is short-lived, shared and read-only; the Maps key never leaves the server.")]
        public AzureMapsSasToken GetAzureMapsSasToken()
        {
            // The token object is returned as produced by the server controller.
            return _serverController.GetAzureMapsSasToken();
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_IP_ADDRESSES_L, RoleAccessType.ITAdminPeerReadOnly)]
        public void CheckAndUpdateIpGeolocationDataFromApi(string ipAddress, int numberOfDaysBetweenIpGeolocationDataRefresh,
            [OrgItemId] int orgId, bool includeCheckIfApiEnabled)
        {
            // The flag is inverted on the way through: passing includeCheckIfApiEnabled = true
            // sends false as the second argument. The refresh interval in days and the
            // organization are passed through unchanged.
            _serverController.GetIpGeolocation(ipAddress, !includeCheckIfApiEnabled, numberOfDaysBetweenIpGeolocationDataRefresh, orgId);
        }

        #endregion

        #region PAM shadow group
        /// <summary>
        /// Hosted accounts only, under RESOURCES_SERVERS_L.
        /// </summary>
        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_SERVERS_L, RoleAccessType.ITAdminPeer, AccountTypes = PeerPermContext.Hosted)]
        [AiExposed]
        public List<ServicePAMShadowGroup> GetServicePAMShadowGroups(int serviceId)
        {
            // Shadow groups for the service, as a list.
            return _serverController.GetServicePAMShadowGroups(serviceId);
        }

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_SERVERS_L, RoleAccessType.ITAdminPeerReadOnly, AccountTypes = PeerPermContext.Hosted)]
        public void UpdateServicePAMShadowGroups(int serviceId, List<ServicePAMShadowGroup> shadowGroups)
        {
            // The group list is passed whole for the service.
            _serverController.UpdateServicePAMShadowGroups(serviceId, shadowGroups);
        }
        #endregion

        #region Hosted Organizations
        [HttpPost]
        [Access(SecurityDefinitions.IT_INFRASTRUCTURE_MS_ORGANIZATIONS, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public PAMServiceModel FindHostedOrgPAMServiceWithGroups(string domainName)
        {
            // Lookup by domain name; the model is returned as is.
            return _serverController.FindHostedOrgPAMServiceWithGroups(domainName);
        }
        #endregion

        [HttpPost]
        [Access(SecurityDefinitions.RESOURCES_DOMAIN_NAMES_L, RoleAccessType.ITAdminPeer)]
        [AiExposed]
        public DomainsWidgetInfo GetDomainsWidgetInfo([PackageId(false)] int packageId)
        {
            // Widget info for the package, under RESOURCES_DOMAIN_NAMES_L.
            return _serverController.GetDomainsWidgetInfo(packageId);
        }
    }
}
