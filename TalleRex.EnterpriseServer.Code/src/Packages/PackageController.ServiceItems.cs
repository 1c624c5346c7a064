using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Provisioning;
using TalleRex.Providers;
using ServiceProviderItem = TalleRex.Providers.Base.Common.ServiceProviderItem;
using ServiceItemsPaged = TalleRex.EnterpriseServer.ServiceItemsPaged;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// Service items: the rows of ServiceItems (table one of a result) with their ServiceItemProperties (the table
    /// after it), turned into the item classes their TypeName names; the [Persistent] properties of an item are
    /// what is stored with it.
    /// </summary>
    public partial class PackageController
    {
        public List<ServiceProviderItem> GetPackageItemsByName(int packageId, string itemName)
        {
            return CreateServiceItemsList(_dataProvider.GetServiceItemsByName(ActorId, packageId, itemName), 0);
        }

        public List<ServiceProviderItem> GetPackageItemsByType(int packageId, string groupName, Type itemType)
        {
            return GetPackageItemsByType(packageId, groupName, itemType, false);
        }

        public List<ServiceProviderItem> GetPackageItemsByType(int packageId, Type itemType)
        {
            return GetPackageItemsByType(packageId, null, itemType, false);
        }

        public List<ServiceProviderItem> GetPackageItemsByType(int packageId, Type itemType, bool recursive)
        {
            return GetPackageItemsByType(packageId, null, itemType, recursive);
        }

        public List<ServiceProviderItem> GetPackageItemsByType(int packageId, string groupName, Type itemType, bool recursive)
        {
            return CreateServiceItemsList(GetRawPackageItemsByType(packageId, groupName, itemType, recursive), 0);
        }

        public List<ServiceProviderItem> GetPackageItemsByTypeInternal(int packageId, string groupName, Type itemType, bool recursive)
        {
            // as the system account, for tasks that work on spaces of any owner
            return _securityContext.ExecuteBehalf(SecurityContext.AdminId, () => GetPackageItemsByType(packageId, groupName, itemType, recursive));
        }

        public DataSet GetRawPackageItemsByType(int packageId, Type itemType, bool recursive)
        {
            return GetRawPackageItemsByType(packageId, null, itemType, recursive);
        }

        public DataSet GetRawPackageItemsByType(int packageId, string groupName, Type itemType, bool recursive)
        {
            return _dataProvider.GetServiceItems(ActorId, packageId, groupName, GetItemTypeName(itemType), recursive);
        }

        public ServiceItemsPaged GetPackageItemsPaged(int packageId, Type itemType, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            return GetPackageItemsPaged(packageId, null, itemType, false, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        public ServiceItemsPaged GetPackageItemsPaged(int packageId, Type itemType, bool recursive, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {
            return GetPackageItemsPaged(packageId, null, itemType, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        public DataSet GetRawPackageItemsPaged(int packageId, Type itemType, bool recursive, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {
            return GetRawPackageItemsPaged(packageId, null, itemType, 0, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        public ServiceItemsPaged GetPackageItemsPaged(int packageId, string groupName, Type itemType, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {
            return GetPackageItemsPaged(packageId, groupName, itemType, false, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        public ServiceItemsPaged GetPackageItemsPaged(int packageId, string groupName, Type itemType, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // table 0: the count of all matches, table 1: the page's items, table 2: their properties
            DataSet ds = GetRawPackageItemsPaged(packageId, groupName, itemType, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);

            return new ServiceItemsPaged
            {
                RecordsCount = Convert.ToInt32(ds.Tables[0].Rows[0][0], CultureInfo.InvariantCulture),
                PageItems = CreateServiceItemsList(ds, 1).ToArray()
            };
        }

        public DataSet GetRawPackageItemsPaged(int packageId, string groupName, Type itemType, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return GetRawPackageItemsPaged(packageId, groupName, itemType, 0, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        public DataSet GetRawPackageItemsPaged(int packageId, string groupName, Type itemType, int serverId, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _dataProvider.GetServiceItemsPaged(ActorId, packageId, groupName, GetItemTypeName(itemType), serverId, recursive, filterColumn,
                filterValue, sortColumn, startRow, maximumRows);
        }

        public DataSet GetRawPackageItemsPaged(int packageId, string groupName, Type itemType, int serverId, int serviceId, bool recursive,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _dataProvider.GetServiceItemsPaged(ActorId, packageId, groupName, GetItemTypeName(itemType), serverId, serviceId, recursive,
                filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        public int GetServiceItemsCount(Type itemType, string groupName)
        {
            return GetServiceItemsCount(itemType, groupName, 0);
        }

        public int GetServiceItemsCount(Type itemType, string groupName, int serviceId)
        {
            return _dataProvider.GetServiceItemsCount(GetItemTypeName(itemType), groupName, serviceId);
        }

        public DataSet GetPackageItemsDataSet(int packageId)
        {
            return _dataProvider.GetServiceItemsByPackage(ActorId, packageId);
        }

        public List<ServiceProviderItem> GetPackageItems(int packageId)
        {
            return CreateServiceItemsList(GetPackageItemsDataSet(packageId), 0);
        }

        public DataSet GetRawPackageItems(int packageId)
        {
            return GetPackageItemsDataSet(packageId);
        }

        public DataSet GetServiceItemsDataSet(int serviceId)
        {
            return _dataProvider.GetServiceItemsByService(ActorId, serviceId);
        }

        public List<ServiceProviderItem> GetServiceItems(int serviceId)
        {
            return CreateServiceItemsList(GetServiceItemsDataSet(serviceId), 0);
        }

        public List<ServiceProviderItemType> GetServiceItemTypes()
        {
            return ObjectUtils.CreateListFromDataReader<ServiceProviderItemType>(_dataProvider.GetServiceItemTypes());
        }

        public ServiceProviderItemType GetServiceItemType(int itemTypeId)
        {
            return ObjectUtils.FillObjectFromDataReader<ServiceProviderItemType>(_dataProvider.GetServiceItemType(itemTypeId));
        }

        public List<ServiceProviderItem> GetServiceItemsForStatistics(int serviceId, int packageId, bool calculateDiskspace, bool calculateBandwidth,
            bool suspendable, bool disposable)
        {
            return CreateServiceItemsList(_dataProvider.GetServiceItemsForStatistics(ActorId, serviceId, packageId, calculateDiskspace,
                calculateBandwidth, suspendable, disposable), 0);
        }

        public int GetPackageItemServiceId(int itemId)
        {
            ServiceProviderItem item = GetPackageItem(itemId);
            return item?.ServiceId ?? 0;
        }

        public ServiceProviderItem GetPackageItem(int itemId)
        {
            return CreateServiceItemsList(_dataProvider.GetServiceItem(ActorId, itemId), 0).FirstOrDefault();
        }

        public List<ServiceProviderItem> GetServicesItems()
        {
            return CreateServiceItemsList(_dataProvider.GetServicesItems(ActorId), 0);
        }

        public ServiceProviderItem GetPackageItemByName(int packageId, string itemName, Type itemType)
        {
            return GetPackageItemByName(packageId, null, itemName, itemType);
        }

        public ServiceProviderItem GetPackageItemByName(int packageId, string groupName, string itemName, Type itemType)
        {
            return CreateServiceItemsList(_dataProvider.GetServiceItemByName(ActorId, packageId, groupName, itemName, GetItemTypeName(itemType)), 0)
                .FirstOrDefault();
        }

        public List<ServiceProviderItem> GetPackageItemsByName(int packageId, string itemName, Type itemType)
        {
            // the items of that name, of that class only
            return GetPackageItemsByName(packageId, itemName).Where(item => item.GetType() == itemType).ToList();
        }

        public int GetServiceItemsCountByNameAndServiceId(int serviceId, string groupName, string itemName, Type itemType)
        {
            return _dataProvider.GetServiceItemsCountByNameAndServiceId(ActorId, serviceId, groupName, itemName, GetItemTypeName(itemType));
        }

        public bool CheckServiceItemExists(string itemName, Type itemType)
        {
            return CheckServiceItemExists(itemName, null, itemType);
        }

        public bool CheckServiceItemExists(string itemName, string groupName, Type itemType)
        {
            return _dataProvider.CheckServiceItemExists(itemName, groupName, GetItemTypeName(itemType));
        }

        public bool CheckServiceItemExists(int serviceId, string itemName, Type itemType)
        {
            return _dataProvider.CheckServiceItemExists(serviceId, itemName, GetItemTypeName(itemType));
        }

        public int AddPackageItem(ServiceProviderItem item)
        {
            return _dataProvider.AddServiceItem(ActorId, item.ServiceId, item.PackageId, item.Name, GetItemTypeName(item.GetType()),
                GetItemPropertiesXml(item));
        }

        public int UpdatePackageItem(ServiceProviderItem item)
        {
            _dataProvider.UpdateServiceItem(ActorId, item.Id, item.Name, GetItemPropertiesXml(item));
            return 0;
        }

        public int DetachPackageItem(int itemId)
        {
            // the item's row goes, what it stands for on the service stays
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            _dataProvider.DeleteServiceItem(ActorId, itemId);
            return 0;
        }

        public int MovePackageItem(int itemId, int destinationServiceId)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            _dataProvider.MoveServiceItem(ActorId, itemId, destinationServiceId);
            return 0;
        }

        public int DeletePackageItem(int itemId)
        {
            ServiceProviderItem item = GetPackageItem(itemId);
            if (item == null)
            {
                return 0;
            }

            int packageCheck = _securityContext.CheckPackage(item.PackageId, DemandPackage.IsActive);
            if (packageCheck < 0)
            {
                return packageCheck;
            }

            _dataProvider.DeleteServiceItem(ActorId, itemId);
            return 0;
        }

        public int UpdatePackageBandwidth(int packageId, string xml)
        {
            _dataProvider.UpdatePackageBandwidth(packageId, xml);
            return 0;
        }

        public ResourceGroup GetPackageResourceGroupByServiceItemId(int itemId)
        {
            return ObjectUtils.CreateListFromDataSet<ResourceGroup>(_dataProvider.GetPackageResourceGroupByServiceItemId(itemId)).FirstOrDefault();
        }

        public int UpdatePackageDiskSpace(int packageId, string xml)
        {
            _dataProvider.UpdatePackageDiskSpace(packageId, xml);
            return 0;
        }

        public int InsertPackageDiskSpace(int packageId, int groupId, long diskSpace)
        {
            _dataProvider.InsertPackageDiskSpace(packageId, groupId, diskSpace);
            return 0;
        }

        public List<ServiceProviderItem> CreateServiceItemsList(DataSet dsItems, int itemsTablePosition)
        {
            var items = new List<ServiceProviderItem>();
            if (dsItems == null || dsItems.Tables.Count <= itemsTablePosition)
            {
                return items;
            }

            DataTable itemsTable = dsItems.Tables[itemsTablePosition];
            DataTable propertiesTable = dsItems.Tables.Count > itemsTablePosition + 1 ? dsItems.Tables[itemsTablePosition + 1] : null;

            foreach (DataRow row in itemsTable.Rows)
            {
                Type itemType = ImportController.ResolveItemType(row["TypeName"] as string);
                if (itemType == null || !typeof(ServiceProviderItem).IsAssignableFrom(itemType))
                {
                    continue;
                }

                var item = (ServiceProviderItem)Activator.CreateInstance(itemType);
                item.Id = (int)row["ItemID"];
                item.Name = row["ItemName"] as string;
                item.PackageId = row["PackageID"] is DBNull ? 0 : Convert.ToInt32(row["PackageID"], CultureInfo.InvariantCulture);
                item.ServiceId = row["ServiceID"] is DBNull ? 0 : Convert.ToInt32(row["ServiceID"], CultureInfo.InvariantCulture);
                item.CreatedDate = row["CreatedDate"] is DBNull ? default : (DateTime)row["CreatedDate"];

                if (propertiesTable != null)
                {
                    foreach (DataRow property in propertiesTable.Select("ItemID = " + item.Id.ToString(CultureInfo.InvariantCulture)))
                    {
                        SetItemProperty(item, (string)property["PropertyName"], property["PropertyValue"] as string);
                    }
                }

                items.Add(item);
            }

            return items;
        }

        public Dictionary<int, List<ServiceProviderItem>> OrderServiceItemsByServices(List<ServiceProviderItem> items)
        {
            return items.GroupBy(item => item.ServiceId).ToDictionary(g => g.Key, g => g.ToList());
        }

        public void UpdateServiceItemTypes()
        {
            // After item classes moved (the migrations that call this rename projects and namespaces), each stored type
            // name is set to the class's name in this build: the class of the stored name, or else the one item class
            // of the same short name.
            List<Type> itemClasses = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); } })
                .Where(t => t.IsClass && !t.IsAbstract && typeof(TalleRex.Providers.ServiceProviderItem).IsAssignableFrom(t))
                .ToList();

            foreach (ServiceProviderItemType itemType in GetServiceItemTypes())
            {
                Type type = ImportController.ResolveItemType(itemType.TypeName);
                if (type == null && !string.IsNullOrEmpty(itemType.TypeName))
                {
                    string fullName = itemType.TypeName.Split(',')[0].Trim();
                    string shortName = fullName.Substring(fullName.LastIndexOf('.') + 1);
                    List<Type> candidates = itemClasses.Where(t => t.Name == shortName).ToList();
                    type = candidates.Count == 1 ? candidates[0] : null;
                }

                string typeName = GetItemTypeName(type);
                if (type != null && typeName != itemType.TypeName)
                {
                    _dataProvider.UpdateServiceItemTypeName(itemType.ItemTypeId, typeName);
                }
            }
        }

        public DataSet GetSearchableServiceItemTypes()
        {
            return _dataProvider.GetSearchableServiceItemTypes();
        }

        private static void SetItemProperty(ServiceProviderItem item, string name, string value)
        {
            PropertyInfo property = item.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (value == null || property == null || !property.CanWrite)
            {
                return;
            }

            property.SetValue(item, ObjectUtils.ChangeType(value, property.PropertyType));
        }

        /// <summary>
        /// The item's [Persistent] properties as the stored procedures take them: &lt;properties&gt;&lt;property name value/&gt;.
        /// </summary>
        private static string GetItemPropertiesXml(ServiceProviderItem item)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("properties");

            foreach (PropertyInfo property in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetCustomAttributes(typeof(PersistentAttribute), true).Length > 0))
            {
                object value = property.GetValue(item);
                if (value == null)
                {
                    continue;
                }

                XmlElement node = doc.CreateElement("property");
                node.SetAttribute("name", property.Name);
                node.SetAttribute("value", Convert.ToString(value, CultureInfo.InvariantCulture));
                root.AppendChild(node);
            }

            return root.OuterXml;
        }
    }
}
