using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.StorageSpaces;

namespace TalleRex.WebPortal.Code.PortalModules.StorageSpaces
{
    /// <summary>
    /// Adapter of the space storage levels list table: calls SpaceStorageLevelsListDataTable.GetStorageSpaceLevelsPaged in the modules assembly by reflection.
    /// </summary>
    public class SpaceStorageLevelsListPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetStorageSpaceLevelsPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public SpaceStorageLevelsListPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.StorageSpaces.SpaceStorageLevelsListDataTable")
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

        public PageDataTableModel GetStorageSpaceLevelsPaged(SpaceStorageLevelsListFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
