using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Belnetia;

namespace TalleRex.WebPortal.Code.PortalModules.Belnetia
{
    /// <summary>
    /// Adapter of the belnetia site groups table: calls BelnetiaSiteGroupsDataTable.GetSiteGroupsPaged in the modules assembly by reflection.
    /// </summary>
    public class BelnetiaSiteGroupsModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetSiteGroupsPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public BelnetiaSiteGroupsModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.BelnetiaSiteGroupsDataTable")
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

        public PageDataTableModel GetSiteGroupsPaged(BelnetiaSiteGroupsFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
