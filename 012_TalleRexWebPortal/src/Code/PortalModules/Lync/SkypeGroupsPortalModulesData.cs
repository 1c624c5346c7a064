using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Lync;

namespace TalleRex.WebPortal.Code.PortalModules.Lync
{
    /// <summary>
    /// Fetches the response group agent groups of a Skype for Business organization through a module library type resolved by name.
    /// </summary>
    public class SkypeGroupsPortalModulesData : BasePortalModulesData
    {
        public SkypeGroupsPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.Lync.SkypeGroupsDataTable")
        {
        }

        MethodInfo _getMethod;
        object _classObject;
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod("GetRgsAgentGroups"));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));

        public PageDataTableModel GetRgsAgentGroups(SkypeGroupsFilter filter)
        {
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, new object[] { filter });
        }
    }
}
