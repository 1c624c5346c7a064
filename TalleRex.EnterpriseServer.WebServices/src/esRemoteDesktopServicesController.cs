using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.RDS.Chocolatey;
using TalleRex.EnterpriseServer.WebApi.WebServices;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.RemoteDesktopServices;
using TalleRex.Providers.RemoteDesktopServices.Chocolatey;
using System.Web.Http;

namespace TalleRex.EnterpriseServer.WebServices
{
    [RoutePrefix("esRemoteDesktopServices")]
    [TalleRex.Core.Web.SecurityPolicy("ServerPolicy")]
    [System.ComponentModel.DesignerCategory("")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThrough]
    public class esRemoteDesktopServicesController : ApiController
    {
        private esRemoteDesktopServices _service = new esRemoteDesktopServices();

        [HttpGet]
        [Route("GetChocoSources")]
        public List<ChocoSource> GetChocoSources()
        {
            return _service.GetChocoSources();
        }

        [HttpGet]
        [Route("GetChocoSource/{id}")]
        public ChocoSource GetChocoSource(int id)
        {
            return _service.GetChocoSource(id);
        }

        [Route("AddChocoSource")]
        [HttpPost]
        public int AddChocoSource([System.Web.Http.FromBody]ChocoSource chocoSource)
        {
            return _service.AddChocoSource(chocoSource);
        }

        [Route("UpdateChocoSource")]
        [HttpPatch]
        public void UpdateChocoSource([System.Web.Http.FromBody]ChocoSource chocoSource)
        {
            _service.UpdateChocoSource(chocoSource);
        }

        [HttpDelete]
        [Route("RemoveChocoSource/{id}")]
        public void RemoveChocoSource(int id)
        {
            _service.RemoveChocoSource(id);
        }

        [FromBody]
        public class GetChocoPackagesPagedArgs
        {
            public int sourceId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public ChocoPackageStatus? status;
        }
        [Route("GetChocoPackagesPaged")]
        [HttpPost]
        public ChocoPackagesPaged GetChocoPackagesPaged([System.Web.Http.FromBody]GetChocoPackagesPagedArgs body)
        {
            return _service.GetChocoPackagesPaged(body.sourceId, body.filterColumn, body.filterValue, body.sortColumn, 
                                                  body.startRow, body.maximumRows, body.status);
        }

        [Route("UpdateChocoPackages/{status}")]
        [HttpPatch]
        public void UpdateChocoPackages([System.Web.Http.FromBody]int[] packageIds, ChocoPackageStatus status)
        {
            _service.UpdateChocoPackages(packageIds, status);
        }

        [Route("GetRdsCollection/{collectionId}")]
        [HttpGet]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Read)]
        public TalleRex.Providers.RemoteDesktopServices.RdsCollection GetRdsCollection(int collectionId)
        {
            return _service.GetRdsCollection(collectionId);
        }

        
        [Route("GetRdsCollectionSettings/{collectionId}")]
        [HttpGet]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Read)]
        public TalleRex.Providers.RemoteDesktopServices.RdsCollectionSettings GetRdsCollectionSettings(int collectionId)
        {
            return _service.GetRdsCollectionSettings(collectionId);
        }

        [HttpGet]
        [Route("GetOrganizationRdsCollections/{itemId}")]
        public List<TalleRex.Providers.RemoteDesktopServices.RdsCollection> GetOrganizationRdsCollections(int itemId)
        {
            return _service.GetOrganizationRdsCollections(itemId);
        }

        [HttpPost]
        [Route("AddRdsCollection/{itemId}")]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Add)]
        public int AddRdsCollection(int itemId, [System.Web.Http.FromBody]TalleRex.Providers.RemoteDesktopServices.RdsCollection collection)
        {
            return _service.AddRdsCollection(itemId, collection);
        }

        [Route("EditRdsCollection/{itemId}")]
        [HttpPost]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Update)]
        public ResultObject EditRdsCollection(int itemId, [System.Web.Http.FromBody]TalleRex.Providers.RemoteDesktopServices.RdsCollection collection)
        {
            return _service.EditRdsCollection(itemId, collection);
        }

        [HttpPost]
        [Route("EditRdsCollectionSettings/{itemId}")]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Update)]
        public ResultObject EditRdsCollectionSettings(int itemId, [System.Web.Http.FromBody]TalleRex.Providers.RemoteDesktopServices.RdsCollection collection)
        {
            return _service.EditRdsCollectionSettings(itemId, collection);
        }

        [FromBody]
        public class GetRdsCollectionsPagedArgs
        {
            public int itemId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }
        [HttpPost]
        [Route("GetRdsCollectionsPaged")]
        public RdsCollectionPaged GetRdsCollectionsPaged([System.Web.Http.FromBody]GetRdsCollectionsPagedArgs body)
        {
            return _service.GetRdsCollectionsPaged(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, 
                                                   body.startRow, body.maximumRows);
        }

        [HttpDelete]
        [Route("RemoveRdsCollection/{itemId}")]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Delete)]
        public ResultObject RemoveRdsCollection(int itemId, [System.Web.Http.FromBody]TalleRex.Providers.RemoteDesktopServices.RdsCollection collection)
        {
            return _service.RemoveRdsCollection(itemId, collection);
        }

        [FromBody]
        public class GetRdsServersPagedArgs
        {
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }
        [HttpPost]
        [Route("GetRdsServersPaged")]
        public RdsServersPaged GetRdsServersPaged([System.Web.Http.FromBody]GetRdsServersPagedArgs body)
        {
            return _service.GetRdsServersPaged(body.filterColumn, body.filterValue, body.sortColumn, 
                                               body.startRow, body.maximumRows);
        }

        [FromBody]
        public class GetFreeRdsServersPagedArgs
        {
            public int packageId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }
        [HttpPost]
        [Route("GetFreeRdsServersPaged")]
        public RdsServersPaged GetFreeRdsServersPaged([System.Web.Http.FromBody]GetFreeRdsServersPagedArgs body)
        {
            return _service.GetFreeRdsServersPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn,
                                                   body.startRow, body.maximumRows);
        }

        [FromBody]
        public class GetOrganizationRdsServersPagedArgs
        {
            public int itemId;
            public int? collectionId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }
        [HttpPost]
        [Route("GetOrganizationRdsServersPaged")]
        public RdsServersPaged GetOrganizationRdsServersPaged([System.Web.Http.FromBody]GetOrganizationRdsServersPagedArgs body)
        {
            return _service.GetOrganizationRdsServersPaged(body.itemId, body.collectionId, body.filterColumn, body.filterValue, 
                                                           body.sortColumn, body.startRow, body.maximumRows);
        }

        [FromBody]
        public class GetOrganizationFreeRdsServersPagedArgs
        {
            public int itemId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }
        [HttpPost]
        [Route("GetOrganizationFreeRdsServersPaged")]
        public RdsServersPaged GetOrganizationFreeRdsServersPaged([System.Web.Http.FromBody]GetOrganizationFreeRdsServersPagedArgs body)
        {
            return _service.GetOrganizationFreeRdsServersPaged(body.itemId, body.filterColumn, body.filterValue, 
                                                               body.sortColumn, body.startRow, body.maximumRows);
        }

        [HttpGet]
        [Route("GetRdsServer/{rdsSeverId}")]
        public RdsServer GetRdsServer(int rdsSeverId)
        {
            return _service.GetRdsServer(rdsSeverId);
        }

        [HttpPatch]
        [Route("SetRDServerNewConnectionAllowed/{itemId}/{newConnectionAllowed}/{rdsSeverId}")]
        public ResultObject SetRDServerNewConnectionAllowed(int itemId, bool newConnectionAllowed, int rdsSeverId)
        {
            return _service.SetRDServerNewConnectionAllowed(itemId, newConnectionAllowed, rdsSeverId);
        }

        [HttpGet]
        [Route("GetCollectionRdsServers/{collectionId}")]
        public List<RdsServer> GetCollectionRdsServers(int collectionId)
        {
            return _service.GetCollectionRdsServers(collectionId);
        }

        [HttpGet]
        [Route("GetOrganizationRdsServers/{itemId}")]
        public List<RdsServer> GetOrganizationRdsServers(int itemId)
        {
            return _service.GetOrganizationRdsServers(itemId);
        }

        [FromBody]
        public class AddRdsServerToCollectionArgs
        {
            public int itemId;
            public RdsServer rdsServer;
            public TalleRex.Providers.RemoteDesktopServices.RdsCollection rdsCollection;
        }
        [HttpPost]
        [Route("AddRdsServerToCollection")]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Add)]
        public ResultObject AddRdsServerToCollection([System.Web.Http.FromBody]AddRdsServerToCollectionArgs body)
        {
            return _service.AddRdsServerToCollection(body.itemId, body.rdsServer, body.rdsCollection);
        }

        [Route("AddRdsServerToOrganization/{itemId}/{serverId}")]
        [HttpPost]
        public ResultObject AddRdsServerToOrganization(int itemId, int serverId)
        {
            return _service.AddRdsServerToOrganization(itemId, serverId);
        }

        [Route("AddRdsServer/{itemId}")]
        [HttpPost]
        [MethodAccess("RDSServers", RoleAccessType.Add)]
        public ResultObject AddRdsServer([System.Web.Http.FromBody]RdsServer rdsServer, int? itemId)
        {
            return _service.AddRdsServer(rdsServer, itemId);
        }

        [Route("RemoveRdsServer/{rdsServerId}")]
        [MethodAccess("RDSServers", RoleAccessType.Delete)]
        [HttpDelete]
        public ResultObject RemoveRdsServer(int rdsServerId)
        {
            return _service.RemoveRdsServer(rdsServerId);
        }

        [FromBody]
        public class RemoveRdsServerFromCollectionArgs
        {
            public int itemId;
            public RdsServer rdsServer;
            public TalleRex.Providers.RemoteDesktopServices.RdsCollection rdsCollection;
        }
        [Route("RemoveRdsServerFromCollection")]
        [HttpPost]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Update)]
        public ResultObject RemoveRdsServerFromCollection([System.Web.Http.FromBody]RemoveRdsServerFromCollectionArgs body)
        {
            return _service.RemoveRdsServerFromCollection(body.itemId, body.rdsServer, body.rdsCollection);
        }

        [Route("RemoveRdsServerFromOrganization/{itemId}/{rdsServerId}")]
        [HttpDelete]
        public ResultObject RemoveRdsServerFromOrganization(int itemId, int rdsServerId)
        {
            return _service.RemoveRdsServerFromOrganization(itemId, rdsServerId);
        }

        [Route("UpdateRdsServer")]
        [HttpPatch]
        [MethodAccess("RDSServers", RoleAccessType.Update)]
        public ResultObject UpdateRdsServer([System.Web.Http.FromBody] RdsServer rdsServer)
        {
            return _service.UpdateRdsServer(rdsServer);
        }

        [HttpGet]
        [Route("GetRdsCollectionUsers/{collectionId}")]
        public List<OrganizationUser> GetRdsCollectionUsers(int collectionId)
        {
            return _service.GetRdsCollectionUsers(collectionId);
        }

        [FromBody]
        public class GetRdsCollectionUsersPagedArgs
        {
            public int collectionId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }
        [HttpPost]
        [Route("GetRdsCollectionUsersPaged")]
        public OrganizationUsersPaged GetRdsCollectionUsersPaged([System.Web.Http.FromBody]GetRdsCollectionUsersPagedArgs body)
        {
            return _service.GetRdsCollectionUsersPaged(body.collectionId, body.filterColumn, body.filterValue, 
                                                             body.sortColumn, body.startRow, body.maximumRows);
        }

        [FromBody]
        public class GetRdsLocalAdminsPagedArgs
        {
            public int collectionId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }
        [Route("GetRdsLocalAdminsPaged")]
        [HttpPost]
        public OrganizationUsersPaged GetRdsLocalAdminsPaged([System.Web.Http.FromBody]GetRdsLocalAdminsPagedArgs body)
        {
            return _service.GetRdsLocalAdminsPaged(body.collectionId, body.filterColumn, body.filterValue, 
                                                       body.sortColumn, body.startRow, body.maximumRows);
        }

        [FromBody]
        public class GetRdsServerChocoApplicationsArgs
        {
            public int serverId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public ChocoOperationType operationType { get; set; }
        }
        [Route("GetRdsServerChocoApplications")]
        [HttpPost]
        public ChocoApplicationsPaged GetRdsServerChocoApplications([System.Web.Http.FromBody]GetRdsServerChocoApplicationsArgs body)
        {
            return _service.GetRdsServerChocoApplications(body.serverId, body.filterColumn, body.filterValue, body.sortColumn,
                                                          body.startRow, body.maximumRows, body.operationType);
        }

        [FromBody]
        public class GetRdsCollectionChocoApplicationsArgs
        {
            public int collectionId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public ChocoOperationType operationType { get; set; }
        }
        [Route("GetRdsCollectionChocoApplications")]
        [HttpPost]
        public ChocoApplicationsPaged GetRdsCollectionChocoApplications([System.Web.Http.FromBody]GetRdsCollectionChocoApplicationsArgs body)
        {
            return _service.GetRdsCollectionChocoApplications(body.collectionId, body.filterColumn, body.filterValue, body.sortColumn,
                                                              body.startRow, body.maximumRows, body.operationType);
        }

        [Route("InstallChocoPackageOnRdsServer/{serverId}/{packageId}")]
        [HttpGet]
        public ResultObject InstallChocoPackageOnRdsServer(int serverId, int packageId)
        {
            return _service.InstallChocoPackageOnRdsServer(serverId, packageId);
        }

        [Route("InstallChocoPackagesOnRdsCollectionServers/{collectionId}")]
        [HttpPost]
        public ResultObject InstallChocoPackagesOnRdsCollectionServers(int collectionId,
            [System.Web.Http.FromBody]int[] packageIds)
        {
            return _service.InstallChocoPackagesOnRdsCollectionServers(collectionId, packageIds);
        }

        [Route("UninstallChocoPackageOnRdsServer/{serverId}/{packageId}")]
        [HttpGet]
        public ResultObject UninstallChocoPackageOnRdsServer(int serverId, int packageId)
        {
            return _service.UninstallChocoPackageOnRdsServer(serverId, packageId);
        }

        [HttpPost]
        [Route("UninstallChocoPackagesOnRdsCollectionServers/{collectionId}")]
        public ResultObject UninstallChocoPackagesOnRdsCollectionServers(int collectionId,
            [System.Web.Http.FromBody]int[] packageIds)
        {
            return _service.UninstallChocoPackagesOnRdsCollectionServers(collectionId, packageIds);
        }

        [HttpGet]
        [Route("UpgradeChocoPackageOnRdsServer/{serverId}/{packageId}")]
        public ResultObject UpgradeChocoPackageOnRdsServer(int serverId, int packageId)
        {
            return _service.UpgradeChocoPackageOnRdsServer(serverId, packageId);
        }

        [Route("UpgradeChocoPackagesOnRdsCollectionServers/{collectionId}")]
        [HttpPost]
        public ResultObject UpgradeChocoPackagesOnRdsCollectionServers(int collectionId,
            [System.Web.Http.FromBody]int[] packageIds)
        {
            return _service.UpgradeChocoPackagesOnRdsCollectionServers(collectionId, packageIds);
        }

        [HttpPatch]
        [Route("SetUsersToRdsCollection/{itemId}/{collectionId}")]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Update)]
        public ResultObject SetUsersToRdsCollection(int itemId, int collectionId)
        {
            return _service.SetUsersToRdsCollection(itemId, collectionId);
        }

        [Route("UpdateRDSLocalAdmins/{collectionId}")]
        [HttpPatch]
        public void UpdateRDSLocalAdmins(int collectionId)
        {
            _service.UpdateRDSLocalAdmins(collectionId);
        }

        [HttpGet]
        [Route("RdsCollectionUsersResetParams/{collectionId}")]
        public void RdsCollectionUsersResetParams(int collectionId)
        {
            _service.RdsCollectionUsersResetParams(collectionId);
        }

        [HttpGet]
        [Route("RDSCollectionUsersResetLocalAdmins/{collectionId}")]
        public void RDSCollectionUsersResetLocalAdmins(int collectionId)
        {
            _service.RDSCollectionUsersResetLocalAdmins(collectionId);
        }

        [HttpGet]
        [Route("GetAzureConnectedOrganizations")]
        public TalleRex.Providers.HostedSolution.ExchangeOrganizationExt[] GetAzureConnectedOrganizations()
        {
            return _service.GetAzureConnectedOrganizations();
        }

        [HttpPost]
        [Route("AddNewRdsCollectionUsers/{collectionId}")]
        public void AddNewRdsCollectionUsers(int collectionId, [System.Web.Http.FromBody]List<OrganizationUser> users)
        {
            _service.AddNewRdsCollectionUsers(collectionId, users);
        }

        [HttpPost]
        [Route("AddNewRdsLocalAdmins/{collectionId}")]
        public void AddNewRdsLocalAdmins(int collectionId, [System.Web.Http.FromBody]List<OrganizationUser> users)
        {
            _service.AddNewRdsLocalAdmins(collectionId, users);
        }

        [HttpPost]
        [Route("RDSCollectionUsersMarkForDeletion/{collectionId}")]
        public void RDSCollectionUsersMarkForDeletion(int collectionId, [System.Web.Http.FromBody]List<OrganizationUser> users)
        {
            _service.RDSCollectionUsersMarkForDeletion(collectionId, users);
        }

        [HttpPost]
        [Route("RDSLocalAdminsMarkForDeletion/{collectionId}")]
        public void RDSLocalAdminsMarkForDeletion(int collectionId, [System.Web.Http.FromBody]List<OrganizationUser> users)
        {
            _service.RDSLocalAdminsMarkForDeletion(collectionId, users);
        }

        [HttpGet]
        [Route("GetCollectionRemoteApplications/{itemId}/{collectionName}")]
        public List<RemoteApplication> GetCollectionRemoteApplications(int itemId, string collectionName)
        {
            return _service.GetCollectionRemoteApplications(itemId, collectionName);
        }

        [HttpGet]
        [Route("GetAvailableRemoteApplications/{itemId}/{collectionName}/{collectionId}")]
        public List<StartMenuApp> GetAvailableRemoteApplications(int itemId, string collectionName, int collectionId)
        {
            return _service.GetAvailableRemoteApplications(itemId, collectionName, collectionId);
        }

        [FromBody]
        public class AddRemoteApplicationToCollectionArgs
        {
            public int itemId;
            public TalleRex.Providers.RemoteDesktopServices.RdsCollection collection;
            public RemoteApplication application;
        }
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Update)]
        [Route("AddRemoteApplicationToCollection")]
        [HttpPost]
        public ResultObject AddRemoteApplicationToCollection([System.Web.Http.FromBody]AddRemoteApplicationToCollectionArgs body)
        {
            return _service.AddRemoteApplicationToCollection(body.itemId, body.collection, body.application);
        }

        [FromBody]
        public class RemoveRemoteApplicationFromCollectionArgs
        {
            public int itemId;
            public TalleRex.Providers.RemoteDesktopServices.RdsCollection collection;
            public RemoteApplication application;
        }
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Update)]
        [Route("RemoveRemoteApplicationFromCollection")]
        [HttpPost]
        public ResultObject RemoveRemoteApplicationFromCollection(
            [System.Web.Http.FromBody]RemoveRemoteApplicationFromCollectionArgs body)
        {
            return _service.RemoveRemoteApplicationFromCollection(body.itemId, body.collection, body.application);
        }

        [HttpPatch]
        [Route("SetRemoteApplicationsToRdsCollection/{itemId}/{collectionId}")]
        public ResultObject SetRemoteApplicationsToRdsCollection(int itemId, int collectionId,
                                                                 [System.Web.Http.FromBody]List<RemoteApplication> remoteApps)
        {
            return _service.SetRemoteApplicationsToRdsCollection(itemId, collectionId, remoteApps);
        }

        [HttpGet]
        [Route("GetOrganizationRdsUsersCount/{itemId}")]
        public int GetOrganizationRdsUsersCount(int itemId)
        {
            return _service.GetOrganizationRdsUsersCount(itemId);
        }

        [HttpGet]
        [Route("GetOrganizationRdsServersCount/{itemId}")]
        public int GetOrganizationRdsServersCount(int itemId)
        {
            return _service.GetOrganizationRdsServersCount(itemId);
        }

        [HttpGet]
        [Route("GetOrganizationRdsCollectionsCount/{itemId}")]
        public int GetOrganizationRdsCollectionsCount(int itemId)
        {
            return _service.GetOrganizationRdsCollectionsCount(itemId);
        }

        [HttpPost]
        [Route("GetApplicationUsers/{itemId}/{collectionId}")]
        public List<string> GetApplicationUsers(int itemId, int collectionId, [System.Web.Http.FromBody]RemoteApplication remoteApp)
        {
            return _service.GetApplicationUsers(itemId, collectionId, remoteApp);
        }

        [FromBody]
        public class SetApplicationUsersArgs
        {
            public int itemId;
            public int collectionId;
            public RemoteApplication remoteApp;
            public List<string> users { get; set; }
        }
        [HttpPost]
        [Route("SetApplicationUsers")]
        public ResultObject SetApplicationUsers([System.Web.Http.FromBody]SetApplicationUsersArgs body)
        {
            return _service.SetApplicationUsers(body.itemId, body.collectionId, body.remoteApp, body.users);
        }

        [HttpGet]
        [Route("GetRdsUserSessions/{collectionId}/{itemId}")]
        public List<RdsUserSession> GetRdsUserSessions(int? collectionId, int? itemId)
        {
            return _service.GetRdsUserSessions(collectionId, itemId);
        }

        [FromBody]
        public class LogOffRdsUserArgs
        {
            public int itemId;
            public string unifiedSessionId { get; set; }
            public string hostServer { get; set; }
            public int? serverId;
            public int? azureServiceId;
        }
        [MethodAccess("RDSUsers", RoleAccessType.Update)]
        [HttpPost]
        [Route("LogOffRdsUser")]
        public ResultObject LogOffRdsUser([System.Web.Http.FromBody]LogOffRdsUserArgs body)
        {
            return _service.LogOffRdsUser(body.itemId, body.unifiedSessionId, body.hostServer, body.serverId,body.azureServiceId);
        }

        [HttpGet]
        [Route("GetRdsCollectionSessionHosts/{collectionId}")]
        public List<string> GetRdsCollectionSessionHosts(int collectionId)
        {
            return _service.GetRdsCollectionSessionHosts(collectionId);
        }

        [FromBody]
        public class GetRdsServerInfoArgs
        {
            public int? itemId;
            public int? serverId;
            public int? azureServiceId;
            public string fqdnName { get; set; }
        }
        [HttpPost]
        [Route("GetRdsServerInfo")]
        public RdsServerInfo GetRdsServerInfo([System.Web.Http.FromBody]GetRdsServerInfoArgs body)
        {
            return _service.GetRdsServerInfo(body.itemId, body.fqdnName, body.serverId, body.azureServiceId);
        }

        [FromBody]
        public class GetRdsServerStatusArgs
        {
            public int? itemId;
            public int? serverId;
            public int? azureServiceId;
            public string fqdnName { get; set; }
        }
        [HttpPost]
        [Route("GetRdsServerStatus")]
        public string GetRdsServerStatus([System.Web.Http.FromBody]GetRdsServerStatusArgs body)
        {
            return _service.GetRdsServerStatus(body.itemId, body.fqdnName, body.serverId, body.azureServiceId);
        }

        [FromBody]
        public class ShutDownRdsServerArgs
        {
            public int? itemId;
            public int? serverId;
            public int? azureServiceId;
            public string fqdnName { get; set; }
        }
        [HttpPost]
        [Route("ShutDownRdsServer")]
        [MethodAccess("RDSServers", RoleAccessType.Update)]
        public ResultObject ShutDownRdsServer([System.Web.Http.FromBody]ShutDownRdsServerArgs body)
        {
            return _service.ShutDownRdsServer(body.itemId, body.fqdnName, body.serverId, body.azureServiceId);
        }

        [FromBody]
        public class RestartRdsServerArgs
        {
            public int? itemId;
            public int? serverId;
            public int? azureServiceId;
            public string fqdnName { get; set; }
        }
        [MethodAccess("RDSServers", RoleAccessType.Update)]
        [HttpPost]
        [Route("RestartRdsServer")]
        public ResultObject RestartRdsServer([System.Web.Http.FromBody]RestartRdsServerArgs body)
        {
            return _service.RestartRdsServer(body.itemId, body.fqdnName, body.serverId, body.azureServiceId);
        }

        [FromBody]
        public class GetRdsCollectionLocalAdminsPagedArgs
        {
            public int collectionId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }
        [Route("GetRdsCollectionLocalAdminsPaged")]
        [HttpPost]
        public List<OrganizationUser> GetRdsCollectionLocalAdminsPaged([System.Web.Http.FromBody]GetRdsCollectionLocalAdminsPagedArgs body)
        {
            return _service.GetRdsCollectionLocalAdminsPaged(body.collectionId, body.filterColumn, body.filterValue, 
                                                             body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetRdsCollectionLocalAdmins/{collectionId}")]
        [HttpGet]
        public List<OrganizationUser> GetRdsCollectionLocalAdmins(int collectionId)
        {
            return _service.GetRdsCollectionLocalAdmins(collectionId);
        }

        [HttpGet]
        [Route("SaveRdsCollectionLocalAdmins/{collectionId}")]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Update)]
        public ResultObject SaveRdsCollectionLocalAdmins(int collectionId)
        {
            return _service.SaveRdsCollectionLocalAdmins(collectionId);
        }

        [HttpPost]
        [Route("InstallSessionHostsCertificate")]
        public ResultObject InstallSessionHostsCertificate([System.Web.Http.FromBody]RdsServer rdsServer)
        {
            return _service.InstallSessionHostsCertificate(rdsServer);
        }

        [HttpGet]
        [Route("GetRdsCertificateByServiceId/{serviceId}")]
        public RdsCertificate GetRdsCertificateByServiceId(int serviceId)
        {
            return _service.GetRdsCertificateByServiceId(serviceId);
        }

        [HttpGet]
        [Route("GetRdsCertificateByItemId/{itemId}/{serverId}/{azureServiceId}")]
        public RdsCertificate GetRdsCertificateByItemId(int? itemId,int? serverId, int? azureServiceId)
        {
            return _service.GetRdsCertificateByItemId(itemId, serverId, azureServiceId);
        }

        [HttpPost]
        [Route("AddRdsCertificate")]
        public ResultObject AddRdsCertificate([System.Web.Http.FromBody]RdsCertificate certificate)
        {
            return _service.AddRdsCertificate(certificate);
        }

        [HttpGet]
        [Route("GetRdsServices")]
        public List<TalleRex.EnterpriseServer.ServiceInfo> GetRdsServices()
        {
            return _service.GetRdsServices();
        }

        [HttpGet]
        [Route("GetRdsSetupLetter/{itemId}/{accountId}")]
        public string GetRdsSetupLetter(int itemId, int? accountId)
        {
            return _service.GetRdsSetupLetter(itemId, accountId);
        }

        [FromBody]
        public class SendRdsSetupLetterArgs
        {
            public int itemId;
            public int? accountId;
            public string to { get; set; }
            public string cc { get; set; }
        }
        [Route("SendRdsSetupLetter")]
        [HttpPost]
        public int SendRdsSetupLetter([System.Web.Http.FromBody]SendRdsSetupLetterArgs body)
        {
            return _service.SendRdsSetupLetter(body.itemId, body.accountId, body.to, body.cc);
        }

        [Route("GetRdsServerSettings/{serverId}/{settingsName}")]
        [HttpGet]
        public TalleRex.EnterpriseServer.Base.RDS.RdsServerSettings GetRdsServerSettings(int serverId, string settingsName)
        {
            return _service.GetRdsServerSettings(serverId, settingsName);
        }

        [MethodAccess("SpaceExchangeServer", "rds_servers", RoleAccessType.Update)]
        [Route("UpdateRdsServerSettings/{serverId}/{settingsName}")]
        [HttpPatch]
        public int UpdateRdsServerSettings(int serverId, string settingsName, 
                                          [System.Web.Http.FromBody]TalleRex.EnterpriseServer.Base.RDS.RdsServerSettings settings)
        {
            return _service.UpdateRdsServerSettings(serverId, settingsName, settings);
        }

        [FromBody]
        public class ShadowSessionArgs
        {
            public int itemId;
            public string sessionId { get; set; }
            public bool control;
            public string fqdName { get; set; }
            public int? serverId;
            public int? azureServiceId;
        }
        [Route("ShadowSession")]
        [HttpPost]
        [MethodAccess("RDSUsers", RoleAccessType.Update)]
        public ResultObject ShadowSession([System.Web.Http.FromBody]ShadowSessionArgs body)
        {
            return _service.ShadowSession(body.itemId, body.sessionId, body.control, body.fqdName, body.serverId, body.azureServiceId);
        }

        [HttpGet]
        [Route("ImportCollection/{itemId}/{collectionName}/{serviceId}")]
        public ResultObject ImportCollection(int itemId, string collectionName, int? serviceId)
        {
            return _service.ImportCollection(itemId, collectionName, serviceId);
        }

        [HttpGet]
        [Route("GetRemoteDesktopServiceId/{itemId}")]
        public int GetRemoteDesktopServiceId(int itemId)
        {
            return _service.GetRemoteDesktopServiceId(itemId);
        }

        [FromBody]
        public class SendMessageArgs
        {
            public TalleRex.Providers.RemoteDesktopServices.RdsMessageRecipient[] recipients { get; set; }
            public string text { get; set; }
            public int itemId;
            public int rdsCollectionId;
            public string userName { get; set; }
        }
        [Route("SendMessage")]
        [HttpPost]
        [MethodAccess("RDSUsers", RoleAccessType.Update)]
        public ResultObject SendMessage([System.Web.Http.FromBody]SendMessageArgs body)
        {
            return _service.SendMessage(body.recipients, body.text, body.itemId, body.rdsCollectionId, body.userName);
        }

        [HttpGet]
        [Route("GetRdsMessagesByCollectionId/{rdsCollectionId}")]
        public List<TalleRex.Providers.RemoteDesktopServices.RdsMessage> GetRdsMessagesByCollectionId(int rdsCollectionId)
        {
            return _service.GetRdsMessagesByCollectionId(rdsCollectionId);
        }

        [Route("GetRdsCollectionProfileDisk/{collectionId}")]
        [HttpGet]
        public RdsCollectionProfileDisk GetRdsCollectionProfileDisk(int collectionId)
        {
            return _service.GetRdsCollectionProfileDisk(collectionId);
        }

        [Route("SetRdsCollectionProfileDisk/{itemId}/{enable}")]
        [HttpPatch]
        public ResultObject SetRdsCollectionProfileDisk(int itemId, [System.Web.Http.FromBody]RdsCollectionProfileDisk profileDisk, bool enable)
        {
            return _service.SetRdsCollectionProfileDisk(itemId, profileDisk, enable);
        }

        [Route("GetRdsCollectionCustomSettings/{collectionId}")]
        [HttpGet]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Read)]
        public List<RdsCollectionCustomSetting> GetRdsCollectionCustomSettings(int collectionId)
        {
            return _service.GetRdsCollectionCustomSettings(collectionId);
        }

        [Route("UpdateRdsCollectionCustomSettings/{itemId}")]
        [HttpPatch]
        [MethodAccess("SpaceExchangeServer", "rds_collections", RoleAccessType.Update)]
        public ResultObject UpdateRdsCollectionCustomSettings(int itemId, 
                                                             [System.Web.Http.FromBody]TalleRex.Providers.RemoteDesktopServices.RdsCollection collection)
        {
            return _service.UpdateRdsCollectionCustomSettings(itemId, collection);
        }

        [Route("GetRdpSettings")]
        [HttpGet]
        public List<RdpCollectionSetting> GetRdpSettings()
        {
            return _service.GetRdpSettings();
        }

        [HttpPatch]
        [Route("UpdateRdpSettings")]
        public void UpdateRdpSettings([System.Web.Http.FromBody]List<RdpCollectionSetting> rdpSettings)
        {
            _service.UpdateRdpSettings(rdpSettings);
        }

        [HttpGet]
        [Route("GetAzureServices")]
        public List<TalleRex.EnterpriseServer.ServiceInfo> GetAzureServices()
        {
            return _service.GetAzureServices();
        }

        [HttpGet]
        [Route("GetAzureServicesByItemId/{itemId}")]
        public List<TalleRex.EnterpriseServer.ServiceInfo> GetAzureServicesByItemId(int itemId)
        {
            return _service.GetAzureServicesByItemId(itemId);
        }
    }
}
