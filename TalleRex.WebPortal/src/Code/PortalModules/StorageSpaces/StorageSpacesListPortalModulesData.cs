using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.StorageSpaces;

namespace TalleRex.WebPortal.Code.PortalModules.StorageSpaces
{
    /// <summary>
    /// Adapter of the storage spaces list table: calls StorageSpacesListDataTable.GetStorageSpacePaged in the modules assembly by reflection.
    /// </summary>
    public class StorageSpacesListPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetStorageSpacePaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public StorageSpacesListPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.StorageSpaces.StorageSpacesListDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetStorageSpacePaged(StorageSpacesListFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
