/*
 * Retrieves paged private network adapter details by reflecting into a data-table class and
 * invoking GetPrivateNetworkAdapterDetails with a SortedPageDataTableFilter.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules.VPS2016
{
    public class VpsDetailsPrivateNetworkPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetPrivateNetworkAdapterDetails";

        private MethodInfo _getMethod;
        private object _classObject;

        public VpsDetailsPrivateNetworkPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.VPS2016.VpsDetailsPrivateNetworkDataTable")
        {
        }

        protected MethodInfo GetMethod
        {
            // The method is resolved lazily; a failed lookup is retried on every call because the
            // field stays null.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            // Activator needs a public parameterless constructor; otherwise MissingMethodException
            // is thrown on first use.
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetPrivateNetworkAdapterDetails(SortedPageDataTableFilter filter)
        {
            object[] invokeParams = { filter };
            // Invoke expects the argument inside an object array.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
