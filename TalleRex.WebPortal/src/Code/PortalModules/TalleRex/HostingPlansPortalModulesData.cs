using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    /// <summary>
    /// Adapter of the hosting plans table: calls HostingPlansDataTable.GetRawHostingPlans in the modules assembly by reflection.
    /// </summary>
    public class HostingPlansPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetRawHostingPlans";

        private MethodInfo _getMethod;
        private object _classObject;

        public HostingPlansPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.HostingPlansDataTable")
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

        public PageDataTableModel GetRawHostingPlans(HostingPlansFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
