using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    /// <summary>
    /// Adapter of the i p addresses table: calls IPAddressesDataTable.GetIPAddressesPaged in the modules assembly by reflection.
    /// </summary>
    public class IPAddressesPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetIPAddressesPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public IPAddressesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.IPAddressesDataTable")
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

        public PageDataTableModel GetIPAddressesPaged(IPAddressesFilter filter)
        {
            object[] invokeParams = { filter };
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
