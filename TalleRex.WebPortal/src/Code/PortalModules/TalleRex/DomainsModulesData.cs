/*
 * Returns paged domain data by invoking GetDomainsPaged through reflection on a lazily created
 * instance of the domains data-table class.
 */
using System;
using TalleRex.WebPortal.Models;
using System.Reflection;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Code.PortalModules.TalleRex
{
    public class DomainsModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetDomainsPaged";

        private MethodInfo _getMethod;
        private object _classObject;

        public DomainsModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.TalleRex.DomainsDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // Only public methods are found, and the name must match exactly, including case.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            // The instance is shared by every call on this wrapper object.
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetDomainsPaged(DomainsFilter filter)
        {
            object[] invokeParams = { filter };
            // The result must be a PageDataTableModel or null; otherwise the cast throws
            // InvalidCastException.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
