using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;

namespace TalleRex.WebPortal.Code.PortalModules.UserControls
{
    /// <summary>
    /// Adapter of the space service items table: calls SpaceServiceItemsDataTable.GetServiceItemsPaged in the modules assembly by reflection.
    /// </summary>
    public class SpaceServiceItemsPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetServiceItemsPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public SpaceServiceItemsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.UserControls.SpaceServiceItemsDataTable")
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

        public PageDataTableModel GetServiceItemsPaged(SpaceServiceItemsFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
