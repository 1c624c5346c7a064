using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules.Belnetia
{
    /// <summary>
    /// Adapter of the belnetia agents table: calls BelnetiaAgentsDataTable.GetBelnetiaAgentsPaged in the modules assembly by reflection.
    /// </summary>
    public class BelnetiaAgentsModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetBelnetiaAgentsPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public BelnetiaAgentsModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.BelnetiaAgentsDataTable")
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

        public PageDataTableModel GetBelnetiaAgentsPaged(BelnetiaAgentsFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
