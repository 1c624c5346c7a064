using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using ServiceProviderItem = TalleRex.Providers.Base.Common.ServiceProviderItem;

namespace TalleRex.EnterpriseServer.Code.Packages;

/// <summary>
/// Removes the service items of a user's spaces before the user is deleted (UserAsyncWorker.DeleteUser): the items go
/// from their services through each service's agent, as PackageController's space deletion does, but for the items of
/// the organizations whose Office 365 users are to stay; the space folders go when asked. The space rows themselves go
/// with the user row (DeleteUser).
/// </summary>
public class PackageAsyncWorker
{
    private readonly ApiEnviromentHelper _apiEnviromentHelper;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IFilesController> _filesController;
    private readonly Defer<IServerController> _serverController;
    private readonly Defer<IOrganizationFoldersManager> _spaceFoldersManager;
    private readonly IDbContextFactory _dbContextFactory;

    public PackageAsyncWorker(ApiEnviromentHelper apiEnviromentHelper, ITaskManager taskManager,
        Defer<IFilesController> filesController, Defer<IServerController> serverController,
        Defer<IOrganizationFoldersManager> spaceFoldersManager, IDbContextFactory dbContextFactory)
    {
        _apiEnviromentHelper = apiEnviromentHelper;
        _taskManager = taskManager;
        _filesController = filesController;
        _serverController = serverController;
        _spaceFoldersManager = spaceFoldersManager;
        _dbContextFactory = dbContextFactory;
    }

    public int ThreadUserId { get; set; } = -1;
    public List<PackageInfo> Packages { get; set; } = new List<PackageInfo>();
    public int[] OrganizationIdsForLeaveO365Users { get; set; }
    public int[] OrganizationIdsForRemovePartnerRelationship { get; set; }

    /// <summary>
    /// Runs as ThreadUserId (or the current user while it is -1); a space whose items cannot be deleted is logged and
    /// the next one is taken, as PackageController.DeletePackage does per service.
    /// </summary>
    public void DeletePackagesServiceItems(bool deleteSpaceDirectory, SecurityContext securityContext,
        Defer<IPackageController> packageController, Defer<IServerController> serverController,
        Defer<IOrganizationController> organizationController, IDataProvider dataProvider,
        Defer<IEmailSecurityController> emailSecurityController)
    {
        securityContext.ExecuteBehalf(ThreadUserId == -1 ? securityContext.User.UserId : ThreadUserId, () =>
        {
            var keep = new HashSet<int>(OrganizationIdsForLeaveO365Users ?? new int[0]);
            foreach (PackageInfo package in Packages ?? new List<PackageInfo>())
            {
                List<ServiceProviderItem> items = packageController.Value.GetPackageItems(package.PackageId)
                    .Where(item => !keep.Contains(item.Id)).ToList();

                foreach (KeyValuePair<int, List<ServiceProviderItem>> serviceItems in
                         packageController.Value.OrderServiceItemsByServices(items))
                {
                    try
                    {
                        ServiceProviderHelper.Setup(new ServiceProviderProxy(), _apiEnviromentHelper, serverController.Value,
                                serviceItems.Key)
                            .DeleteServiceItems(serviceItems.Value.Select(item => new TalleRex.Providers.SoapServiceProviderItem
                            {
                                Id = item.Id,
                                Name = item.Name,
                                PackageId = item.PackageId,
                                ServiceId = item.ServiceId,
                                CreatedDate = item.CreatedDate
                            }).ToArray());
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "Can't delete the items of service {0} in space {1}",
                            serviceItems.Key.ToString(), package.PackageName);
                    }
                }

                if (deleteSpaceDirectory)
                {
                    try
                    {
                        _filesController.Value.DeleteDirectoryRecursive(package.PackageId, null, "\\", true);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "Can't delete the folder of space {0}", package.PackageName);
                    }
                }
            }
        });
    }
}
