using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Lync;

namespace TalleRex.WebPortal.Code.PortalModules.Lync
{
    /// <summary>
    /// Fetches the response group workflows of a Skype for Business organization through a module library type resolved by name.
    /// </summary>
    public class SkypeWorkflowsPortalModulesData : BasePortalModulesData
    {
        public SkypeWorkflowsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.Lync.SkypeWorkflowsDataTable")
        {
        }

        MethodInfo _getMethod;
        object _classObject;
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod("GetRgsWorkflows"));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));

        public PageDataTableModel GetRgsWorkflows(SkypeWorkflowsFilter filter)
        {
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, new object[] { filter });
        }
    }
}
