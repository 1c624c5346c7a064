/*
 * Returns paged external network adapter details by invoking GetExternalNetworkAdapterDetails
 * through reflection, taking a plain SortedPageDataTableFilter rather than a dedicated filter
 * type.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules.VPS2016
{
    public class VpsDetailsNetworkPortalModulesData : BasePortalModulesData
    {
        private readonly string _getMethodName = "GetExternalNetworkAdapterDetails";

        private MethodInfo _getMethod;
        private object _classObject;

        public VpsDetailsNetworkPortalModulesData()
            : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.VPS2016.VpsDetailsNetworkDataTable")
        {

        }

        protected MethodInfo GetMethod
        {
            // The method is found once by its exact public name, then reused for each call.
            get { return _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName)); }
        }

        protected object ClassObject
        {
            get { return _classObject ?? (_classObject = Activator.CreateInstance(Type)); }
        }

        public PageDataTableModel GetExternalNetworkAdapterDetails(SortedPageDataTableFilter filter)
        {
            object[] invokeParams = { filter };
            // The sorted filter is passed as the only argument, and the result is cast to
            // PageDataTableModel.
            return (PageDataTableModel)GetMethod.Invoke(ClassObject, invokeParams);
        }
    }
}
