using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    /// <summary>
    /// Adapter of the hosting addons table: calls HostingAddonsDataTable.GetRawHostingAddons in the modules assembly by reflection.
    /// </summary>
    public class HostingAddonsPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetRawHostingAddons";

        private MethodInfo _getMethod;
        private object _classObject;

        public HostingAddonsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.HostingAddonsDataTable")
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

        public PageDataTableModel GetRawHostingAddons(HostingAddonsFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
