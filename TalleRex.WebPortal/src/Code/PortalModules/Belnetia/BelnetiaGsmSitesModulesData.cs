using System;
using System.Reflection;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code.PortalModules.Belnetia
{
    /// <summary>
    /// Adapter of the belnetia gsm sites table: calls BelnetiaGsmSitesDataTable.GetBelnetiaGsmSitesPaged in the modules assembly by reflection.
    /// </summary>
    public class BelnetiaGsmSitesModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetBelnetiaGsmSitesPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public BelnetiaGsmSitesModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.BelnetiaGsmSitesDataTable")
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

        public PageDataTableModel GetBelnetiaGsmSitesPaged(SortedPageDataTableFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
