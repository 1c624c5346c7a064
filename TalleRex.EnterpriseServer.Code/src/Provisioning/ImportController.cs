using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Provisioning
{
    /// <summary>
    /// Brings items that already stand on a space's services under the space. Each resource group names, in its
    /// GroupController column, the controller that lists and imports its items (the per-service controllers, e.g.
    /// WebServerController, hold GetImportableItems and ImportItem); an item to import is given as
    /// "itemTypeId|itemName", the type id of GetImportableItemTypes and a name of GetImportableItems.
    /// </summary>
    public class ImportController : IFullImportController
    {
        private const string TaskSource = "IMPORT";

        private const char ItemSeparator = '|';

        private readonly SecurityContext _securityContext;

        private readonly ITaskManager _taskManager;

        private readonly Defer<IPackageController> _packageController;

        private readonly Defer<IServerController> _serverController;

        private readonly Defer<IBackgroundController> _backgroundController;

        private readonly IServiceProvider _serviceProvider;

        public ImportController(SecurityContext securityContext, ITaskManager taskManager, Defer<IPackageController> packageController,
            Defer<IServerController> serverController, Defer<IBackgroundController> backgroundController, IServiceProvider serviceProvider)
        {
            _securityContext = securityContext;
            _taskManager = taskManager;
            _packageController = packageController;
            _serverController = serverController;
            _backgroundController = backgroundController;
            _serviceProvider = serviceProvider;
        }

        public List<ServiceProviderItemType> GetImportableItemTypes(int packageId)
        {
            // the importable types of the resource groups the space has enabled
            PackageContext context = _packageController.Value.GetPackageContext(packageId);
            var groupIds = new HashSet<int>(context.GroupsArray.Where(g => g.Enabled).Select(g => g.GroupId));

            return _packageController.Value.GetServiceItemTypes()
                .Where(t => t.Importable && groupIds.Contains(t.GroupId))
                .OrderBy(t => t.TypeOrder)
                .ToList();
        }

        public List<string> GetImportableItems(int packageId, int itemTypeId)
        {
            ServiceProviderItemType itemType = _packageController.Value.GetServiceItemType(itemTypeId);
            ResourceGroupInfo group = _serverController.Value.GetResourceGroup(itemType.GroupId);
            dynamic controller = GetGroupController(_serviceProvider, group);

            if (controller == null)
            {
                return new List<string>();
            }

            return controller.GetImportableItems(packageId, itemTypeId, ResolveItemType(itemType.TypeName), group);
        }

        public int ImportItems(bool async, string taskId, int packageId, string[] items)
        {
            // importing takes items of the services' servers: administrators only
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            if (async)
            {
                _backgroundController.Value.Start<IFullImportController>(controller => controller.ImportItemsInternal(taskId, packageId, items));
                return 0;
            }

            return ImportItemsInternal(taskId, packageId, items);
        }

        public int ImportItemsInternal(string taskId, int packageId, string[] items)
        {
            PackageInfo package = _packageController.Value.GetPackage(packageId);

            using (_taskManager.StartTask(taskId, TaskSource, "IMPORT", package?.PackageName, 0, packageId))
            {
                _taskManager.IndicatorMaximum = items.Length;
                _taskManager.IndicatorCurrent = 0;

                // item types and groups read once each
                var itemTypes = new Dictionary<int, ServiceProviderItemType>();
                var groups = new Dictionary<int, ResourceGroupInfo>();

                foreach (string item in items)
                {
                    _taskManager.Write("Import {0}", item);

                    try
                    {
                        int separator = item.IndexOf(ItemSeparator);
                        int itemTypeId = int.Parse(item.Substring(0, separator));
                        string itemName = item.Substring(separator + 1);

                        if (!itemTypes.TryGetValue(itemTypeId, out ServiceProviderItemType itemType))
                        {
                            itemType = _packageController.Value.GetServiceItemType(itemTypeId);
                            itemTypes[itemTypeId] = itemType;
                        }

                        if (!groups.TryGetValue(itemType.GroupId, out ResourceGroupInfo group))
                        {
                            group = _serverController.Value.GetResourceGroup(itemType.GroupId);
                            groups[itemType.GroupId] = group;
                        }

                        dynamic controller = GetGroupController(_serviceProvider, group);
                        if (controller == null)
                        {
                            _taskManager.WriteWarning("No controller imports the items of group {0}", group.GroupName);
                        }
                        else
                        {
                            controller.ImportItem(packageId, itemTypeId, ResolveItemType(itemType.TypeName), group, itemName);
                        }
                    }
                    catch (Exception ex)
                    {
                        // one item that fails does not stop the others
                        _taskManager.WriteError(ex, "Can't import item {0}", item);
                    }

                    _taskManager.IndicatorCurrent++;
                }
            }

            return 0;
        }

        /// <summary>
        /// The controller the group's GroupController column names (a class name, with or without its namespace),
        /// as the service collection gives it under its interface "I" + class name; null when the group names none.
        /// </summary>
        internal static object GetGroupController(IServiceProvider serviceProvider, ResourceGroupInfo group)
        {
            if (string.IsNullOrEmpty(group?.GroupController))
            {
                return null;
            }

            string typeName = group.GroupController.Split(',')[0].Trim();
            string interfaceName = "I" + typeName.Substring(typeName.LastIndexOf('.') + 1);

            Type interfaceType = typeof(ImportController).Assembly.GetTypes()
                .FirstOrDefault(t => t.IsInterface && t.Name == interfaceName);

            return interfaceType == null ? null : serviceProvider.GetService(interfaceType);
        }

        /// <summary>
        /// The class a stored item type name gives: by its full name first, then by its name without the assembly
        /// among the loaded assemblies (the stored names may carry an assembly name this build does not use).
        /// </summary>
        internal static Type ResolveItemType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            Type type = Type.GetType(typeName, false);
            if (type != null)
            {
                return type;
            }

            string fullName = typeName.Split(',')[0].Trim();
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(fullName, false))
                .FirstOrDefault(t => t != null);
        }
    }
}
